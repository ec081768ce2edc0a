/*
 * Supplies fixed defaults of a three-month term and payment on day 15.
 */
namespace EczaneAjandam.Application.Sgk;

public sealed partial class DefaultSgkSettings : ISgkSettings
{
    public int DefaultTermMonths => 3;
    public int DefaultPaymentDay => 15;
}
