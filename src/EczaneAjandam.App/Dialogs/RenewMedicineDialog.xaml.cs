/*
 * Single-record renewal. The constructor fills the medicine title, today's given date, a suggested
 * end and the current quantity. The caller reads NewGivenDate, NewEndDate and NewQuantity after
 * the dialog closes, and each one parses the box text at that moment.
 */
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Domain.Entities;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Dialogs;

/// <summary>Takipteki ilaç için yenileme: verilen tarih, alınan miktar ve bitiş tarihi.
/// <see cref="NewGivenDate"/> ve <see cref="NewEndDate"/> tarihleri metin olarak (<c>yyyy.MM.dd</c>) tutulur ve değer
/// okunduğunda son haline göre <see cref="DateOnly"/> döndürülür.</summary>
public sealed partial class RenewMedicineDialog : ContentDialog
{
    public RenewMedicineDialog(PatientMedicineRecord record)
    {
        InitializeComponent();
        MedText.Text = $"{record.MedicineName} — Doz: {record.DosageText}";
        GivenBox.Text = DateText.Today();

        // Bitiş: Normal Bitiş'ten, verilen dönem kadar sonra (Normal Bitiş − Verilen; dönem yoksa 30 gün)
        var today = DateOnly.FromDateTime(DateTime.Now);
        DateOnly? suggestedEnd = default;
        if (record.NormalEndDate is { } n)
        {
            // Subtracting the two midnight times gives the whole-day difference between the dates.
            var days = (n.ToDateTime(TimeOnly.MinValue) - record.GivenDate.ToDateTime(TimeOnly.MinValue)).Days;
            if (days <= 0) days = 30;
            suggestedEnd = n.AddDays(days);
        }
        else
        {
            suggestedEnd = today.AddDays(30);
        }

        EndBox.Text = DateText.Format(suggestedEnd);
        QtyBox.Text = record.Quantity.ToString();
    }

    /// <summary>
    /// Unparsable given-date text falls back to today.
    /// </summary>
    public DateOnly NewGivenDate => DateText.Parse(GivenBox.Text) ?? DateOnly.FromDateTime(DateTime.Now);
    /// <summary>
    /// Null when the end text cannot be parsed, so the caller must handle a missing end date.
    /// </summary>
    public DateOnly? NewEndDate => DateText.Parse(EndBox.Text);
    /// <summary>
    /// Input such as "0", "-2" or "abc" all gives 1.
    /// </summary>
    public int NewQuantity => int.TryParse(QtyBox.Text, out var mq) && mq > 0 ? mq : 1;
}
