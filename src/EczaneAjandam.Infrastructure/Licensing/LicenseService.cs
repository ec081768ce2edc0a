/*
 * Activates and checks license keys that are ECDSA signatures bound to a device code derived from
 * the machine identity. A key is either a plain base64 signature over the device code, or a
 * "yyyyMMdd." expiry prefix plus a signature over the device code, a pipe and that date. Every
 * status property re-reads the stored key and verifies it again; only the device code is cached.
 * Password-reset codes are signatures over text tied to the device and a recent day.
 */
using System.Security.Cryptography;
using System.Text;
using EczaneAjandam.Application.Licensing;
using Microsoft.Win32;
using Serilog;

namespace EczaneAjandam.Infrastructure.Licensing;

/// <summary>
/// Lisans etkinleştirme ve doğrulama. Anahtar, cihaz koduna bağlı
/// ECDSA P-256 imzalıdır; cihazda şifreli saklanır (<see cref="LicenseStore"/>).
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class LicenseService : ILicenseService
{
    private const string GenelAnahtar =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEq9B9xeUTS/vy+TYcE0TGKsI5c1smH+ztUsR+sq1y5xVpqoUT2qzQZi05x5h4OnQvGBP7mt2GQgArIS1WX1ifbg==";

    private const string Base32Alfabe = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";

    private string? _cihazKodu;
    /// <summary>
    /// Computed on first use and reused for the life of the instance, so the registry is read only
    /// once.
    /// </summary>
    public string CihazKodu => _cihazKodu ??= Hesapla();

    public bool LisansliMi
    {
        get { var b = Coz(LicenseStore.Get("Key")); return b.Gecerli && !b.Doldu; }
    }

    public DateOnly? BitisTarihi => Coz(LicenseStore.Get("Key")).Bitis;

    public int KalanGun
    {
        get
        {
            var b = Coz(LicenseStore.Get("Key"));
            if (!b.Gecerli) return 0;
            // A valid key without a date prefix never expires.
            if (b.Bitis is not { } bitis) return int.MaxValue; // süresiz
            // Counts calendar days: expiry on the 20th, read on the 17th, gives 3. On the expiry
            // day itself this is 0, yet the key is still licensed, because Doldu needs today to be
            // past the date.
            return Math.Max(0, bitis.DayNumber - DateOnly.FromDateTime(DateTime.Now).DayNumber);
        }
    }

    public bool SuresiDoldu
    {
        get { var b = Coz(LicenseStore.Get("Key")); return b.Gecerli && b.Doldu; }
    }

    public bool Etkinlestir(string anahtar)
    {
        anahtar = (anahtar ?? string.Empty).Trim();
        var sonuc = Coz(anahtar);
        if (!sonuc.Gecerli)
        {
            Log.Information("Geçersiz lisans anahtarı denendi. Cihaz kodu: {CihazKodu}", CihazKodu);
            return false;
        }
        if (sonuc.Doldu)
        {
            Log.Information("Süresi dolmuş lisans anahtarı denendi. Bitiş: {Bitis}", sonuc.Bitis);
            return false;
        }
        // Only a trimmed key that passed both checks is stored; a rejected key leaves any earlier
        // stored key in place.
        LicenseStore.Set("Key", anahtar);
        Log.Information("Lisans etkinleştirildi. Cihaz: {CihazKodu} Bitiş: {Bitis}", CihazKodu, sonuc.Bitis?.ToString("dd.MM.yyyy") ?? "süresiz");
        return true;
    }

    /// <summary>Anahtarı çözer: "yyyyMMdd.base64" (bitiş tarihi imzalı veride) veya düz base64.</summary>
    private LisansBilgisi Coz(string? anahtar)
    {
        if (string.IsNullOrWhiteSpace(anahtar))
            return new LisansBilgisi(false, null);

        anahtar = anahtar.Trim();

        var nokta = anahtar.IndexOf('.');
        // The prefix counts only when the dot sits at index 8 and those eight characters parse as
        // a date. Anything else is verified whole as an undated signature, so a malformed key
        // fails verification instead of throwing.
        if (nokta == 8 && DateOnly.TryParseExact(anahtar[..8], "yyyyMMdd", out var bitis))
        {
            var imza = anahtar[(nokta + 1)..];
            // The signed text covers both the device and the expiry date, so editing the prefix
            // invalidates the signature.
            return new LisansBilgisi(DogrulaVeri(CihazKodu + "|" + anahtar[..8], imza), bitis);
        }

        return new LisansBilgisi(DogrulaVeri(CihazKodu, anahtar), null);
    }

    public bool SifreSifirlamaKoduGecerliMi(string kod)
    {
        if (string.IsNullOrWhiteSpace(kod)) return false;
        byte[] imza;
        try { imza = Convert.FromBase64String(kod.Trim()); }
        catch { return false; }

        try
        {
            using var ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(GenelAnahtar), out _);
            // Accepts a code signed for any date from seven days ago through tomorrow, nine dates
            // in all, so a code stays usable for about a week.
            for (var g = -7; g <= 1; g++)
            {
                var gun = DateTime.Now.Date.AddDays(g).ToString("yyyyMMdd");
                var veri = Encoding.UTF8.GetBytes("RESET:" + CihazKodu + ":" + gun);
                if (ecdsa.VerifyData(veri, imza, HashAlgorithmName.SHA256)) return true;
            }
            return false;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Şifre sıfırlama kodu doğrulanamadı.");
            return false;
        }
    }

    private static bool DogrulaVeri(string veri, string imzaBase64)
    {
        if (string.IsNullOrWhiteSpace(imzaBase64)) return false;
        try
        {
            var imza = Convert.FromBase64String(imzaBase64.Trim());
            using var ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(GenelAnahtar), out _);
            return ecdsa.VerifyData(Encoding.UTF8.GetBytes(veri), imza, HashAlgorithmName.SHA256);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Lisans anahtarı doğrulanamadı (biçim hatalı olabilir).");
            return false;
        }
    }

    /// <summary>
    /// Cihaz kodu: makineden kök anahtar (MachineGuid; HKLM salt okunur) türetilir,
    /// SHA-256 özetinden 16 karakterlik Base32 biçimlendirilir.
    /// </summary>
    private static string Hesapla()
    {
        var kok = MakineGuid();
        // Only the first 80 bits of the 32-byte digest end up in the 16-character code.
        var ozet = SHA256.HashData(Encoding.UTF8.GetBytes("EAJ:" + kok));
        return Base32Bicimle(ozet);
    }

    private static string MakineGuid()
    {
        try
        {
            using var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var anahtar = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            if (anahtar?.GetValue("MachineGuid") is string guid && guid.Length > 0)
                return guid;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "MachineGuid okunamadı; cihaz kodu makine adından üretilecek.");
        }

        // Okunamazsa zayıf ama sabit yedek (nadir durum).
        return Environment.MachineName;
    }

    /// <summary>16 Base32 karakteri XXXX-XXXX-XXXX-XXXX (hex'ten akılda kalıcı, daha kısa).</summary>
    private static string Base32Bicimle(byte[] veri)
    {
        var sb = new StringBuilder();
        // Reads the digest as a bit stream, five bits per character, and adds a byte whenever
        // fewer than five bits remain. Example: a first byte of 10110011 yields 10110, which is 22
        // and maps to 'P'. Sixteen characters use ten bytes, so the zero-padding branch is never
        // reached with a SHA-256 digest. Bits shifted past the int width are lost harmlessly,
        // because only the lowest bits are ever read.
        int bitBuffer = veri[0];
        int bitsLeft = 8;
        int idx = 1;
        while (sb.Length < 16)
        {
            if (bitsLeft < 5)
            {
                bitBuffer = (bitBuffer << 8) | (idx < veri.Length ? veri[idx++] : 0);
                bitsLeft += 8;
            }
            var val = (bitBuffer >> (bitsLeft - 5)) & 31;
            bitsLeft -= 5;
            sb.Append(Base32Alfabe[val]);
        }

        var s = sb.ToString();
        return $"{s[..4]}-{s[4..8]}-{s[8..12]}-{s[12..16]}";
    }

    private readonly record struct LisansBilgisi(bool Gecerli, DateOnly? Bitis)
    {
        public bool Doldu => Bitis is { } b && DateOnly.FromDateTime(DateTime.Now) > b;
    }
}
