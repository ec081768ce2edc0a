/*
 * Rules the SGK and warehouse jobs rest on: SGK due date with a clamped payment day, and the
 * warehouse term days, base date and due date.
 */
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Warehouses;
using static EczaneAjandam.Tests.Rules.ReminderDateRulesTests;

namespace EczaneAjandam.Tests.Rules;

/// <summary>
/// D, imported statically from ReminderDateRulesTests, turns yyyy-MM-dd strings into DateOnly?
/// values, so expected dates can be written as text in InlineData.
/// </summary>
public class PaymentDueRulesTests
{
    private readonly SgkCalculationService _sgk = new();
    private readonly WarehouseCalculationService _wh = new();

    /// <summary>
    /// The due date is the given month plus the term in months, on the payment day: November 2025
    /// plus 3 is February 2026. Day 31 is clamped to February 2026's 28 days. Day 0 is raised to 1,
    /// so January 2025 plus 2 gives 2025-03-01.
    /// </summary>
    [Theory]
    [InlineData(2025, 11, 3, 15, "2026-02-15")] // crosses the year
    [InlineData(2025, 11, 3, 31, "2026-02-28")] // day clamps to month length
    [InlineData(2025, 1, 2, 0, "2025-03-01")]   // day 0 → 1
    public void Sgk_CalculateDueDate(int year, int month, int term, int day, string expected)
        => Assert.Equal(D(expected), _sgk.CalculateDueDate(year, month, term, day));

    /// <summary>
    /// Each Gun type maps to its own day count. Ozel takes the custom value, and a negative or null
    /// value gives 0. Ay3 gives 0 days, because its due date is worked out in months (see the
    /// CalculateDueDate cases).
    /// </summary>
    [Theory]
    [InlineData(TermType.Gun30, null, 30)]
    [InlineData(TermType.Gun45, null, 45)]
    [InlineData(TermType.Gun60, null, 60)]
    [InlineData(TermType.Gun90, null, 90)]
    [InlineData(TermType.Ozel, 20, 20)]
    [InlineData(TermType.Ozel, -5, 0)]
    [InlineData(TermType.Ozel, null, 0)]
    [InlineData(TermType.Ay3, null, 0)]
    public void Warehouse_TermDays(TermType type, int? custom, int expected)
        => Assert.Equal(expected, _wh.TermDays(type, custom));

    /// <summary>
    /// EkstreTarihi keeps the statement date. AySonu moves to the last day of that month, which is
    /// 29 February in leap year 2024. Manuel takes the manual date, or the statement date when none
    /// is given. The statement string is never null here, so D(...)!.Value does not throw.
    /// </summary>
    [Theory]
    [InlineData(VadeStartBasis.EkstreTarihi, "2025-02-10", null, "2025-02-10")]
    [InlineData(VadeStartBasis.AySonu, "2024-02-10", null, "2024-02-29")]
    [InlineData(VadeStartBasis.AySonu, "2025-04-03", null, "2025-04-30")]
    [InlineData(VadeStartBasis.Manuel, "2025-02-10", "2025-03-01", "2025-03-01")]
    [InlineData(VadeStartBasis.Manuel, "2025-02-10", null, "2025-02-10")] // falls back
    public void Warehouse_ResolveBaseDate(VadeStartBasis basis, string statement, string? manual, string expected)
        => Assert.Equal(D(expected), _wh.ResolveBaseDate(basis, D(statement)!.Value, D(manual)));

    /// <summary>
    /// Ay3 adds three calendar months and clamps 30 November to 28 February. Day-based terms add
    /// days: 31 January 2025 plus 30 is 2 March, and Ozel with 10 moves 1 January to 11 January.
    /// </summary>
    [Theory]
    [InlineData("2025-11-30", TermType.Ay3, null, "2026-02-28")] // 3 months, clamped
    [InlineData("2025-01-31", TermType.Gun30, null, "2025-03-02")]
    [InlineData("2025-01-01", TermType.Ozel, 10, "2025-01-11")]
    public void Warehouse_CalculateDueDate(string baseDate, TermType type, int? custom, string expected)
        => Assert.Equal(D(expected), _wh.CalculateDueDate(D(baseDate)!.Value, type, custom));
}
