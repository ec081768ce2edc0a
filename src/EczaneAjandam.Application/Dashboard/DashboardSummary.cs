/*
 * Holds the dashboard totals: reminder counts for today, this week and overdue, plus expected and
 * overdue payment sums.
 */
namespace EczaneAjandam.Application.Dashboard;

public sealed record DashboardSummary(
    int TodayReminders,
    int OverdueReminders,
    int ThisWeekReminders,
    decimal ThisMonthSgkExpected,
    decimal ThisMonthWarehouseDue,
    decimal OverdueSgk,
    decimal OverdueWarehouse);
