/*
 * Declares report building in two steps: a Get call assembles the data object, then the matching
 * GeneratePdfAsync overload turns it into a PDF and returns a string. The monthly report is chosen
 * by year and month numbers. The patient report is chosen by patient id, and the includeOngoing
 * flag decides whether ongoing items are included.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Reports;

public interface IReportService
{
    /// <summary>Belirtilen ay için SGK + Depo finansal dökümü.</summary>
    Task<MonthlyFinanceReport> GetMonthlyAsync(int year, int month, CancellationToken ct = default);

    /// <summary>MonthlyFinanceReport'u PDF'e dönüştürür, dosya yolunu döndürür.</summary>
    Task<string> GeneratePdfAsync(MonthlyFinanceReport report, CancellationToken ct = default);

    /// <summary>Hastanın ilaç listesi raporu verisi + PDF.</summary>
    Task<PatientMedicineListReport> GetPatientMedicineListAsync(Guid patientId, bool includeOngoing, CancellationToken ct = default);
    /// <summary>
    /// Overload resolution picks this one by the report's type, so both PDF calls share one name.
    /// </summary>
    Task<string> GeneratePdfAsync(PatientMedicineListReport report, CancellationToken ct = default);
}
