/*
 * Collects a wholesaler statement's header amounts, recomputes a display-only net figure whenever
 * one of the four amount fields changes, and holds invoice lines and return invoices in pending
 * lists that are not yet tied to any statement. Saving first creates the statement. It then
 * attaches every pending line to the new statement's id, collects per-line failures into one error
 * message, clears the form and reloads both lists through LoadAsync. Deleting a statement also
 * ends with LoadAsync, so Statements always mirrors the service after a change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public partial class WarehouseViewModel : ViewModelBase
{
    private readonly IWarehouseService _warehouses;
    private readonly IWarehouseStatementService _statements;
    private readonly IClock _clock;

    public ObservableCollection<Warehouse> Warehouses { get; } = new();
    public ObservableCollection<WarehouseStatement> Statements { get; } = new();
    public ObservableCollection<PendingItemVM> PendingItems { get; } = new();
    public ObservableCollection<PendingReturnVM> PendingReturns { get; } = new();
    /// <summary>
    /// Indexed by the zero-based MonthIndex, so entry 0 is month 1 when a statement is saved.
    /// </summary>
    public string[] Months { get; } = { "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };

    /// <summary>
    /// Minus one means nothing is selected; LoadAsync picks the first warehouse only while it is
    /// still minus one.
    /// </summary>
    [ObservableProperty] private int selectedWarehouseIndex = -1;
    [ObservableProperty] private string yearText = "";
    [ObservableProperty] private int monthIndex;
    [ObservableProperty] private string? statementDateText;
    [ObservableProperty] private string? totalText;
    [ObservableProperty] private string? returnText;
    [ObservableProperty] private string? discountText;
    [ObservableProperty] private string? offsetText;
    [ObservableProperty] private string? netPreview = "";    // kullanıcıya gösterilen, geçici — kaydedilmez
    [ObservableProperty] private string? errorMessage;
    [ObservableProperty] private bool hasPendingItems;
    [ObservableProperty] private string? pendingSummary = "";
    [ObservableProperty] private bool hasPendingReturns;
    [ObservableProperty] private string? pendingReturnSummary = "";

    public WarehouseViewModel(IWarehouseService warehouses, IWarehouseStatementService statements, IClock clock)
    {
        _warehouses = warehouses;
        _statements = statements;
        _clock = clock;
        // Defaults the period to the clock's current year and month; MonthIndex is zero-based, so
        // month 3 becomes index 2.
        YearText = _clock.Today.Year.ToString();
        MonthIndex = _clock.Today.Month - 1;
        // Fills both summary texts with their empty-state wording before any line is added.
        RefreshPendingSummary();
    }

    public async Task LoadAsync()
    {
        var warehouses = await _warehouses.ListAsync();
        Warehouses.Clear();
        foreach (var warehouse in warehouses) Warehouses.Add(warehouse);
        // Leaves an existing choice untouched on reload, so saving or deleting does not reset the
        // picked warehouse.
        if (SelectedWarehouseIndex < 0 && Warehouses.Count > 0) SelectedWarehouseIndex = 0;
        var statements = await _statements.ListStatementsAsync(null, null);
        Statements.Clear();
        foreach (var statement in statements) Statements.Add(statement);
    }

    [RelayCommand]
    public async Task AddStatementAsync()
    {
        ErrorMessage = null;
        // Guards the indexer below, which would throw for minus one or an index beyond the loaded
        // list.
        if (SelectedWarehouseIndex < 0 || SelectedWarehouseIndex >= Warehouses.Count)
        { ErrorMessage = "Depo seçiniz."; return; }
        if (!int.TryParse(YearText, out var year) || year < 1 || year > 9999) { ErrorMessage = "Geçerli bir yıl giriniz."; return; }
        var warehouse = Warehouses[SelectedWarehouseIndex];
        var month = MonthIndex + 1;
        // When the typed date yields null, the statement date falls back to the last day of the
        // chosen month, e.g. MonthIndex 1 in a leap year gives day 29.
        var date = DateText.Parse(StatementDateText) ?? new DateOnly(year, MonthIndex + 1, DateTime.DaysInMonth(year, MonthIndex + 1));
        var input = new WarehouseStatementInput(
            warehouse.Id, year, month, date,
            MoneyText.Parse(TotalText),
            MoneyText.Parse(ReturnText),
            MoneyText.Parse(DiscountText),
            MoneyText.Parse(OffsetText),
            null);
        // The statement is created first because every pending line needs its id, which is
        // result.Value.
        var result = await _statements.CreateStatementAsync(input);
        if (result.IsFailure) { ErrorMessage = result.Error.Message; return; }

        var failed = new System.Collections.Generic.List<string>();
        // Iterates over a snapshot and keeps going after a failure, so one rejected line does not
        // stop the others from being attached.
        foreach (var pending in PendingItems.ToList())
        {
            var itemResult = await _statements.AddItemAsync(result.Value, pending.Input);
            if (itemResult.IsFailure) failed.Add($"{pending.Title}: {itemResult.Error.Message}");
        }
        foreach (var pending in PendingReturns.ToList())
        {
            var retResult = await _statements.AddReturnAsync(result.Value, pending.Input);
            if (retResult.IsFailure) failed.Add($"{pending.Title}: {retResult.Error.Message}");
        }
        if (failed.Count > 0) ErrorMessage = "Ekstre kaydedildi ancak bazı satırlar eklenemedi:\n" + string.Join("\n", failed);

        // Runs whether or not some lines failed; failed lines then appear only in ErrorMessage.
        PendingItems.Clear();
        PendingReturns.Clear();
        RefreshPendingSummary();
        // Each assignment fires its change hook, so RecomputeNet runs four times while the fields
        // are cleared.
        TotalText = ReturnText = DiscountText = OffsetText = null;
        await LoadAsync();
    }

    /// <summary>Diyalogdan gelen fatura satırını (henüz kaydedilmiş ekstreye bağlı değil) listeye ekler.</summary>
    public void AddPendingItem(WarehouseItemInput input)
    {
        PendingItems.Add(new PendingItemVM(input));
        RefreshPendingSummary();
    }

    public void RemovePendingItem(PendingItemVM item)
    {
        PendingItems.Remove(item);
        RefreshPendingSummary();
    }

    /// <summary>Diyalogdan gelen iade faturasını (henüz kaydedilmiş ekstreye bağlı değil) listeye ekler.</summary>
    public void AddPendingReturn(WarehouseReturnInput input)
    {
        PendingReturns.Add(new PendingReturnVM(input));
        RefreshPendingSummary();
    }

    public void RemovePendingReturn(PendingReturnVM item)
    {
        PendingReturns.Remove(item);
        RefreshPendingSummary();
    }

    /// <summary>
    /// Sets the visibility flags and the count and total text for both pending lists, with totals
    /// formatted to two decimals in the current culture.
    /// </summary>
    private void RefreshPendingSummary()
    {
        HasPendingItems = PendingItems.Count > 0;
        var itemsTotal = PendingItems.Sum(p => p.Input.ItemAmount);
        PendingSummary = PendingItems.Count == 0
            ? "Henüz içerik eklenmedi."
            : $"{PendingItems.Count} fatura satırı   —   toplam {itemsTotal:N2} ₺";

        HasPendingReturns = PendingReturns.Count > 0;
        var returnsTotal = PendingReturns.Sum(p => p.Input.Amount);
        PendingReturnSummary = PendingReturns.Count == 0
            ? "İade yoksa boş bırakın."
            : $"{PendingReturns.Count} iade faturası   —   toplam {returnsTotal:N2} ₺";
    }

    /// <summary>Bir ekstreyi siler ve listeyi yeniler.</summary>
    public async Task DeleteStatementAsync(Guid id)
    {
        // The statement list is reloaded afterwards so the deleted entry disappears from
        // Statements.
        await _statements.DeleteStatementAsync(id);
        await LoadAsync();
    }

    private void RecomputeNet()
    {
        // Subtracts return, discount and offset from the gross total, e.g. 1000 − 150 − 50 − 100
        // gives "Net ödenecek: 700.00 ₺" in the current culture's number format; the result can go
        // negative.
        var net = MoneyText.Parse(TotalText) - MoneyText.Parse(ReturnText) - MoneyText.Parse(DiscountText) - MoneyText.Parse(OffsetText);
        NetPreview = $"Net ödenecek: {net:N2} ₺";
    }

    /// <summary>
    /// These generated hooks fire whenever the matching property value changes, which keeps the
    /// preview live as the user types.
    /// </summary>
    partial void OnTotalTextChanged(string? value) => RecomputeNet();
    partial void OnReturnTextChanged(string? value) => RecomputeNet();
    partial void OnDiscountTextChanged(string? value) => RecomputeNet();
    partial void OnOffsetTextChanged(string? value) => RecomputeNet();
}
