/*
 * Rules the reminder job rests on: early days, due date, time status and can-remind.
 */
using System.Globalization;
using EczaneAjandam.Application.Reminders;

namespace EczaneAjandam.Tests.Rules;

/// <summary>
/// Today is a fixed date, so the status and can-remind cases do not depend on the clock.
/// </summary>
public class ReminderDateRulesTests
{
    private readonly DateCalculationService _sut = new();
    private static readonly DateOnly Today = new(2025, 6, 15);

    /// <summary>
    /// Parses yyyy-MM-dd with the invariant culture and passes null through, so optional dates can
    /// appear in InlineData. It is internal so PaymentDueRulesTests can import it statically.
    /// </summary>
    internal static DateOnly? D(string? s) => s is null ? null : DateOnly.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// A non-null override wins regardless of the reported flag, even when it is 0. Otherwise the
    /// reported or non-reported default is used. Either source is clamped to at least 0, so an
    /// override of −4 gives 0.
    /// </summary>
    [Theory]
    [InlineData(true, 5, 15, 0, 5)]      // override beats defaults
    [InlineData(false, 0, 15, 7, 0)]     // override 0 still beats defaults
    [InlineData(true, -4, 15, 0, 0)]     // negative override clamps to 0
    [InlineData(true, null, 15, 0, 15)]  // reported default
    [InlineData(false, null, 15, 7, 7)]  // non-reported default
    [InlineData(false, null, 15, -3, 0)] // negative default clamps to 0
    public void ResolveEarlyDays(bool reported, int? over, int repDefault, int nonRepDefault, int expected)
        => Assert.Equal(expected, _sut.ResolveEarlyDays(reported, over, repDefault, nonRepDefault));

    /// <summary>
    /// The due date is the end date minus the early days and can cross a month: 1 March 2025 minus
    /// 1 is 28 February. A null end date stays null.
    /// </summary>
    [Theory]
    [InlineData("2025-03-20", 15, "2025-03-05")]
    [InlineData("2025-03-01", 1, "2025-02-28")]
    [InlineData(null, 5, null)]
    public void CalculateDueDate_SubtractsEarlyDays(string? end, int early, string? expected)
        => Assert.Equal(D(expected), _sut.CalculateDueDate(D(end), early));

    /// <summary>
    /// The printed flag is checked before any date, so a past due date with printed set still gives
    /// IlacYazdirildi. Otherwise a future or null due date gives Bekliyor, one equal to Today gives
    /// Bugun, and an earlier one gives Gecikti.
    /// </summary>
    [Theory]
    [InlineData("2025-06-10", true, ReminderStatus.IlacYazdirildi)] // printed checked first
    [InlineData("2025-06-20", false, ReminderStatus.Bekliyor)]
    [InlineData(null, false, ReminderStatus.Bekliyor)]
    [InlineData("2025-06-15", false, ReminderStatus.Bugun)]
    [InlineData("2025-06-14", false, ReminderStatus.Gecikti)]
    public void DeriveTimeStatus(string? due, bool printed, ReminderStatus expected)
        => Assert.Equal(expected, _sut.DeriveTimeStatus(D(due), Today, printed));

    /// <summary>
    /// Reminding is allowed when the due date is today or earlier; a future or null due date
    /// returns false.
    /// </summary>
    [Theory]
    [InlineData("2025-06-15", true)]
    [InlineData("2025-06-16", false)]
    [InlineData(null, false)]
    public void CanRemind_OnlyOnOrAfterDueDate(string? due, bool expected)
        => Assert.Equal(expected, _sut.CanRemind(D(due), Today));
}
