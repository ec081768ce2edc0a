/*
 * Record carrying update notice details as YeniSurumVar, Surum, IndirmeUrl and Notlar, all set
 * when it is created.
 */
namespace EczaneAjandam.Application.Updates;

public sealed record UpdateInfo(bool YeniSurumVar, string Surum, string IndirmeUrl,
    string Notlar);
