namespace EczaneAjandam.Application.Medicines;

/// <summary>
/// A read-only projection of how the next-due date will be calculated, so the
/// user can see the consequences of choosing an early-report window before
/// committing the record.
/// </summary>
public sealed record ReminderPreview(
    int EarlyDaysUsed,
    DateOnly? CalculatedDueDate,
    DateOnly? FinalDueDate,
    bool CanRemindToday);
