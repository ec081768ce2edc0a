/*
 * Computes reminder due dates in steps: ResolveEarlyDays picks non-negative warning days,
 * CalculateDueDate subtracts them from the end date, ResolveFinalDueDate lets a user date win, and
 * DeriveTimeStatus and CanRemind compare the result with today.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Reminders;

public sealed partial class DateCalculationService : IDateCalculationService
{
    public int ResolveEarlyDays(bool isReported, int? earlyDaysOverride, int reportedDefault, int nonReportedDefault)
    {
        if (earlyDaysOverride.HasValue)
        {
            // A negative override clamps to zero, and an override of 0 still beats both defaults.
            return Math.Max(0, earlyDaysOverride.Value);
        }

        int defaultDays = isReported ? reportedDefault : nonReportedDefault;
        return Math.Max(0, defaultDays);
    }

    public DateOnly? CalculateDueDate(DateOnly? normalEndDate, int earlyDays)
    {
        if (normalEndDate is null)
        {
            return null;
        }

        return normalEndDate.Value.AddDays(-earlyDays);
    }

    public DateOnly? ResolveFinalDueDate(DateOnly? calculated, DateOnly? userDefined)
    {
        return userDefined ?? calculated;
    }

    public ReminderStatus DeriveTimeStatus(DateOnly? finalDueDate, DateOnly today, bool printed)
    {
        if (printed)
        {
            // Printed is checked before any date, so even a null or past due date yields this
            // status.
            return ReminderStatus.IlacYazdirildi;
        }

        if (finalDueDate is null)
        {
            return ReminderStatus.Bekliyor;
        }

        var due = finalDueDate.Value;
        if (due > today)
        {
            return ReminderStatus.Bekliyor;
        }

        if (due == today)
        {
            return ReminderStatus.Bugun;
        }

        return ReminderStatus.Gecikti;
    }

    public bool CanRemind(DateOnly? finalDueDate, DateOnly today)
    {
        // A null due date never allows a reminder, although DeriveTimeStatus maps null to Bekliyor.
        return finalDueDate is not null && today >= finalDueDate.Value;
    }
}
