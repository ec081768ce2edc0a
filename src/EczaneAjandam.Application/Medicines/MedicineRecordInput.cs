/*
 * Immutable record holding one dispensed medicine entry as entered, with DateOnly dates, optional
 * report end date, early-days override and reminder settings.
 */
namespace EczaneAjandam.Application.Medicines;

public sealed record MedicineRecordInput(
    string MedicineName,
    string? DosageText,
    DateOnly GivenDate,
    string? Barcode,
    string? UsageDescription,
    int Quantity,
    string? MedicineGroup,
    string? Note,
    DateOnly? NormalEndDate,
    bool IsReported,
    DateOnly? ReportEndDate,
    int? EarlyDaysOverride,
    DateOnly? UserDefinedDueDate,
    bool ReminderEnabled);
