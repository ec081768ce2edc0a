/*
 * Payment term choices for statement items, which default to Gun90.
 */
namespace EczaneAjandam.Domain.Enums;

public enum TermType
{
    Gun30 = 0,
    Gun45 = 1,
    Gun60 = 2,
    Gun90 = 3,
    Ay3 = 4,
    Ozel = 5
}
