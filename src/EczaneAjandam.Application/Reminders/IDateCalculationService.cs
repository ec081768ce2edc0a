/*
 * Declares the reminder date rules as a chain, where each result's type matches the next call's
 * parameter. First pick the early-day count from the reported flag, an optional override and two
 * defaults. Next derive a due date from the normal end date and that count, then settle the final
 * date between the calculated and user-defined ones. Finally turn that date, today and the printed
 * flag into a ReminderStatus and a can-remind answer.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Reminders;

/// <summary>
/// Tarih hesaplama. Görünüm/DB'den bağımsız saf mantık.
/// </summary>
public partial interface IDateCalculationService
{
    int ResolveEarlyDays(bool isReported, int? earlyDaysOverride, int reportedDefault, int nonReportedDefault);
    /// <summary>
    /// The return is nullable, like the input, so a missing normal end date can leave no due date.
    /// </summary>
    DateOnly? CalculateDueDate(DateOnly? normalEndDate, int earlyDays);
    DateOnly? ResolveFinalDueDate(DateOnly? calculated, DateOnly? userDefined);
    ReminderStatus DeriveTimeStatus(DateOnly? finalDueDate, DateOnly today, bool printed);
    bool CanRemind(DateOnly? finalDueDate, DateOnly today);
}
