/*
 * Declares reading and saving the pharmacy profile: a name-only read, a full Pharmacy read and a
 * save.
 */
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.WhatsApp;

/// <summary>Eczane kimlik bilgileri (Ayarlar > Eczane Bilgileri).</summary>
public interface IPharmacyProfileService
{
    /// <summary>Hızlı okuma yolu (şablon yer tutucusu için).</summary>
    Task<string> GetPharmacyNameAsync(CancellationToken ct = default);

    /// <summary>Tüm alanlar (Ayarlar sayfası için).</summary>
    Task<Pharmacy> GetAsync(CancellationToken ct = default);

    /// <summary>
    /// Takes a PharmacyInput rather than the Pharmacy entity that GetAsync returns.
    /// </summary>
    Task SaveAsync(PharmacyInput input, CancellationToken ct = default);
}
