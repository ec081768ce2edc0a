/*
 * Display wrappers for item and return inputs that are not saved yet. Each one pairs its input
 * with a title line and a detail line, both built once in the constructor and never recomputed.
 */
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.App.ViewModels;

public sealed class PendingItemVM
{
    public PendingItemVM(WarehouseItemInput input)
    {
        Input = input;

        var titleParts = new List<string>();
        if (!string.IsNullOrWhiteSpace(input.InvoiceNo)) titleParts.Add($"Fatura {input.InvoiceNo}");
        titleParts.Add($"{input.ItemAmount:N2} ₺");
        if (!string.IsNullOrWhiteSpace(input.Description))
            titleParts.Add($"{input.Description} x{input.Quantity}");
        // Missing invoice or description parts are left out, so no empty separators appear. With
        // no description, an item shows as "Fatura 42   —   " followed by its amount.
        Title = string.Join("   —   ", titleParts);

        // There are three cases. With no user date, the date comes from the due term. With a start
        // date only, one date is shown. With both dates, a range is shown.
        Detail = input.UserDefinedDueDate is null
            ? "Ödeme tarihi vadeden hesaplanacak"
            : input.UserDefinedDueDateEnd is null
                ? $"Ödeme tarihi: {DateText.Format(input.UserDefinedDueDate)}"
                : $"Ödeme tarihi: {DateText.Format(input.UserDefinedDueDate)} – {DateText.Format(input.UserDefinedDueDateEnd)}";
    }

    public WarehouseItemInput Input { get; }

    public string Title { get; }

    public string Detail { get; }
}

public sealed class PendingReturnVM
{
    public PendingReturnVM(WarehouseReturnInput input)
    {
        Input = input;

        var titleParts = new List<string>();
        if (!string.IsNullOrWhiteSpace(input.InvoiceNo)) titleParts.Add($"İade faturası {input.InvoiceNo}");
        titleParts.Add($"{input.Amount:N2} ₺");
        // The description is shown as is, without the quantity suffix that item titles get.
        if (!string.IsNullOrWhiteSpace(input.Description)) titleParts.Add(input.Description!);
        Title = string.Join("   —   ", titleParts);

        // Any handling other than EkstredenDusecek falls to the "Diğer" label, so new enum
        // values would display that way.
        Detail = input.Handling == ReturnHandling.EkstredenDusecek
            ? $"{DateText.Format(input.ReturnDate)}   ·   Ekstreden düşecek"
            : $"{DateText.Format(input.ReturnDate)}   ·   Diğer (ayrıca tahsil edilecek)";
    }

    public WarehouseReturnInput Input { get; }

    public string Title { get; }

    public string Detail { get; }
}
