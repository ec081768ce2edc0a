/*
 * Exposes read-only reminder defaults and whether patient national id and phone are required.
 */
namespace EczaneAjandam.Application.Settings;

public partial interface IReminderSettings
{
    int ReportedDefaultDays { get; }
    int NonReportedDefaultDays { get; }
    bool NationalIdRequired { get; }
    bool PhoneRequired { get; }
}
