namespace EczaneAjandam.Domain.Enums;

/// <summary>
/// Payment states shared by statements and their items, which have different defaults.
/// </summary>
public enum WarehouseStatus
{
    Olusturuldu = 0,
    OdemeBekleniyor = 1,
    KismiOdendi = 2,
    TamamiOdendi = 3,
    Gecikti = 4,
    IptalEdildi = 5
}
