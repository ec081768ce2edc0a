/*
 * Turns a medicine record and today into a reminder list entry: the time status and can-remind
 * from the date rules, the patient's primary phone and the days left (negative when past).
 */
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Infrastructure.Services;

public sealed partial class ReminderService
{
    private ReminderListItem Map(PatientMedicineRecord m, DateOnly today) => new(
        m.Id, m.PatientId, m.Patient.FullName, m.MedicineName, m.DosageText, m.Quantity, m.FinalDueDate,
        _calc.DeriveTimeStatus(m.FinalDueDate, today, m.PrintedAt.HasValue),
        _calc.CanRemind(m.FinalDueDate, today),
        m.Patient.PrimaryPhone ?? string.Empty,
        m.FinalDueDate is { } due ? due.DayNumber - today.DayNumber : 0,
        m.ReminderStatus, m.RemindedAt);
}
