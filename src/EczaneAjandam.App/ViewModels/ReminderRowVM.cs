/*
 * Turns one reminder list item into display-ready strings, a lock flag and a status brush. All of
 * them are computed once in the constructor and never change afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Reminders;
using Microsoft.UI.Xaml.Media;

namespace EczaneAjandam.App.ViewModels;

// Sekmeli hatırlatma listesinin görünüm satırı.
public sealed class ReminderRowVM
{
    public ReminderRowVM(ReminderListItem item)
    {
        RecordId = item.RecordId;

        // With no dosage text the middle segment is dropped, leaving only the medicine name and
        // box count.
        MedicineLine = string.IsNullOrWhiteSpace(item.DosageText)
            ? $"{item.MedicineName} — {item.Quantity} kutu"
            : $"{item.MedicineName} — {item.DosageText} — {item.Quantity} kutu";

        DateTextValue = DateText.Format(item.FinalDueDate);
        DaysText = DateText.RemainingText(item.DaysDiff);
        // Rows whose due date still lies ahead, meaning DaysDiff is above zero, are locked.
        IsLocked = item.DaysDiff > 0;

        // Negative days pick the overdue brush, zero picks the today brush, and anything positive
        // picks the upcoming brush.
        DaysBrush = item.DaysDiff switch
        {
            < 0 => Theme.Brush("StatusOverdueBrush"),
            0 => Theme.Brush("StatusTodayBrush"),
            _ => Theme.Brush("StatusUpcomingBrush")
        };

        RemindedText = item.RemindedAt is { } at
            ? $"Hatırlatıldı: {at:dd.MM.yyyy HH:mm}"
            : string.Empty;
    }

    public Guid RecordId { get; }
    public string MedicineLine { get; }
    public string DateTextValue { get; }
    public string DaysText { get; }
    public bool IsLocked { get; }
    public Brush DaysBrush { get; }
    public string RemindedText { get; }
    public bool HasReminded => RemindedText.Length > 0;
}
