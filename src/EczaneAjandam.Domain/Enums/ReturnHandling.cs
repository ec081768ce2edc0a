/*
 * How a warehouse return is settled; new returns get the zero value.
 */
namespace EczaneAjandam.Domain.Enums;

public enum ReturnHandling
{
    EkstredenDusecek = 0,
    Diger = 1
}
