/*
 * Builds one calendar list for an inclusive date range from four queries, run one after another on
 * the shared context. Each query filters in the database and then groups in memory. Each group
 * becomes one event whose subtitle Summarize builds from that group's item labels. Agenda entries
 * are added one by one with their own time. The result is then sorted.
 */
using EczaneAjandam.Application.Calendar;
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class CalendarService : ICalendarService
{
    private readonly AppDbContext _db;

    public CalendarService(AppDbContext db)
    {
        _db = db;
    }

    /// <summary>
    /// Both bounds are inclusive on every source. The date-only events get a null time.
    /// </summary>
    public async Task<IReadOnlyList<CalendarEvent>> GetEventsAsync(
        DateOnly from, DateOnly to, CancellationToken ct = default)
    {
        var events = new List<CalendarEvent>();

        // 1) Hasta hatirlaticilari — oge bazinda final_due_date; ayni gun+hasta'da
        //    birden fazla ilac topluca gosterilir.
        var reminders = await _db.PatientMedicineRecords
            .Include(m => m.Patient)
            .Where(m => m.IsActive
                && m.ReminderEnabled
                && m.FinalDueDate != null
                && m.FinalDueDate >= from
                && m.FinalDueDate <= to
                && m.ReminderStatus != ReminderStatus.IlacYazdirildi
                && m.ReminderStatus != ReminderStatus.IptalEdildi) // tamamlandi / iptal edilmis haric
            .ToListAsync(ct);

        // Records whose Patient did not load are dropped here, after the query, so
        // g.First().Patient is never null.
        foreach (var g in reminders.Where(m => m.Patient is not null)
                                   .GroupBy(m => new { Date = m.FinalDueDate!.Value, m.PatientId }))
        {
            var names = g.Select(m => m.MedicineName).ToList();
            // Summarize turns ["A","B","C"] with unit "ilaç" into "3 ilaç: A, B, C", and a single
            // medicine into just its name.
            events.Add(new CalendarEvent(g.Key.Date, null, CalendarEventType.Ilac,
                g.First().Patient.FullName, Summarize(names, "ilaç")));
        }

        // 2) SGK faturalari — fatura bazinda final_due_date; ayni gunde fatura topluca gosterilir.
        var invoices = await _db.SgkInvoices
            .Include(i => i.Group)
            .Where(i => i.FinalDueDate != null
                && i.FinalDueDate >= from && i.FinalDueDate <= to
                && i.Status != SgkInvoiceStatus.TamamiOdendi && i.Status != SgkInvoiceStatus.IptalEdildi) // odenmis / iptal edilmis haric
            .ToListAsync(ct);

        // A null group name is a key value of its own, so invoices without a group form a separate
        // event per day with "SGK: " and nothing after it.
        foreach (var g in invoices.GroupBy(i => new { Date = i.FinalDueDate!.Value, Group = i.Group?.Name }))
        {
            // Distinct counts two invoices for the same month and year as one period, so the count
            // shown can be lower than the number of invoices.
            var periods = g.Select(i => $"Dönem {i.Month}/{i.Year}").Distinct().ToList();
            events.Add(new CalendarEvent(g.Key.Date, null, CalendarEventType.Sgk,
                $"SGK: {g.Key.Group}", Summarize(periods, "fatura")));
        }

        // 3) Depo hesap kalemleri — kalem bazinda final_due_date; ayni gun+depoda topluca gosterilir.
        var warehouseItems = await _db.WarehouseStatementItems
            .Include(x => x.Statement).ThenInclude(s => s.Warehouse)
            .Where(x => x.FinalDueDate != null
                && x.FinalDueDate >= from && x.FinalDueDate <= to
                && x.RemainingAmount > 0
                && x.Statement != null)
            .ToListAsync(ct);

        foreach (var g in warehouseItems.GroupBy(x => new
        {
            Date = x.FinalDueDate!.Value,
            Warehouse = x.Statement?.Warehouse?.Name
        }))
        {
            // Blank descriptions are skipped, so a group whose descriptions are all blank gets a
            // null subtitle while still producing an event.
            var descriptions = g
                .Select(x => x.Description)
                .Where(d => !string.IsNullOrWhiteSpace(d))
                .Select(d => d!)
                .ToList();
            events.Add(new CalendarEvent(g.Key.Date, null, CalendarEventType.Depo,
                $"Depo: {g.Key.Warehouse}", Summarize(descriptions, "kalem")));
        }

        // 4) Genel ajanda — uygulamada eklenen serbest ajanda kayitlari.
        var agenda = await _db.GeneralAgendaItems
            .Where(a => a.Date >= from && a.Date <= to)
            .ToListAsync(ct);

        // Agenda items are not grouped. Each entry keeps its own time and description.
        foreach (var a in agenda)
            events.Add(new CalendarEvent(a.Date, a.Time, CalendarEventType.Ajanda, a.Title, a.Description));

        // Saati olmayan event'ler gunun basinda, saati olanlar saate gore siralanir.
        return events.OrderBy(e => e.Date).ThenBy(e => e.Time ?? TimeOnly.MinValue).ToList();
    }

    /// <summary>0/1/2+ oge icin gun hucresinde gosterilecek etiket uretir.</summary>
    private static string? Summarize(IReadOnlyList<string> names, string unit)
        => names.Count switch
        {
            0 => null,
            1 => names[0],
            _ => $"{names.Count} {unit}: {string.Join(", ", names)}"
        };
}
