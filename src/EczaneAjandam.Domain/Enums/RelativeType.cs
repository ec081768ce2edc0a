/*
 * How a relative is related to the patient; PatientRelative defaults to Diger.
 */
namespace EczaneAjandam.Domain.Enums;

public enum RelativeType
{
    Esi = 0,
    Annesi = 1,
    Babasi = 2,
    Oglu = 3,
    Kizi = 4,
    Kardesi = 5,
    Bakicisi = 6,
    Diger = 7
}
