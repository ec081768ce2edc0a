/*
 * Declares reminder queries: items due or past due, items due within a day window, and per-patient
 * groups, either upcoming or already reminded within a day window.
 */
namespace EczaneAjandam.Application.Reminders;

/// <summary>
/// Zamanı gelen, geçen ve yaklaşan ilaç hatırlatmaları; hasta bazında gruplar.
/// </summary>
public interface IReminderService
{
    Task<IReadOnlyList<ReminderListItem>> GetDueAndOverdueAsync(CancellationToken ct = default);
    Task<IReadOnlyList<ReminderListItem>> GetUpcomingAsync(int days, CancellationToken ct = default);
    Task<IReadOnlyList<PatientReminderGroup>> GetPatientGroupsAsync(int upcomingDays, CancellationToken ct = default);
    Task<IReadOnlyList<PatientReminderGroup>> GetRemindedGroupsAsync(int days, CancellationToken ct = default);
}
