/*
 * Declares the lifecycle of a patient's medicine records: adding under a patient, editing,
 * renewing, deleting, undoing a printed mark, reading one record or a patient's list, and
 * previewing reminder dates. PreviewDates is synchronous and returns a ReminderPreview.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Medicines;

public interface IMedicineRecordService
{
    /// <summary>
    /// The owning patient is passed apart from the input, and the new record's Guid comes back
    /// inside the Result.
    /// </summary>
    Task<Result<Guid>> AddAsync(Guid patientId, MedicineRecordInput input, CancellationToken ct = default);
    Task<Result> UpdateAsync(Guid recordId, MedicineRecordInput input, CancellationToken ct = default);

    /// <summary>"Yazdırılma Zamanı": mevcut kaydı pasifleştirip yeni zaman takibi aktif kayıt açar.</summary>
    Task<Result<Guid>> RenewAsync(Guid recordId, DateOnly newGivenDate, DateOnly? newEndDate, int? newQuantity, CancellationToken ct = default);

    Task<Result> DeleteAsync(Guid recordId, CancellationToken ct = default);

    /// <summary>"Yazdırıldı İşlemini Geri Al" — kaydı listeye geri getirir.</summary>
    Task<Result> UndoPrintedAsync(Guid recordId, CancellationToken ct = default);

    /// <summary>
    /// The includeHistory flag decides whether past records are listed alongside current ones.
    /// </summary>
    Task<IReadOnlyList<PatientMedicineRecord>> GetForPatientAsync(Guid patientId, bool includeHistory, CancellationToken ct = default);
    /// <summary>
    /// May return null, so callers must handle an unknown id.
    /// </summary>
    Task<PatientMedicineRecord?> GetAsync(Guid recordId, CancellationToken ct = default);

    /// <summary>Tarih önizleme hesabı (DB'ye yazmaz) — UI canlı hesaplama için.</summary>
    ReminderPreview PreviewDates(bool isReported, DateOnly? normalEndDate, int? earlyDaysOverride, DateOnly? userDefinedDueDate);
}
