/*
 * One medicine given to a patient on a date, carrying its refill reminder state. Several due-date
 * candidates are stored side by side, and FinalDueDate is the one the derived members read; this
 * class does not derive any of them. ReminderDaysDiff and ReminderRemainingText turn FinalDueDate
 * into a day count and Turkish text relative to today.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class PatientMedicineRecord : BaseEntity
{
    public Guid PatientId { get; set; }
    public Patient Patient { get; set; } = null!;

    public DateOnly GivenDate { get; set; }
    public string MedicineName { get; set; } = string.Empty;

    public string? Barcode { get; set; }
    public string DosageText { get; set; } = string.Empty;
    public int Quantity { get; set; } = 1;
    public string? UsageDescription { get; set; }
    public string? MedicineGroup { get; set; }
    public string? Note { get; set; }

    public DateOnly? NormalEndDate { get; set; }
    public bool IsReported { get; set; }
    public DateOnly? ReportEndDate { get; set; }
    public int? EarlyDaysOverride { get; set; }
    public DateOnly? CalculatedDueDate { get; set; }
    public DateOnly? UserDefinedDueDate { get; set; }
    public DateOnly? FinalDueDate { get; set; }

    /// <summary>
    /// New records start as waiting (Bekliyor).
    /// </summary>
    public ReminderStatus ReminderStatus { get; set; } = ReminderStatus.Bekliyor;
    public DateTime? RemindedAt { get; set; }
    public DateTime? PrintedAt { get; set; }
    public string? RemindedPersonName { get; set; }
    public string? UsedPhone { get; set; }
    public string? Result { get; set; }

    public bool ReminderEnabled { get; set; } = true;
    public int PeriodNo { get; set; } = 1;

    /// <summary>
    /// Days from today's local date to FinalDueDate, read from DateTime.Now, so the value changes
    /// from day to day. For example, a due date of the 20th seen on the 15th gives 5, and a due
    /// date of the 12th gives -3. Null when there is no final date.
    /// </summary>
    public int? ReminderDaysDiff => FinalDueDate.HasValue
        ? FinalDueDate.Value.DayNumber - DateOnly.FromDateTime(DateTime.Now).DayNumber
        : null;

    /// <summary>
    /// Turns the day count into Turkish text: 5 gives "5 gün kaldı", 0 gives "bugün", -3 gives "3
    /// gün geçti", and null gives an empty string.
    /// </summary>
    public string ReminderRemainingText => ReminderDaysDiff switch
    {
        null => string.Empty,
        > 0 => $"{ReminderDaysDiff} gün kaldı",
        0 => "bugün",
        _ => $"{-ReminderDaysDiff} gün geçti"
    };
}
