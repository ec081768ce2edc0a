/*
 * Builds the home screen from three parts: the dashboard summary, one row per patient with
 * medicines due, and supplier payments due within seven days. LoadAsync fetches these in that
 * order. It refills the bound collections in place, so the view keeps its bindings. The Show flags
 * use the current user's rights to decide which sections appear, and when no user is set, every
 * section is shown. HomeReminderVM reduces one patient's due items to a name, a medicine summary
 * and a date summary.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Dashboard;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Warehouses;

namespace EczaneAjandam.App.ViewModels;

/// <summary>Bugün takvim listesinde tek satır (hasta başına özet).</summary>
public sealed class HomeReminderVM
{
    public HomeReminderVM(PatientReminderGroup group)
    {
        PatientFullName = group.PatientFullName;

        var names = group.Due.Select(i => i.MedicineName).ToList();
        // A single medicine shows its bare name, while two names A and B give "2 ilaç: A, B".
        MedicineSummary = names.Count == 1
            ? names[0]
            : $"{names.Count} ilaç: {string.Join(", ", names)}";

        // Tarih özeti grubun ilk öğesinden alınır.
        var first = group.Due.Count > 0 ? group.Due[0] : null;
        // A group with no due items gets an empty date summary instead of failing on the index.
        DateSummary = first is not null ? $"{first.FinalDueDate:dd.MM.yyyy} · {DateText.RemainingText(first.DaysDiff)}"
                                         : string.Empty;
    }

    public string PatientFullName { get; }
    public string MedicineSummary { get; }
    public string DateSummary { get; }
}

public partial class HomeViewModel : ViewModelBase
{
    private readonly IDashboardService _dashboard;
    private readonly IReminderService _reminders;
    private readonly IWarehouseStatementService _warehouse;

    [ObservableProperty] private string title = "Eczane Ajandam";
    [ObservableProperty] private DashboardSummary summary = new(0, 0, 0, 0, 0, 0, 0);

    public ObservableCollection<HomeReminderVM> TodayReminders { get; } = [];

    // Finans özeti yalnız yönetici, SGK, depo ve rapor yetkisi olanlara gösterilir.
    public bool ShowFinance => App.CurrentUser is null || App.CurrentUser.IsAdmin
                               || App.CurrentUser.CanSgk || App.CurrentUser.CanWarehouse
                               || App.CurrentUser.CanReports;

    public ObservableCollection<DuePayment> UpcomingPayments { get; } = [];

    // Yaklaşan depo ödemeleri yalnız yönetici ve depo yetkisi olanlara gösterilir.
    public bool ShowUpcomingPayments => App.CurrentUser is null || App.CurrentUser.IsAdmin
                                        || App.CurrentUser.CanWarehouse;
    [ObservableProperty] private bool hasUpcomingPayments;

    public HomeViewModel(IDashboardService dashboard, IReminderService reminders, IWarehouseStatementService warehouse)
    {
        _dashboard = dashboard;
        _reminders = reminders;
        _warehouse = warehouse;
    }

    public async Task LoadAsync()
    {
        Summary = await _dashboard.GetAsync();

        // Bugünün hatırlatmaları: hasta başına gruplu, en fazla 25 satır.
        var groups = await _reminders.GetPatientGroupsAsync(0);
        TodayReminders.Clear();
        // Groups with nothing due are dropped before the cap of 25, so they never take up a row.
        foreach (var g in groups.Where(g => g.Due.Count > 0).Take(25))
            TodayReminders.Add(new HomeReminderVM(g));

        UpcomingPayments.Clear();
        // For users without the right, the list stays empty and the warehouse service is never
        // called.
        if (ShowUpcomingPayments)
        {
            foreach (var p in await _warehouse.GetDuePaymentsAsync(7))
                UpcomingPayments.Add(p);
        }
        // This is set after the list is refilled, so it also becomes false when the section is
        // hidden or nothing is due.
        HasUpcomingPayments = UpcomingPayments.Count > 0;
    }
}
