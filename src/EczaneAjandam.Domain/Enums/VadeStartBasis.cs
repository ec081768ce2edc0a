/*
 * The date a statement item's term counts from; items default to EkstreTarihi.
 */
namespace EczaneAjandam.Domain.Enums;

public enum VadeStartBasis
{
    FaturaTarihi = 0,
    EkstreTarihi = 1,
    AySonu = 2,
    Manuel = 3
}
