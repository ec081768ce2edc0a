/*
 * Turns each patient reminder group returned by the reminder service into a read-only card with
 * due and upcoming rows, summary text and a colored status badge, and lists those cards on the
 * upcoming screen. RemindersViewModel.LoadAsync asks the service for groups using a 7-day window,
 * rebuilds Groups from the result and then sets HasGroups. Every card value is computed once in
 * the constructor; only IsExpanded can change afterwards.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Domain.Enums;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace EczaneAjandam.App.ViewModels;

/// <summary>
/// İlaç hatırlatma grup kartı: hastanın vadesi gelmiş ve yaklaşan ilaçları.
/// </summary>
public partial class ReminderGroupVM : ObservableObject
{
    public ObservableCollection<ReminderRowVM> Due { get; } = new();
    public ObservableCollection<ReminderRowVM> Upcoming { get; } = new();

    public ReminderGroupVM(PatientReminderGroup group)
    {
        PatientId = group.PatientId;
        PatientFullName = group.PatientFullName;
        // A null, empty or whitespace-only phone is replaced by a fixed placeholder text, so
        // PrimaryPhone is never null.
        PrimaryPhone = string.IsNullOrWhiteSpace(group.PrimaryPhone) ? "Telefon yok" : group.PrimaryPhone;
        CanRemind = group.CanRemind;
        EarliestDueDate = group.EarliestDueDate;

        foreach (var i in group.Due) Due.Add(new ReminderRowVM(i));
        foreach (var i in group.Upcoming) Upcoming.Add(new ReminderRowVM(i));

        // The ids are copied from the source group into a separate list when the card is built, so
        // they do not follow any later change to the Due collection.
        DueRecordIds = group.Due.Select(i => i.RecordId).ToList();

        // When there is no last reminder the text stays empty, and HasLastReminded tests for
        // exactly that.
        LastRemindedText = group.LastRemindedAt is { } last
            ? $"Son hatırlatma: {last:dd.MM.yyyy HH:mm}"
            : string.Empty;

        // The worst status chooses both texts. Hatirlatildi gives a summary that counts only the due
        // items and uses the same brushes as Bugun. Any status other than Hatirlatildi, Gecikti or
        // Bugun gets the upcoming badge.
        SummaryText = group.WorstStatus == ReminderStatus.Hatirlatildi
            ? $"{group.Due.Count} ilaç için hatırlatma yapıldı"
            : BuildSummary(group.Due.Count, group.Upcoming.Count);

        (BadgeText, BadgeForeground, BadgeBackground) = group.WorstStatus switch
        {
            ReminderStatus.Hatirlatildi => ("HATIRLATILDI", Theme.Brush("StatusTodayBrush"), Theme.Brush("StatusTodayBgBrush")),
            ReminderStatus.Gecikti => ("GECİKMİŞ", Theme.Brush("StatusOverdueBrush"), Theme.Brush("StatusOverdueBgBrush")),
            ReminderStatus.Bugun => ("BUGÜN", Theme.Brush("StatusTodayBrush"), Theme.Brush("StatusTodayBgBrush")),
            _ => ("YAKLAŞIYOR", Theme.Brush("StatusUpcomingBrush"), Theme.Brush("StatusUpcomingBgBrush"))
        };
    }

    public Guid PatientId { get; }
    public string PatientFullName { get; }
    public string PrimaryPhone { get; }
    public bool CanRemind { get; }
    public DateOnly? EarliestDueDate { get; }
    public IReadOnlyList<Guid> DueRecordIds { get; }
    /// <summary>
    /// Both flags read the live counts, but no property-changed event is raised for them.
    /// </summary>
    public bool HasDue => Due.Count > 0;
    public bool HasUpcoming => Upcoming.Count > 0;
    public string SummaryText { get; }
    public string LastRemindedText { get; }
    public bool HasLastReminded => LastRemindedText.Length > 0;
    public string BadgeText { get; }
    public Brush BadgeForeground { get; }
    public Brush BadgeBackground { get; }

    /// <summary>
    /// The generated IsExpanded property raises change notification, so the view can toggle the
    /// card's details.
    /// </summary>
    [ObservableProperty] private bool isExpanded;

    /// <summary>
    /// CanRemind is fixed at construction, so this text does not change for an existing card.
    /// </summary>
    public string RemindButtonText => CanRemind
        ? "WhatsApp ile hatırlat"
        : "Hatırlatma için tarih gelmedi";

    /// <summary>
    /// For example, 2 due and 3 upcoming give both counts joined by a dot. 2 due and 0 upcoming
    /// give only the due part. 0 and 0 fall through to the upcoming text with a count of 0.
    /// </summary>
    private static string BuildSummary(int dueCount, int upcomingCount) =>
        dueCount > 0 && upcomingCount > 0
            ? $"{dueCount} ilacın tarihi geldi · {upcomingCount} ilaç yaklaşıyor"
            : dueCount > 0 ? $"{dueCount} ilacın tarihi geldi" : $"{upcomingCount} ilaç yaklaşıyor";
}

/// <summary>«Yaklaşan» kontrol ekranı — ilaçları hasta bazında gruplar.</summary>
public partial class RemindersViewModel : ViewModelBase
{
    /// <summary>
    /// The value is passed unchanged to GetPatientGroupsAsync as its day count.
    /// </summary>
    private const int UpcomingDays = 7;
    private readonly IReminderService _reminders;

    public RemindersViewModel(IReminderService reminders) => _reminders = reminders;

    public ObservableCollection<ReminderGroupVM> Groups { get; } = new();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool hasGroups;

    [RelayCommand]
    public async Task LoadAsync()
    {
        // The finally block resets IsBusy even when the service call throws.
        IsBusy = true;
        try
        {
            var groups = await _reminders.GetPatientGroupsAsync(UpcomingDays);
            // Clearing happens after the await, so old cards stay on screen while data loads. A
            // failed call leaves them in place.
            Groups.Clear();
            foreach (var g in groups) Groups.Add(new ReminderGroupVM(g));
            HasGroups = Groups.Count > 0;
        }
        finally
        {
            IsBusy = false;
        }
    }
}
