/*
 * Collects one wholesaler statement line: invoice number, medicines, amount, payment term and
 * due-date rules. The enum values are used as combo box indexes in both directions, so the order
 * of the combo items must match the order of the enum members.
 */
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using Microsoft.UI.Xaml.Controls;
using System.Globalization;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class WarehouseItemDialog : ContentDialog
{
    public WarehouseItemDialog()
    {
        InitializeComponent();
        // New lines default to the Gun60 term counted from FaturaTarihi.
        TermCombo.SelectedIndex = (int)TermType.Gun60;
        BasisCombo.SelectedIndex = (int)VadeStartBasis.FaturaTarihi;
    }

    /// <summary>
    /// Chains to the default constructor, so the defaults are set first and then overwritten by the
    /// stored values.
    /// </summary>
    public WarehouseItemDialog(WarehouseStatementItem item)
        : this()
    {
        Title = "Fatura İçeriğini Düzenle";
        InvoiceNoBox.Text = item.InvoiceNo ?? string.Empty;
        Medicines.Load(item.Description, item.Quantity);
        // "0.##" with tr-TR writes at most two decimals with a comma and no grouping. For example,
        // 1234.5 becomes "1234,5".
        AmountBox.Text = item.ItemAmount.ToString("0.##", Tr);
        TermCombo.SelectedIndex = (int)item.TermType;
        CustomDaysBox.Text = item.CustomTermDays?.ToString() ?? string.Empty;
        BasisCombo.SelectedIndex = (int)item.VadeStartBasis;
        ManualDate.Text = DateText.Format(item.ManualBaseDate);
        UserDueDate.Text = DateText.Format(item.UserDefinedDueDate);
        UserDueDateEnd.Text = DateText.Format(item.FinalDueDateEnd);
    }

    public WarehouseItemInput GetInput()
    {
        // With no selection the index is -1. This clamps it to 0, the first enum member.
        var term = (TermType)Math.Max(0, TermCombo.SelectedIndex);
        var basis = (VadeStartBasis)Math.Max(0, BasisCombo.SelectedIndex);
        // Empty or non-numeric text gives null rather than 0.
        int? customDays = int.TryParse(CustomDaysBox.Text, out var d) ? d : null;

        return new WarehouseItemInput(
            string.IsNullOrWhiteSpace(InvoiceNoBox.Text) ? null : InvoiceNoBox.Text.Trim(),
            Medicines.Summary,
            Medicines.TotalQuantity,
            MoneyText.Parse(AmountBox.Text),
            term,
            customDays,
            basis,
            DateText.Parse(ManualDate.Text),
            DateText.Parse(UserDueDate.Text),
            DateText.Parse(UserDueDateEnd.Text));
    }

    /// <summary>
    /// Used only for formatting stored amounts back into the text box.
    /// </summary>
    private static readonly CultureInfo Tr = new("tr-TR");
}
