/*
 * Edits a wholesaler statement's year, month, date and amounts. The form is filled from the
 * statement, and GetInput returns them with the statement's own warehouse and note. A year or date
 * that cannot be read keeps the statement's value, and blank or unreadable amounts are 0.
 */
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Domain.Entities;
using Microsoft.UI.Xaml.Controls;
using System.Globalization;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class WarehouseStatementEditDialog : ContentDialog
{
    private readonly WarehouseStatement _statement;

    public WarehouseStatementEditDialog(WarehouseStatement statement)
    {
        _statement = statement;
        InitializeComponent();
        YearBox.Text = statement.Year.ToString();
        MonthCombo.SelectedIndex = statement.Month - 1;
        DateBox.Text = DateText.Format(statement.StatementDate);
        TotalBox.Text = statement.TotalPurchase.ToString("0.##", Tr);
        ReturnBox.Text = statement.ReturnAmount.ToString("0.##", Tr);
        DiscountBox.Text = statement.Discount.ToString("0.##", Tr);
        OffsetBox.Text = statement.Offset.ToString("0.##", Tr);
    }

    public WarehouseStatementInput GetInput() => new(
        _statement.WarehouseId,
        int.TryParse(YearBox.Text, out var year) ? year : _statement.Year,
        MonthCombo.SelectedIndex >= 0 ? MonthCombo.SelectedIndex + 1 : _statement.Month,
        DateText.Parse(DateBox.Text) ?? _statement.StatementDate,
        MoneyText.Parse(TotalBox.Text),
        MoneyText.Parse(ReturnBox.Text),
        MoneyText.Parse(DiscountBox.Text),
        MoneyText.Parse(OffsetBox.Text),
        _statement.Note);

    private static readonly CultureInfo Tr = new("tr-TR");
}
