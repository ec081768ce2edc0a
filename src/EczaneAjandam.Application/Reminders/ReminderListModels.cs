/*
 * Data shapes for reminder lists. Each entry keeps a time-based status and the record's own status
 * side by side. A per-patient group splits entries into due and upcoming lists.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Reminders;

public sealed record ReminderListItem(
    Guid RecordId,
    Guid PatientId,
    string PatientFullName,
    string MedicineName,
    string DosageText,
    int Quantity,
    DateOnly? FinalDueDate,
    ReminderStatus TimeStatus,
    bool CanRemind,
    string PrimaryPhone,
    int DaysDiff,
    ReminderStatus RecordStatus,
    DateTime? RemindedAt);

/// <summary>
/// LastRemindedAt defaults to null, so callers that have no reminder history can leave it out.
/// </summary>
public sealed record PatientReminderGroup(
    Guid PatientId,
    string PatientFullName,
    string PrimaryPhone,
    IReadOnlyList<ReminderListItem> Due,
    IReadOnlyList<ReminderListItem> Upcoming,
    DateOnly? EarliestDueDate,
    ReminderStatus WorstStatus,
    bool CanRemind,
    DateTime? LastRemindedAt = null);
