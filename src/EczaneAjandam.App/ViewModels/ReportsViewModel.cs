/*
 * Lets the user pick a year and month, loads that month's profit report through the report
 * service, and exports it as a PDF. The selection starts at the clock's current month, and
 * CreatePdfAsync reuses the loaded report or loads one first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Reports;

namespace EczaneAjandam.App.ViewModels;

/// <summary>Aylık kâr ve PDF raporu ekranı.</summary>
public partial class ReportsViewModel : ViewModelBase
{
    private readonly IReportService _reports;
    private readonly IClock _clock;

    public ReportsViewModel(IReportService reports, IClock clock)
    {
        _reports = reports;
        _clock = clock;
        YearText = _clock.Today.Year.ToString();
        // MonthIndex is zero-based to match the Months array. For example, March gives 2.
        MonthIndex = _clock.Today.Month - 1;
    }

    public string[] Months { get; } =
        ["Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran",
         "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık"];

    [ObservableProperty] private string yearText = "";
    [ObservableProperty] private int monthIndex;
    [ObservableProperty] private MonthlyFinanceReport? report;
    [ObservableProperty] private string? statusMessage;

    public async Task LoadAsync()
    {
        StatusMessage = null;
        // On a year that is not a whole number, only the message is set, and any previously loaded
        // Report is kept.
        if (!int.TryParse(YearText, out var year))
        {
            StatusMessage = "Geçerli bir yıl giriniz.";
            return;
        }
        // The index is converted back to a 1-based month. For example, index 2 is requested as
        // month 3.
        Report = await _reports.GetMonthlyAsync(year, MonthIndex + 1);
    }

    public async Task<string?> CreatePdfAsync()
    {
        // A report is loaded only when none exists yet. If the year is invalid, Report stays null
        // and null is returned instead of a PDF result.
        if (Report is null) await LoadAsync();
        return Report is null ? null : await _reports.GeneratePdfAsync(Report);
    }
}
