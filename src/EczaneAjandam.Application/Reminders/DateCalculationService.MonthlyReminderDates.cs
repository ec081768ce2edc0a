/*
 * Computes monthly reminder dates that fall on a patient's birth day, moved to the last day in
 * shorter months.
 */
namespace EczaneAjandam.Application.Reminders;

public partial interface IDateCalculationService
{
    DateOnly FirstReminderDate(DateOnly deliveryDate, int birthDay);
    DateOnly NextReminderDate(DateOnly todayDate, int birthDay);
}

public sealed partial class DateCalculationService : IDateCalculationService
{
    public DateOnly FirstReminderDate(DateOnly deliveryDate, int birthDay)
    {
        var candidate = DateForMonth(deliveryDate.Year, deliveryDate.Month, birthDay);
        // A delivery on the birth day counts; e.g. birth day 15 with delivery on the 20th gives
        // the 15th of next month.
        return candidate >= deliveryDate
            ? candidate
            : DateForMonth(deliveryDate.Year, deliveryDate.Month, birthDay).AddMonths(1);
    }

    public DateOnly NextReminderDate(DateOnly todayDate, int birthDay)
    {
        var thisMonth = DateForMonth(todayDate.Year, todayDate.Month, birthDay);
        var nextMonth = todayDate.AddMonths(1);
        // The check is strict, so on the birth day itself next month is used, and its day is
        // recomputed from birthDay rather than shifted from a clamped date.
        return thisMonth > todayDate ? thisMonth : DateForMonth(nextMonth.Year, nextMonth.Month, birthDay);
    }

    /// <summary>
    /// Clamps the day to the month's length, e.g. birth day 31 in April gives 30 April.
    /// </summary>
    private static DateOnly DateForMonth(int year, int month, int birthDay)
        => new(year, month, Math.Min(birthDay, DateTime.DaysInMonth(year, month)));
}
