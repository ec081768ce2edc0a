/*
 * States of a medicine refill reminder; new records start at Bekliyor (0).
 */
namespace EczaneAjandam.Domain.Enums;

public enum ReminderStatus
{
    Bekliyor = 0,
    Bugun = 1,
    Gecikti = 2,
    MesajHazirlandi = 3,
    Hatirlatildi = 4,
    Ertelendi = 5,
    IlacYazdirildi = 6,
    IptalEdildi = 7,
    Ulasilamadi = 8
}
