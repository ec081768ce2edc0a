/*
 * Lists one editable row per record passed in, each prefilled with today's date, a suggested end
 * date and the current quantity. Removing a row takes it out of the observable collection, which
 * updates the list, and records its id. After the dialog closes, the caller reads RenewRows for
 * the remaining rows and RemovedRecordIds for the dropped ones. Row dates and quantities are
 * parsed from the text at the moment they are read.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Domain.Entities;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Dialogs;

/// <summary>Toplu yenileme: birden çok ilacı listeleyip her biri için bitiş tarihini gösterir, ayrı ayrı yenilenebilir:
/// gerekmeyen satır silinir, gereken satırın verileriyle güncellenir. Onaylanınca değiştirilen/silinen kayıtlar
/// toplu hazırlanır. <see cref="RenewRowVM.GivenDate"/> ve <see cref="RenewRowVM.EndDate"/> tarihleri metin olarak
/// (<c>yyyy.MM.dd</c>) tutulur ve değer okunduğunda son haline göre <see cref="DateOnly"/> döndürülür.</summary>
public sealed partial class RenewBatchDialog : ContentDialog
{
    /// <summary>
    /// An ObservableCollection is used so that Remove also removes the row from the ItemsControl.
    /// </summary>
    private readonly ObservableCollection<RenewRowVM> _rows = new();
    /// <summary>
    /// Holds the ids of removed rows in removal order. A row's Sil button disappears with the row,
    /// so each id is added once.
    /// </summary>
    private readonly List<Guid> _removed = new();

    public RenewBatchDialog(IEnumerable<PatientMedicineRecord> records)
    {
        InitializeComponent();
        foreach (var record in records)
        {
            _rows.Add(new RenewRowVM(record));
        }

        Rows.ItemsSource = _rows;
        // An empty record list shows EmptyText right away.
        UpdateEmptyState();
    }

    public IReadOnlyList<RenewRowVM> RenewRows => _rows;
    public IReadOnlyList<Guid> RemovedRecordIds => _removed;

    private void OnRemoveRow(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // Ignores clicks whose sender or DataContext is not a row.
        if (sender is not Microsoft.UI.Xaml.FrameworkElement fe || fe.DataContext is not RenewRowVM row)
        {
            return;
        }

        _rows.Remove(row);
        _removed.Add(row.RecordId);
        UpdateEmptyState();
    }

    private void UpdateEmptyState()
    {
        EmptyText.Visibility = _rows.Count == 0
            ? Microsoft.UI.Xaml.Visibility.Visible
            : Microsoft.UI.Xaml.Visibility.Collapsed;
    }
}

/// <summary>Yenileme ekranındaki tek ilaç satırı. Verilen ve Bitiş alanları, birden çok ilacı listeleyip
/// her biri için bitiş tarihini görebilmek ve gerekmeyen ilacın silinebilmesi için ayrı bir ViewModel'dir.
/// Değişikliğin hemen her satırı yansıtması için <see cref="System.ComponentModel.INotifyPropertyChanged"/>'i gerçekleştirir.</summary>
public partial class RenewRowVM : ObservableObject
{
    /// <summary>
    /// The generated GivenText, EndText and QuantityText raise PropertyChanged and are bound
    /// TwoWay, so edits flow back into the row.
    /// </summary>
    [ObservableProperty] private string? givenText;
    [ObservableProperty] private string? endText;
    [ObservableProperty] private string? quantityText;

    public RenewRowVM(PatientMedicineRecord record)
    {
        RecordId = record.Id;
        // A blank DosageText gives just the medicine name. Otherwise the title is "name — dosage".
        Title = string.IsNullOrWhiteSpace(record.DosageText) ? record.MedicineName : $"{record.MedicineName} — {record.DosageText}";
        GivenText = DateText.Today();
        EndText = DateText.Format(NextEndDate(record));
        QuantityText = record.Quantity.ToString();
    }

    public Guid RecordId { get; }
    public string Title { get; }

    /// <summary>Verilen tarih. Metin geçerli değilse bugün sayılır.</summary>
    public DateOnly GivenDate => DateText.Parse(GivenText) ?? DateOnly.FromDateTime(DateTime.Now);

    /// <summary>Bitiş tarihi; metin geçerli değilse null.</summary>
    public DateOnly? EndDate => DateText.Parse(EndText);

    /// <summary>Alınan miktar; metin geçerli değilse 1.</summary>
    public int Quantity => int.TryParse(QuantityText, out var q) && q > 0 ? q : 1;

    /// <summary>
    /// The new end is the old NormalEndDate moved forward by the old period. For example, given on
    /// day 100 with an end on day 128 is a 28-day period, so the new end is day 156. A non-positive
    /// period becomes 30 days.
    /// </summary>
    private static DateOnly NextEndDate(PatientMedicineRecord record)
    {
        if (record.NormalEndDate is { } end)
        {
            var days = end.DayNumber - record.GivenDate.DayNumber;
            if (days <= 0)
            {
                days = 30;
            }

            return end.AddDays(days);
        }

        // Without a NormalEndDate, the suggestion is 30 days from today.
        return DateOnly.FromDateTime(DateTime.Now).AddDays(30);
    }
}
