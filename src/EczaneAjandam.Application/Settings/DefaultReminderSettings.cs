/*
 * Fixed reminder defaults: each getter returns a constant, so every instance gives the same
 * values.
 */
namespace EczaneAjandam.Application.Settings;

// Reported = 15, Not reported = 0.
public sealed partial class DefaultReminderSettings : IReminderSettings
{
    public int ReportedDefaultDays => 15;
    public int NonReportedDefaultDays => 0;
    public bool NationalIdRequired => true;
    public bool PhoneRequired => true;
}
