/*
 * Exposes the default term length in months and the payment day.
 */
namespace EczaneAjandam.Application.Sgk;

public partial interface ISgkSettings
{
    int DefaultTermMonths { get; }
    int DefaultPaymentDay { get; }
}
