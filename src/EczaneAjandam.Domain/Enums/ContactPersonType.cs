/*
 * Whom a contact is aimed at: the patient themself or a relative.
 */
namespace EczaneAjandam.Domain.Enums;

public enum ContactPersonType
{
    HastaninKendisi = 0,
    HastaYakini = 1
}
