/*
 * Checks once, on request, whether a newer release is published. The security service's setting
 * gates the check. If it is enabled, a version file is fetched as JSON, and its version and the
 * installed assembly version are both padded to three parts and compared. Any failure, including a
 * timeout, only logs at debug level and yields null, so callers see "no information" rather than
 * an error.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Serialization;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Updates;
using Serilog;

namespace EczaneAjandam.Infrastructure.Services;

/// <inheritdoc />
public sealed class UpdateService : IUpdateService
{
    // ECZANEAJANDAM_SURUM_URL points the check at another version file, such as one served on this
    // machine.
    private static string SurumUrl =>
        Environment.GetEnvironmentVariable("ECZANEAJANDAM_SURUM_URL") ?? "https://updates.example/surum-ajandam.json";
    private static readonly TimeSpan Zaman = TimeSpan.FromSeconds(6);
    private readonly ISecurityService _security;

    public UpdateService(ISecurityService security) => _security = security;

    public async Task<UpdateInfo?> CheckAsync(CancellationToken ct = default)
    {
        // When the check is disabled, it returns null before any network call is made.
        if (!await _security.GetUpdateCheckEnabledAsync(ct)) return null;
        try
        {
            // A new client is created and disposed on every call, and its 6-second timeout bounds
            // the whole request.
            using var http = new HttpClient { Timeout = Zaman };
            http.DefaultRequestHeaders.UserAgent.ParseAdd("EczaneAjandam/" + KuruluSurum());
            var yayin = await http.GetFromJsonAsync<SurumDosyasi>(SurumUrl, ct);
            if (yayin is null || string.IsNullOrWhiteSpace(yayin.Surum)) return null;

            // A published version that cannot be parsed after padding, for example "1..2" or
            // "beta", gives null rather than a false "up to date".
            if (!Version.TryParse(Normalize(yayin.Surum), out var yayinSurum)) return null;
            var kurulu = Version.Parse(Normalize(KuruluSurum()));
            // Parts are compared in order, so "2.1" becomes 2.1.0, which is greater than an
            // installed 2.0.5.
            var yeni = yayinSurum > kurulu;
            if (yeni) Log.Information("Yeni sürüm bulundu: {Yayin} (kurulu {Kurulu})", yayinSurum, kurulu);
            // The result is returned even when the release is not newer, with the flag false and
            // the text as published, only trimmed.
            return new UpdateInfo(yeni, yayin.Surum.Trim(), yayin.IndirmeUrl, yayin.Notlar);
        }
        catch (Exception e)
        {
            // İnternet yok / sunucu erişilemez → sessizce geç.
            Log.Debug(e, "Sürüm kontrolü yapılamadı.");
            return null;
        }
    }

    private static string KuruluSurum()
    {
        var v = Assembly.GetEntryAssembly()?.GetName().Version ?? Assembly.GetExecutingAssembly().GetName().Version;
        return v is null ? "1.0.0" : $"{v.Major}.{v.Minor}.{v.Build}";
    }

    private static string Normalize(string s)
    {
        var p = s.Trim().Split('.');
        return p.Length switch
        {
            1 => p[0] + ".0.0",
            2 => p[0] + "." + p[1] + ".0",
            _ => $"{p[0]}.{p[1]}.{p[2]}",
        };
    }

    /// <summary>
    /// The property names map the lowercase JSON keys of the version file.
    /// </summary>
    private sealed record SurumDosyasi(
        [property: JsonPropertyName("surum")] string Surum,
        [property: JsonPropertyName("indirmeUrl")] string IndirmeUrl,
        [property: JsonPropertyName("notlar")] string Notlar);
}
