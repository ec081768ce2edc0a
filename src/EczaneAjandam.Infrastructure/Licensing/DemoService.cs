/*
 * Tracks a fixed-length trial from two timestamps kept in LicenseStore: the first-run start and
 * the latest run. Baslat must run on every start so the latest-run stamp moves forward. Every
 * property re-reads both stamps on each access. A current time well before the latest run ends the
 * trial at once.
 */
using System.Globalization;
using EczaneAjandam.Application.Licensing;

namespace EczaneAjandam.Infrastructure.Licensing;

/// <summary>
/// 14 günlük deneme süresi. Tarihler ilk çalışmayla
/// yazılır; bir sonraki çalıştırmada eksilirse süre "dolmuş" kabul edilir
/// (sistem saati geri alınarak demo uzatılamaz).
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class DemoService : IDemoService
{
    private const int DemoGun = 14;

    // Küçük günlük saat oynamaları (saat senkronu) tespit edilmesin diye
    // son çalışma zamanına belirli bir tolerans tanınır.
    private static readonly TimeSpan Tolerans = TimeSpan.FromHours(12);

    public int ToplamGun => DemoGun;

    private DateTime? Baslangic => Parse(LicenseStore.Get("DemoStart"));
    private DateTime? SonCalisma => Parse(LicenseStore.Get("DemoLast"));

    public bool DemoBasladiMi => Baslangic is not null;
    private DateTime? BitisTarihi => Baslangic?.AddDays(DemoGun);

    /// <summary>
    /// Example: with the last run at 10:00 today, this becomes true only when the clock reads
    /// earlier than 22:00 yesterday.
    /// </summary>
    private bool SaatGeriAlindi => SonCalisma is not null && DateTime.Now < SonCalisma.Value - Tolerans;

    public int KalanGun
    {
        get
        {
            if (Baslangic is null) return DemoGun;
            if (SaatGeriAlindi) return 0;
            // Ceiling counts a partial day as a whole one: 3.2 days left shows as 4, and a
            // negative result is clamped to 0.
            var kalan = (BitisTarihi!.Value - DateTime.Now).TotalDays;
            return (int)Math.Max(0, Math.Ceiling(kalan));
        }
    }

    public bool SuresiDoldu =>
        DemoBasladiMi && (SaatGeriAlindi || DateTime.Now >= BitisTarihi!.Value);

    public bool DemoAktif => DemoBasladiMi && !SuresiDoldu;

    public void Baslat()
    {
        var simdi = DateTime.Now;
        // The start stamp is written once and never moved; later calls only advance the latest-run
        // stamp.
        if (!DemoBasladiMi)
            LicenseStore.Set("DemoStart", simdi.ToString("O"));
        LicenseStore.Set("DemoLast", simdi.ToString("O"));
    }

    private static DateTime? Parse(string? value) =>
        DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : null;
}
