namespace EczaneAjandam.Application.Licensing;

/// <summary>
/// Ürün anahtarı ile lisans doğrulaması ve süre takibi.
/// </summary>
public interface ILicenseService
{
    /// <summary>Bu cihaza özel kod.</summary>
    string CihazKodu { get; }

    /// <summary>Lisans geçerli mi.</summary>
    bool LisansliMi { get; }

    /// <summary>Lisans bitiş tarihi.</summary>
    DateOnly? BitisTarihi { get; }

    /// <summary>Lisansın kalan gün sayısı.</summary>
    int KalanGun { get; }

    /// <summary>Lisans süresi dolmuş mu.</summary>
    bool SuresiDoldu { get; }

    /// <summary>
    /// Verilen anahtarı doğrular; geçerliyse lisansı etkinleştirir.
    /// </summary>
    bool Etkinlestir(string anahtar);

    /// <summary>
    /// Şifre sıfırlama kodunun geçerli olup olmadığını döndürür.
    /// </summary>
    bool SifreSifirlamaKoduGecerliMi(string kod);
}
