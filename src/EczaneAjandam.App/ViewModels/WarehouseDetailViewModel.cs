/*
 * Loads one wholesaler statement by id through IWarehouseStatementService and copies its items (by
 * final due date) and returns (by return date) into observable collections. It also builds two
 * warning texts from totals the service computes. Every edit method calls the service and then
 * RefreshAsync, so the collections and warnings always come from a fresh read. LoadAsync must run
 * first, because every call uses the stored StatementId.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public partial class WarehouseDetailViewModel : ViewModelBase
{
    private readonly IWarehouseStatementService _statements;

    public Guid StatementId { get; private set; }

    [ObservableProperty] private WarehouseStatement? statement;
    public ObservableCollection<WarehouseStatementItem> Items { get; } = new();
    public ObservableCollection<WarehouseReturn> Returns { get; } = new();

    [ObservableProperty] private string? differenceWarning = "";

    [ObservableProperty] private string? returnWarning = "";

    [ObservableProperty] private bool hasReturnWarning;

    [ObservableProperty] private bool hasReturns;


    /// <summary>
    /// Null when there is no pending return, so a binding can hide the text. Nothing generates a
    /// change notice for it, so RefreshAsync raises one by hand.
    /// </summary>
    public string? PaymentReturnWarning =>

        HasReturnWarning ? ReturnWarning : null;



    public WarehouseDetailViewModel(IWarehouseStatementService statements) => _statements = statements;



    public async Task LoadAsync(Guid statementId)

    {

        StatementId = statementId;

        await RefreshAsync();

    }



    private async Task RefreshAsync()

    {

        Statement = await _statements.GetStatementAsync(StatementId);



        Items.Clear();

        // If the service returns null, both collections stay empty and the month text falls back
        // to "Bu dönem".
        if (Statement is not null)

            foreach (var it in Statement.Items.OrderBy(i => i.FinalDueDate))

                Items.Add(it);



        Returns.Clear();

        if (Statement is not null)

            foreach (var r in Statement.Returns.OrderBy(r => r.ReturnDate))

                Returns.Add(r);



        HasReturns = Returns.Count > 0;



        var difference = await _statements.ItemsVsNetDifferenceAsync(StatementId);

        // Any nonzero difference, positive or negative, shows the warning with the amount
        // formatted as N2. Only an exact zero clears it.
        DifferenceWarning = difference == 0m
            ? ""
            : $"Uyarı: Kalem toplamı ile net ekstre tutarı arasında {difference:N2} ₺ fark var.";



        var pendingReturn = await _statements.PendingReturnAmountAsync(StatementId);

        // This is set before ReturnWarning because the text is chosen from this flag.
        HasReturnWarning = pendingReturn > 0m;

        ReturnWarning = HasReturnWarning
            ? $"Dikkat: {MonthName()} ekstresinde ekstreden düşmesi gereken {pendingReturn:N2} ₺ tutarında iadeniz var. " +
              $"Ekstredeki İade tutarı şu an {(Statement?.ReturnAmount ?? 0m):N2} ₺. " +
              "Ödeme yapmadan önce iade tutarınızın ekstreden düştüğünü kontrol edin."
            : "";

        // PaymentReturnWarning derives from HasReturnWarning and ReturnWarning, so it is notified
        // only after both hold their new values.
        OnPropertyChanged(nameof(PaymentReturnWarning));

    }



    private string MonthName()

    {

        if (Statement is null) return "Bu dönem";

        string[] months = ["Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran",

            "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık"];

        // The clamp keeps a month value outside 1 to 12 from throwing. For example, Month 0 gives
        // index 0 (Ocak) and Month 13 gives 11 (Aralık).
        var index  = Math.Clamp(Statement.Month - 1, 0, 11);

        return $"{months[index]} {Statement.Year}";

    }



    public async Task DeleteReturnAsync(Guid returnId)

    {

        await _statements.DeleteReturnAsync(returnId);

        await RefreshAsync();

    }



    public async Task AddReturnAsync(WarehouseReturnInput input)

    {

        await _statements.AddReturnAsync(StatementId, input);

        await RefreshAsync();

    }



    public async Task AddItemAsync(WarehouseItemInput input)

    {

        await _statements.AddItemAsync(StatementId, input);

        await RefreshAsync();

    }



    public async Task UpdateItemAsync(Guid itemId, WarehouseItemInput input)

    {

        await _statements.UpdateItemAsync(itemId, input);

        await RefreshAsync();

    }



    public async Task UpdateStatementAsync(WarehouseStatementInput input)

    {

        await _statements.UpdateStatementAsync(StatementId, input);

        await RefreshAsync();

    }



    public async Task DeleteItemAsync(Guid itemId)

    {

        await _statements.DeleteItemAsync(itemId);

        await RefreshAsync();

    }



    public async Task AddItemPaymentAsync(Guid itemId, decimal amount, DateOnly date, string? note)

    {

        await _statements.AddItemPaymentAsync(

            itemId, new WarehousePaymentInput(amount, date, note));

        await RefreshAsync();

    }

}
