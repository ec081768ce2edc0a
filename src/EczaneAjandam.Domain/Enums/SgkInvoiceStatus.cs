/*
 * Invoice lifecycle states; SgkInvoice starts at OdemeBekleniyor (3), not zero.
 */
namespace EczaneAjandam.Domain.Enums;

public enum SgkInvoiceStatus
{
    Hazirlaniyor = 0,
    Kesildi = 1,
    TeslimEdildi = 2,
    OdemeBekleniyor = 3,
    KismiOdendi = 4,
    TamamiOdendi = 5,
    Gecikti = 6,
    ItirazVeyaKesinti = 7,
    IptalEdildi = 8
}
