namespace EczaneAjandam.Application.Licensing;

/// <summary>
/// Lisanslı olmayan kullanıcılar için demo süresi.
/// </summary>
public interface IDemoService
{
    /// <summary>Demo süresi devam ediyor mu.</summary>
    bool DemoAktif { get; }

    /// <summary>Daha önce Baslat() çağrılıp çağrılmadığı.</summary>
    bool DemoBasladiMi { get; }

    /// <summary>Demo süresi dolmuş mu.</summary>
    bool SuresiDoldu { get; }

    /// <summary>Toplam deneme süresi (gün).</summary>
    int ToplamGun { get; }

    /// <summary>Kalan gün sayısı.</summary>
    int KalanGun { get; }

    /// <summary>
    /// Demoyu başlatır. Başlamışsa zaten bir şey değiştirmez.
    /// </summary>
    void Baslat();
}
