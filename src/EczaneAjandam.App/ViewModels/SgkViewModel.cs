/*
 * Backs the invoice screen. LoadAsync fills the group and invoice collections from the services
 * and recomputes the three running totals. Every change (new invoice, payment, co-payment toggle,
 * delete) calls LoadAsync again afterwards, so the lists and totals always reflect the service.
 * Form fields stay as raw text and are parsed only when AddInvoiceAsync builds the input. Changing
 * the year or month refreshes the due-date preview through the invoice service.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.App.ViewModels;

public partial class SgkViewModel : ViewModelBase
{
    private readonly ISgkInvoiceService _invoices;
    private readonly ISgkInvoiceGroupService _groupService;
    private readonly IClock _clock;

    /// <summary>
    /// SelectedGroupIndex points into this list, which is rebuilt on every load.
    /// </summary>
    public ObservableCollection<SgkInvoiceGroup> Groups { get; } = [];
    public ObservableCollection<SgkInvoice> Invoices { get; } = [];

    public string[] Months { get; } =
    [
        "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran",
        "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık",
    ];

    /// <summary>
    /// -1 means nothing is selected. LoadAsync picks the first group only while the value is still
    /// -1, so a user's choice survives reloads.
    /// </summary>
    [ObservableProperty]
    public partial int SelectedGroupIndex { get; set; } = -1;

    [ObservableProperty]
    public partial string YearText { get; set; } = "";

    /// <summary>
    /// Zero-based to match Months. The service receives it plus one, so index 0 ("Ocak") becomes
    /// month 1.
    /// </summary>
    [ObservableProperty]
    public partial int MonthIndex { get; set; }

    [ObservableProperty]
    public partial string? AmountText { get; set; }

    [ObservableProperty]
    public partial string? DeductionText { get; set; }

    [ObservableProperty]
    public partial string? InvoiceNo { get; set; }

    [ObservableProperty]
    public partial string? PaymentDateText { get; set; }

    [ObservableProperty]
    public partial string? PaymentDateEndText { get; set; }

    [ObservableProperty]
    public partial string? KatilimText { get; set; }

    [ObservableProperty]
    public partial string? KatilimDateText { get; set; }

    [ObservableProperty]
    public partial string DueDatePreview { get; set; } = "";

    [ObservableProperty]
    public partial string? ErrorMessage { get; set; }

    [ObservableProperty]
    public partial decimal TotalExpected { get; set; }

    [ObservableProperty]
    public partial decimal TotalRemaining { get; set; }

    [ObservableProperty]
    public partial decimal TotalKatilim { get; set; }

    public SgkViewModel(ISgkInvoiceService invoices, ISgkInvoiceGroupService groupService, IClock clock)
    {
        _invoices = invoices;
        _groupService = groupService;
        _clock = clock;
        // The services must be stored before these assignments, because each change hook calls
        // RecomputePreview, which uses _invoices.
        YearText = _clock.Today.Year.ToString();
        MonthIndex = _clock.Today.Month - 1;
    }

    public async Task LoadAsync()
    {
        var groups = await _groupService.ListAsync();
        Groups.Clear();
        foreach (var g in groups)
            Groups.Add(g);
        if (SelectedGroupIndex < 0 && Groups.Count > 0)
            SelectedGroupIndex = 0;

        // The filter is empty, so the totals below cover every invoice the service returns.
        var list = await _invoices.ListAsync(new SgkInvoiceFilter(null, null, null, null));
        Invoices.Clear();
        foreach (var i in list)
            Invoices.Add(i);
        // For example, invoices with ExpectedNet 1000 and 500 give 1500. An empty list gives 0 for
        // all three totals.
        TotalExpected = list.Sum(i => i.ExpectedNet);
        TotalRemaining = list.Sum(i => i.RemainingAmount);
        TotalKatilim = list.Sum(i => i.KatilimPayiAmount);
        RecomputePreview();
    }

    [RelayCommand]
    public async Task AddInvoiceAsync()
    {
        ErrorMessage = null;
        // This guard protects the Groups indexer below from a missing or stale selection.
        if (SelectedGroupIndex < 0 || SelectedGroupIndex >= Groups.Count)
        {
            ErrorMessage = "Fatura grubu seçiniz.";
            return;
        }
        // Any integer is accepted here. Range checks, if any, are left to the service.
        if (!int.TryParse(YearText, out var year))
        {
            ErrorMessage = "Geçerli bir yıl giriniz.";
            return;
        }

        // IssueDate, TermMonthsOverride and Note are always null from this form.
        var input = new SgkInvoiceInput(
            GroupId: Groups[SelectedGroupIndex].Id,
            Year: year,
            Month: MonthIndex + 1,
            IssueDate: null,
            InvoiceNo: string.IsNullOrWhiteSpace(InvoiceNo) ? null : InvoiceNo.Trim(),
            Amount: MoneyText.Parse(AmountText),
            DeductionAmount: MoneyText.Parse(DeductionText),
            TermMonthsOverride: null,
            UserDefinedDueDate: DateText.Parse(PaymentDateText),
            UserDefinedDueDateEnd: DateText.Parse(PaymentDateEndText),
            KatilimPayiAmount: MoneyText.Parse(KatilimText),
            KatilimPayiPaymentDate: DateText.Parse(KatilimDateText),
            Note: null);

        var result = await _invoices.CreateAsync(input);
        // On failure the typed values are left in place so the user can correct them.
        if (result.IsFailure)
        {
            ErrorMessage = result.Error.Message;
            return;
        }
        // The fields are cleared only after a successful create. Year, month and group stay for
        // the next entry.
        InvoiceNo = AmountText = DeductionText = PaymentDateText = PaymentDateEndText = KatilimText = KatilimDateText = null;
        await LoadAsync();
    }

    /// <summary>
    /// The list is reloaded only when the service accepts the payment. The flag tells the caller
    /// whether it did.
    /// </summary>
    public async Task<bool> AddPaymentAsync(Guid invoiceId, decimal amount, DateOnly date, string? note)
    {
        var result = await _invoices.AddPaymentAsync(invoiceId, new SgkPaymentInput(amount, date, note));
        if (result.IsSuccess)
            await LoadAsync();
        return result.IsSuccess;
    }

    public async Task ToggleKatilimAsync(Guid invoiceId, bool paid)
    {
        // The result is not checked, and the list is reloaded either way.
        await _invoices.SetKatilimPaidAsync(invoiceId, paid);
        await LoadAsync();
    }

    public async Task DeleteInvoiceAsync(Guid invoiceId)
    {
        await _invoices.DeleteAsync(invoiceId);
        await LoadAsync();
    }

    private void RecomputePreview()
    {
        // An unparsable year blanks the preview instead of showing a stale date.
        if (!int.TryParse(YearText, out var year))
        {
            DueDatePreview = "";
            return;
        }
        var due = _invoices.PreviewDueDate(year, MonthIndex + 1, null);
        // Formatted with the Turkish culture, so the month name matches the Months list.
        DueDatePreview = $"SGK'nın ödeyeceği tahmini tarih: {due.ToString("dd MMMM yyyy", Tr)} (varsayılan 3 ay). İsterseniz aşağıya tek gün veya aralık yazın.";
    }

    /// <summary>
    /// Fires on every edit of the year text, so the preview follows typing.
    /// </summary>
    partial void OnYearTextChanged(string value) => RecomputePreview();

    partial void OnMonthIndexChanged(int value) => RecomputePreview();

    private static readonly CultureInfo Tr = new("tr-TR");
}
