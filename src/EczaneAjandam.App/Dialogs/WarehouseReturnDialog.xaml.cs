/*
 * Records a return of medicines to the wholesaler. A new return defaults to today and
 * EkstredenDusecek. Editing chains to that constructor and then loads the stored values. GetInput
 * turns the form back into a WarehouseReturnInput, using the same index-to-enum mapping for the
 * handling choice.
 */
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using Microsoft.UI.Xaml.Controls;
using System.Globalization;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class WarehouseReturnDialog : ContentDialog
{
    public WarehouseReturnDialog()
    {
        InitializeComponent();
        HandlingCombo.SelectedIndex = (int)ReturnHandling.EkstredenDusecek;
        ReturnDateBox.Text = DateText.Today();
    }

    public WarehouseReturnDialog(WarehouseReturn existing)
        : this()
    {
        Title = "Depo İadesini Düzenle";
        InvoiceNoBox.Text = existing.InvoiceNo ?? string.Empty;
        ReturnDateBox.Text = DateText.Format(existing.ReturnDate);
        AmountBox.Text = existing.Amount.ToString("0.##", Tr);
        HandlingCombo.SelectedIndex = (int)existing.Handling;
        // Lets the medicines control rebuild its list from the stored description and quantity.
        // GetInput later reads back its Summary and TotalQuantity.
        Medicines.Load(existing.Description, existing.Quantity);
        NoteBox.Text = existing.Note ?? string.Empty;
    }

    public WarehouseReturnInput GetInput()
    {
        // Blank text becomes null. Any other text is trimmed.
        var invoiceNo = string.IsNullOrWhiteSpace(InvoiceNoBox.Text) ? null : InvoiceNoBox.Text.Trim();
        var description = Medicines.Summary;
        var quantity = Medicines.TotalQuantity;
        var amount = MoneyText.Parse(AmountBox.Text);
        // A blank or unreadable return date falls back to the current date, so a valid date is
        // always produced.
        var returnDate = DateText.Parse(ReturnDateBox.Text) ?? DateOnly.FromDateTime(DateTime.Now);
        // Clamps a missing selection (-1) to the first ReturnHandling member.
        var handling = (ReturnHandling)Math.Max(0, HandlingCombo.SelectedIndex);
        // A blank note is stored as null, not as whitespace.
        var note = string.IsNullOrWhiteSpace(NoteBox.Text) ? null : NoteBox.Text.Trim();

        return new WarehouseReturnInput(
            invoiceNo,
            description,
            quantity,
            amount,
            returnDate,
            handling,
            note);
    }

    private static readonly CultureInfo Tr = new("tr-TR");
}
