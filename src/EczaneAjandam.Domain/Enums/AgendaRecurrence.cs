/*
 * Repeat options for agenda items; the zero value, TekSefer, is the default.
 */
namespace EczaneAjandam.Domain.Enums;

public enum AgendaRecurrence
{
    TekSefer = 0,
    HerGun = 1,
    HerHafta = 2,
    HerAy = 3,
    HerYil = 4,
    OzelTekrar = 5
}
