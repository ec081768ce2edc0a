/*
 * Reads the amount, date and note for an insurance payment, and falls back to defaults when the
 * input is blank or cannot be read.
 */
using EczaneAjandam.App.Helpers;
using Microsoft.UI.Xaml.Controls;
using System.Globalization;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class SgkPaymentDialog : ContentDialog
{
    public SgkPaymentDialog()
    {
        InitializeComponent();
        DateBox.Text = DateText.Today();
    }

    public decimal Amount
    {
        get
        {
            // Dots are dropped as thousands separators and the comma becomes the decimal point.
            // For example, "1.234,56" becomes "1234.56", which is 1234.56. Blank or unparsable
            // text gives 0.
            var raw = AmountBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(raw))
                return 0m;
            return decimal.TryParse(raw.Replace(".", "").Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var value)
                ? value
                : 0m;
        }
    }

    /// <summary>
    /// Text that does not parse falls back to the current date.
    /// </summary>
    public DateOnly PaymentDate => DateText.Parse(DateBox.Text) ?? DateOnly.FromDateTime(DateTime.Now);
    public string? Note => string.IsNullOrWhiteSpace(NoteBox.Text) ? null : NoteBox.Text.Trim();
}
