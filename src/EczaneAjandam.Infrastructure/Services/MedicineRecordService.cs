/*
 * Keeps a patient's medicine records through their lifecycle and previews reminder dates. The add,
 * update, renew, undo-printed and delete methods each load or create a tracked record, change it
 * and save once. Add and Update validate the input first. Every new record goes through Apply
 * before it is stored. Renew closes the current period and opens the next one. PreviewDates does
 * not touch the database: it runs the date calculation steps with the configured default early
 * days and the clock's today.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Infrastructure.Persistence;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed partial class MedicineRecordService : IMedicineRecordService
{
    /// <summary>
    /// The context is shared by all methods, and only entities loaded through it without
    /// AsNoTracking are saved by SaveChangesAsync.
    /// </summary>
    private readonly AppDbContext _db;
    private readonly IValidator<MedicineRecordInput> _validator;
    private readonly IDateCalculationService _calc;
    private readonly IReminderSettings _settings;
    private readonly IClock _clock;

    public MedicineRecordService(AppDbContext db, IValidator<MedicineRecordInput> validator,
        IDateCalculationService calc, IReminderSettings settings, IClock clock)
    {
        _db = db; _validator = validator; _calc = calc; _settings = settings; _clock = clock;
    }

    public async Task<Result<Guid>> AddAsync(Guid patientId, MedicineRecordInput input, CancellationToken ct = default)
    {
        // Only the first validation message is returned, so the caller sees one error even when
        // several rules fail.
        var v = await _validator.ValidateAsync(input, ct);
        if (!v.IsValid) return Result.Basarisiz<Guid>(Error.Dogrulama(v.Errors[0].ErrorMessage));
        // The patient must exist before a record is added; otherwise the result is a not-found
        // error and nothing is saved.
        if (!await _db.Patients.AnyAsync(p => p.Id == patientId, ct))
            return Result.Basarisiz<Guid>(Error.Bulunamadi("Hasta bulunamadı."));

        // A first record always starts at period 1; RenewAsync counts up from there.
        var record = new PatientMedicineRecord { PatientId = patientId, PeriodNo = 1 };
        Apply(record, input);
        await _db.PatientMedicineRecords.AddAsync(record, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(record.Id);
    }

    public async Task<Result> UpdateAsync(Guid recordId, MedicineRecordInput input, CancellationToken ct = default)
    {
        var v = await _validator.ValidateAsync(input, ct);
        if (!v.IsValid) return Result.Basarisiz(Error.Dogrulama(v.Errors[0].ErrorMessage));

        var record = await _db.PatientMedicineRecords.FirstOrDefaultAsync(m => m.Id == recordId, ct);
        if (record == null) return Result.Basarisiz(Error.Bulunamadi("İlaç kaydı bulunamadı."));

        Apply(record, input);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result<Guid>> RenewAsync(Guid recordId, DateOnly newGivenDate, DateOnly? newEndDate,
        int? newQuantity, CancellationToken ct = default)
    {
        // Renewal has no input validation; the new record is built from the old record's values.
        var old = await _db.PatientMedicineRecords.FirstOrDefaultAsync(m => m.Id == recordId, ct);
        if (old == null) return Result.Basarisiz<Guid>(Error.Bulunamadi("İlaç kaydı bulunamadı."));

        // The old record is only marked inactive here, and the new record is added before the
        // single SaveChangesAsync, so both changes are saved together.
        old.IsActive = false;
        // A null new quantity or end date keeps the old value. The argument passed as null is not
        // carried over to the new period.
        var input = new MedicineRecordInput(old.MedicineName, old.DosageText, newGivenDate, old.Barcode,
            old.UsageDescription, newQuantity ?? old.Quantity, old.MedicineGroup, old.Note,
            newEndDate ?? old.NormalEndDate, old.IsReported, old.ReportEndDate, old.EarlyDaysOverride,
            null, old.ReminderEnabled);

        // The period number goes up by one, so renewing a period-3 record gives period 4.
        var record = new PatientMedicineRecord { PatientId = old.PatientId, PeriodNo = old.PeriodNo + 1 };
        Apply(record, input);
        await _db.PatientMedicineRecords.AddAsync(record, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(record.Id);
    }

    public async Task<Result> UndoPrintedAsync(Guid recordId, CancellationToken ct = default)
    {
        var record = await _db.PatientMedicineRecords.FirstOrDefaultAsync(m => m.Id == recordId, ct);
        if (record == null) return Result.Basarisiz(Error.Bulunamadi("İlaç kaydı bulunamadı."));
        record.PrintedAt = null;
        record.Result = null;
        // After the printed state is cleared, a record that was already reminded goes back to
        // Hatirlatildi. Otherwise its status is derived again from its final due date and today.
        record.ReminderStatus = record.RemindedAt.HasValue
            ? ReminderStatus.Hatirlatildi
            : _calc.DeriveTimeStatus(record.FinalDueDate, _clock.Today, false);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid recordId, CancellationToken ct = default)
    {
        var record = await _db.PatientMedicineRecords.FirstOrDefaultAsync(m => m.Id == recordId, ct);
        if (record == null) return Result.Basarisiz(Error.Bulunamadi("İlaç kaydı bulunamadı."));
        // This is a soft delete: the row stays and is only flagged, with the time it was deleted.
        record.IsDeleted = true;
        record.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<IReadOnlyList<PatientMedicineRecord>> GetForPatientAsync(Guid patientId, bool includeHistory,
        CancellationToken ct = default)
    {
        // AsNoTracking returns detached entities, so edits to the returned list are never saved by
        // this context.
        var q = _db.PatientMedicineRecords.AsNoTracking().Where(m => m.PatientId == patientId);
        if (!includeHistory) q = q.Where(m => m.IsActive);
        // Active records come first, then newer given dates, then higher period numbers, so the
        // current period is listed before its history.
        return await q.OrderByDescending(m => m.IsActive).ThenByDescending(m => m.GivenDate).ThenByDescending(m => m.PeriodNo).ToListAsync(ct);
    }

    /// <summary>
    /// The record is tracked, unlike the records from GetForPatientAsync.
    /// </summary>
    public Task<PatientMedicineRecord?> GetAsync(Guid recordId, CancellationToken ct = default) =>
        _db.PatientMedicineRecords.FirstOrDefaultAsync(m => m.Id == recordId, ct);

    public ReminderPreview PreviewDates(bool isReported, DateOnly? normalEndDate, int? earlyDaysOverride,
        DateOnly? userDefinedDueDate)
    {
        // The steps run in order: early days come from the override or the default for the
        // reported state, the due date is the normal end date minus those days, a user-defined
        // date may replace it, and the final date is checked against today.
        var early = _calc.ResolveEarlyDays(isReported, earlyDaysOverride, _settings.ReportedDefaultDays,
            _settings.NonReportedDefaultDays);
        var due = _calc.CalculateDueDate(normalEndDate, early);
        var final = _calc.ResolveFinalDueDate(due, userDefinedDueDate);
        var canRemind = _calc.CanRemind(final, _clock.Today);
        return new ReminderPreview(early, due, final, canRemind);
    }
}
