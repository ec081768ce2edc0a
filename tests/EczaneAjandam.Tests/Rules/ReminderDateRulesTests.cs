/*
 * Rules the reminder job rests on: early days, due and final dates, time status, can-remind and
 * the birth-day monthly reminder dates.
 */
using System.Globalization;
using EczaneAjandam.Application.Reminders;

namespace EczaneAjandam.Tests.Rules;

public class ReminderDateRulesTests
{
    private readonly DateCalculationService _sut = new();
    private static readonly DateOnly Today = new(2025, 6, 15);

    internal static DateOnly? D(string? s) => s is null ? null : DateOnly.Parse(s, CultureInfo.InvariantCulture);

    [Theory]
    [InlineData(true, 5, 15, 0, 5)]      // override beats defaults
    [InlineData(false, 0, 15, 7, 0)]     // override 0 still beats defaults
    [InlineData(true, -4, 15, 0, 0)]     // negative override clamps to 0
    [InlineData(true, null, 15, 0, 15)]  // reported default
    [InlineData(false, null, 15, 7, 7)]  // non-reported default
    [InlineData(false, null, 15, -3, 0)] // negative default clamps to 0
    public void ResolveEarlyDays(bool reported, int? over, int repDefault, int nonRepDefault, int expected)
        => Assert.Equal(expected, _sut.ResolveEarlyDays(reported, over, repDefault, nonRepDefault));

    [Theory]
    [InlineData("2025-03-20", 15, "2025-03-05")]
    [InlineData("2025-03-01", 1, "2025-02-28")]
    [InlineData(null, 5, null)]
    public void CalculateDueDate_SubtractsEarlyDays(string? end, int early, string? expected)
        => Assert.Equal(D(expected), _sut.CalculateDueDate(D(end), early));

    [Theory]
    [InlineData("2025-03-05", "2025-03-10", "2025-03-10")]
    [InlineData("2025-03-05", null, "2025-03-05")]
    [InlineData(null, "2025-03-10", "2025-03-10")]
    public void ResolveFinalDueDate_UserDateWins(string? calculated, string? user, string? expected)
        => Assert.Equal(D(expected), _sut.ResolveFinalDueDate(D(calculated), D(user)));

    [Theory]
    [InlineData("2025-06-10", true, ReminderStatus.IlacYazdirildi)] // printed checked first
    [InlineData(null, true, ReminderStatus.IlacYazdirildi)]
    [InlineData("2025-06-20", false, ReminderStatus.Bekliyor)]
    [InlineData(null, false, ReminderStatus.Bekliyor)]
    [InlineData("2025-06-15", false, ReminderStatus.Bugun)]
    [InlineData("2025-06-14", false, ReminderStatus.Gecikti)]
    public void DeriveTimeStatus(string? due, bool printed, ReminderStatus expected)
        => Assert.Equal(expected, _sut.DeriveTimeStatus(D(due), Today, printed));

    [Theory]
    [InlineData("2025-06-15", true)]
    [InlineData("2025-06-01", true)]
    [InlineData("2025-06-16", false)]
    [InlineData(null, false)]
    public void CanRemind_OnlyOnOrAfterDueDate(string? due, bool expected)
        => Assert.Equal(expected, _sut.CanRemind(D(due), Today));

    [Theory]
    [InlineData("2025-03-10", 15, "2025-03-15")] // later this month
    [InlineData("2025-03-15", 15, "2025-03-15")] // delivery on the birth day counts
    [InlineData("2025-03-20", 15, "2025-04-15")] // passed → next month
    [InlineData("2025-02-10", 31, "2025-02-28")] // clamped to month length
    [InlineData("2024-02-10", 30, "2024-02-29")] // leap year
    [InlineData("2025-01-31", 30, "2025-02-28")] // next month, clamped
    public void FirstReminderDate(string delivery, int birthDay, string expected)
        => Assert.Equal(D(expected), _sut.FirstReminderDate(D(delivery)!.Value, birthDay));

    [Theory]
    [InlineData("2025-03-10", 15, "2025-03-15")]
    [InlineData("2025-03-15", 15, "2025-04-15")] // strict: on the day itself → next month
    [InlineData("2025-04-10", 31, "2025-04-30")]
    [InlineData("2025-01-31", 31, "2025-02-28")]
    [InlineData("2025-02-28", 31, "2025-03-31")] // recomputed from birth day, not shifted from 28
    public void NextReminderDate(string today, int birthDay, string expected)
        => Assert.Equal(D(expected), _sut.NextReminderDate(D(today)!.Value, birthDay));
}
