/*
 * Builds reminder lists from patient medicine records that have reminders switched on. Every read
 * starts from BaseQuery, which loads each record with its patient and the patient's contacts and
 * drops inactive, cancelled and printed records. PendingQuery also drops reminded (Hatirlatildi)
 * records, and the due, upcoming and grouped lists filter it on FinalDueDate against the clock's
 * today. The reminded list uses BaseQuery and keeps only reminded records by RemindedAt. Records
 * whose patient did not load are dropped in memory, and the rest go through Map with the same
 * today.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

/// <summary>
/// Hatırlatılacaklar / Yaklaşanlar / Hatırlatılanlar okumaları tek noktadan.
/// </summary>
public sealed partial class ReminderService : IReminderService
{
    private readonly AppDbContext _db;
    private readonly IDateCalculationService _calc;
    private readonly IClock _clock;

    public ReminderService(AppDbContext db, IDateCalculationService calc, IClock clock)
    {
        _db = db;
        _calc = calc;
        _clock = clock;
    }

    // Türkçe alfabe sırası — hasta listesi isim sıralaması.
    private static readonly StringComparer TurkishNameComparer = StringComparer.Create(
        System.Globalization.CultureInfo.GetCultureInfo("tr-TR"), ignoreCase: true);

    public async Task<IReadOnlyList<ReminderListItem>> GetDueAndOverdueAsync(CancellationToken ct = default)
    {
        // Today is read once, so the filter and Map compare against the same day even if the call
        // crosses midnight.
        var today = _clock.Today;
        var rows = await PendingQuery().Where(m => m.FinalDueDate != null && m.FinalDueDate <= today)
            .OrderBy(m => m.FinalDueDate).ToListAsync(ct);
        return rows.Where(m => m.Patient is not null).Select(m => Map(m, today)).ToList();
    }

    public async Task<IReadOnlyList<ReminderListItem>> GetUpcomingAsync(int days, CancellationToken ct = default)
    {
        var today = _clock.Today;
        // If today is day 10 and days is 7, records due on days 11 to 17 qualify, because today
        // belongs to the due list; a negative days makes the range empty.
        var limit = today.AddDays(days);
        var rows = await PendingQuery().Where(m => m.FinalDueDate != null && m.FinalDueDate > today
            && m.FinalDueDate <= limit).OrderBy(m => m.FinalDueDate).ToListAsync(ct);
        return rows.Where(m => m.Patient is not null).Select(m => Map(m, today)).ToList();
    }

    public async Task<IReadOnlyList<PatientReminderGroup>> GetPatientGroupsAsync(int upcomingDays, CancellationToken ct = default)
    {
        var today = _clock.Today;
        var limit = today.AddDays(upcomingDays);
        // One query takes everything up to the limit, including overdue records, and the split
        // into due and upcoming happens per patient in memory.
        var rows = await PendingQuery().Where(m => m.FinalDueDate != null && m.FinalDueDate <= limit)
            .OrderBy(m => m.FinalDueDate).ToListAsync(ct);
        var items = rows.Where(m => m.Patient is not null).Select(m => Map(m, today)).ToList();
        // Patients with something due come first, then those with the earliest date, then by name
        // in Turkish order.
        return items.GroupBy(i => i.PatientId)
            .Select(g =>
            {
                // A DaysDiff of zero counts as due, not upcoming.
                var due = g.Where(i => i.DaysDiff <= 0).OrderBy(i => i.FinalDueDate).ToList();
                var upcoming = g.Where(i => i.DaysDiff > 0).OrderBy(i => i.FinalDueDate).ToList();
                var worst = WorstStatus(due, upcoming);
                // Each group holds at least one item, so upcoming[0] exists whenever due is empty;
                // that earliest item supplies the group's name and date.
                var item = due.Count > 0 ? due[0] : upcoming[0];
                return new PatientReminderGroup(g.Key, item.PatientFullName,
                    g.Select(i => i.PrimaryPhone).FirstOrDefault(p => !string.IsNullOrWhiteSpace(p)),
                    due, upcoming, item.FinalDueDate, worst, due.Count > 0);
            })
            .OrderByDescending(g => g.CanRemind)
            .ThenBy(g => g.EarliestDueDate).ThenBy(g => g.PatientFullName, TurkishNameComparer)
            .ToList();
    }

    public async Task<IReadOnlyList<PatientReminderGroup>> GetRemindedGroupsAsync(int days, CancellationToken ct = default)
    {
        var today = _clock.Today;
        // Math.Abs makes the sign of days irrelevant; with 3, since is midnight three days before
        // today, so that whole day is included.
        var since = today.AddDays(-Math.Abs(days)).ToDateTime(TimeOnly.MinValue);

        // BaseQuery is needed here, since PendingQuery filters out the Hatirlatildi records this list
        // is built from.
        var rows = await BaseQuery()
            .Where(m => m.ReminderStatus == ReminderStatus.Hatirlatildi
                && m.RemindedAt != null && m.RemindedAt >= since)
            .OrderByDescending(m => m.RemindedAt)
            .ToListAsync(ct);

        var items = rows.Where(m => m.Patient is not null).Select(m => Map(m, today)).ToList();
        return items.GroupBy(i => i.PatientId)
            .Select(g =>
            {
                // Newest reminder first, so recent[0] supplies the name, while Min and Max give
                // the earliest due date and the latest reminder time.
                var recent = g.OrderByDescending(i => i.RemindedAt).ToList();
                return new PatientReminderGroup(g.Key, recent[0].PatientFullName,
                    g.Select(i => i.PrimaryPhone).FirstOrDefault(p => !string.IsNullOrWhiteSpace(p)),
                    recent, Array.Empty<ReminderListItem>(),
                    recent.Min(i => i.FinalDueDate), ReminderStatus.Hatirlatildi, true,
                    recent.Max(i => i.RemindedAt));
            })
            .OrderByDescending(g => g.LastRemindedAt).ThenBy(g => g.PatientFullName, TurkishNameComparer)
            .ToList();
    }

    /// <summary>
    /// Gruptaki en kötü durum: gecikmiş kayıt varsa Gecikti, vadesi gelen kayıt
    /// varsa Bugun, yoksa Bekliyor.
    /// </summary>
    private static ReminderStatus WorstStatus(IReadOnlyList<ReminderListItem> due, IReadOnlyList<ReminderListItem> upcoming)
    {
        // A negative DaysDiff marks an overdue item; failing that, a non-empty due list holds only
        // items due today.
        if (due.Any(i => i.DaysDiff < 0)) return ReminderStatus.Gecikti;
        if (due.Count > 0) return ReminderStatus.Bugun;
        return ReminderStatus.Bekliyor;
    }

    /// <summary>
    /// Entities are read without tracking, so changes to them are not saved through this context.
    /// </summary>
    private IQueryable<PatientMedicineRecord> BaseQuery() =>
        _db.PatientMedicineRecords.AsNoTracking()
            .Include(m => m.Patient).ThenInclude(p => p!.Contacts)
            .Where(m => m.IsActive && m.ReminderEnabled
                && m.ReminderStatus != ReminderStatus.IptalEdildi
                && m.ReminderStatus != ReminderStatus.IlacYazdirildi);

    private IQueryable<PatientMedicineRecord> PendingQuery() =>
        BaseQuery().Where(m => m.ReminderStatus != ReminderStatus.Hatirlatildi);
}
