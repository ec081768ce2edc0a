/*
 * Records for one patient's medicine list report: each row turns its signed day difference into
 * status text, and the report keeps finished and ongoing rows in separate lists.
 */
namespace EczaneAjandam.Application.Reports;

/// <summary>
/// Tek bir hastaya ait ilaç listesi satırı: ilaç adı, dozaj, miktar, bitiş tarihi ve
/// bitiş tarihine göre kalan/geçen gün sayısı.
/// </summary>
public sealed record PatientMedicineListRow(string MedicineName, string DosageText, int Quantity,
    DateOnly? EndDate, int DaysDiff)
{
    /// <summary>Bitiş tarihine göre durum metni.</summary>
    public string DurumMetni => DaysDiff switch
    {
        > 0 => $"{DaysDiff} gün kaldı",
        0 => "bugün bitiyor",
        _ => $"{-DaysDiff} gün önce bitti",
    };
}

public sealed record PatientMedicineListReport(
    string PharmacyName,
    string PatientFullName,
    DateOnly Date,
    bool IncludeOngoing,
    IReadOnlyList<PatientMedicineListRow> Finished,
    IReadOnlyList<PatientMedicineListRow> Ongoing)
{
    /// <summary>
    /// True only when both lists are empty; IncludeOngoing is not consulted here.
    /// </summary>
    public bool IsEmpty => Finished.Count == 0 && Ongoing.Count == 0;
}
