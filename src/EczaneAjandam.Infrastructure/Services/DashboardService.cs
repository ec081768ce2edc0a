/*
 * Computes the home-screen figures from the database, anchored to the date from the injected
 * clock. Three base queries are built first: open reminder records, open invoices, and statement
 * items with money still owed. Each figure narrows one of them to a date window and runs it as its
 * own count or sum. Every window comes from the same today value, so the figures stay consistent
 * with each other.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Dashboard;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class DashboardService : IDashboardService
{
    private readonly AppDbContext _db;
    private readonly IClock _clock;

    public DashboardService(AppDbContext db, IClock clock)
    {
        _db = db;
        _clock = clock;
    }

    public async Task<DashboardSummary> GetAsync(CancellationToken ct = default)
    {
        var today = _clock.Today;
        var weekEnd = today.AddDays(7);
        // The month runs from the 1st to the day before next month's 1st, so month length and leap
        // years need no special cases; in a leap-year February, monthEnd is the 29th.
        var monthStart = new DateOnly(today.Year, today.Month, 1);
        var monthEnd = monthStart.AddMonths(1).AddDays(-1);

        // Aktif ilaç hatırlatmaları
        var meds = _db.PatientMedicineRecords
            .Where(m => m.IsActive
                        && m.ReminderEnabled
                        && m.FinalDueDate != null
                        && m.ReminderStatus != Domain.Enums.ReminderStatus.IlacYazdirildi
                        && m.ReminderStatus != Domain.Enums.ReminderStatus.IptalEdildi
                        && m.ReminderStatus != Domain.Enums.ReminderStatus.Hatirlatildi);

        // Counts distinct patients, not records, so a patient with two medicines due today counts
        // once.
        var todayReminders = await meds.Where(m => m.FinalDueDate == today).Select(m => m.PatientId).Distinct().CountAsync(ct);
        var overdue = await meds.Where(m => m.FinalDueDate < today).Select(m => m.PatientId).Distinct().CountAsync(ct);
        // Today is left out here because it is already counted above; weekEnd itself is included.
        var upcomingWeek = await meds.Where(m => m.FinalDueDate > today && m.FinalDueDate <= weekEnd)
                    .Select(m => m.PatientId).Distinct().CountAsync(ct);

        // SGK invoices
        var invoices = _db.SgkInvoices
            .Where(i => i.FinalDueDate != null
                        && i.Status != Domain.Enums.SgkInvoiceStatus.TamamiOdendi
                        && i.Status != Domain.Enums.SgkInvoiceStatus.IptalEdildi);

        var monthToCollect = await invoices
            .Where(i => i.FinalDueDate >= monthStart && i.FinalDueDate <= monthEnd)
            .SumAsync(i => i.RemainingAmount, ct);

        // No month limit applies here: every open invoice due before today is summed.
        var overdueSgk = await invoices
            .Where(i => i.FinalDueDate < today)
            .SumAsync(i => i.RemainingAmount, ct);

        // Warehouse
        var warehouse = _db.WarehouseStatementItems.Where(x => x.RemainingAmount > 0 && x.FinalDueDate != null && x.Statement != null);
        var monthWarehouse = await warehouse
            .Where(x => x.FinalDueDate >= monthStart && x.FinalDueDate <= monthEnd)
            .SumAsync(x => x.RemainingAmount, ct);
        // Items due earlier this month are counted both here and in monthWarehouse.
        var overdueWarehouse = await warehouse
            .Where(x => x.FinalDueDate < today)
            .SumAsync(x => x.RemainingAmount, ct);

        // The arguments are positional and several share a type, so swapping two of them would
        // still compile.
        return new DashboardSummary(
            todayReminders, overdue, upcomingWeek,
            monthToCollect, monthWarehouse,
            overdueSgk, overdueWarehouse);
    }
}
