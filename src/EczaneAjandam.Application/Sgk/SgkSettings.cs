/*
 * Supplies fixed SGK defaults for payment due month, conversion validity days and warning lead
 * days, registered as a singleton.
 */
namespace EczaneAjandam.Application.Sgk;

public partial interface ISgkSettings
{
    int DefaultPaymentDueMonth { get; }
    int DefaultConversionValidDays { get; }
    int DefaultWarningBeforeDays { get; }
}

public sealed partial class DefaultSgkSettings : ISgkSettings
{
    public int DefaultPaymentDueMonth => 12;

    public int DefaultConversionValidDays => 30;

    public int DefaultWarningBeforeDays => 7;
}
