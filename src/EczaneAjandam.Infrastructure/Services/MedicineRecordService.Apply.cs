/*
 * Copies a medicine form onto a record and works out its dates and reminder status with the same
 * steps that PreviewDates shows the user.
 */
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Infrastructure.Services;

public sealed partial class MedicineRecordService
{
    /// <summary>
    /// Every field is overwritten from the input, so a null there clears the stored value. Only
    /// MedicineName and DosageText are trimmed, and a null DosageText becomes empty.
    /// </summary>
    private void Apply(PatientMedicineRecord record, MedicineRecordInput input)
    {
        record.MedicineName = input.MedicineName.Trim();
        record.DosageText = input.DosageText?.Trim() ?? string.Empty;
        record.GivenDate = input.GivenDate;
        record.Barcode = input.Barcode;
        record.UsageDescription = input.UsageDescription;
        record.Quantity = input.Quantity;
        record.MedicineGroup = input.MedicineGroup;
        record.Note = input.Note;
        record.NormalEndDate = input.NormalEndDate;
        record.IsReported = input.IsReported;
        record.ReportEndDate = input.ReportEndDate;
        record.EarlyDaysOverride = input.EarlyDaysOverride;
        record.UserDefinedDueDate = input.UserDefinedDueDate;
        record.ReminderEnabled = input.ReminderEnabled;

        // The due dates are always recomputed from the input, so they match what PreviewDates
        // showed for the same form.
        var preview = PreviewDates(input.IsReported, input.NormalEndDate, input.EarlyDaysOverride, input.UserDefinedDueDate);
        record.CalculatedDueDate = preview.CalculatedDueDate;
        record.FinalDueDate = preview.FinalDueDate;
        // This must follow the FinalDueDate assignment above. PrintedAt is not taken from the
        // input, so the record's existing printed state counts.
        record.ReminderStatus = _calc.DeriveTimeStatus(record.FinalDueDate, _clock.Today, record.PrintedAt.HasValue);
    }
}
