/*
 * Patient gender; a new patient gets the zero value, Belirtilmemis.
 */
namespace EczaneAjandam.Domain.Enums;

public enum Gender
{
    Belirtilmemis = 0,
    Kadin = 1,
    Erkek = 2
}
