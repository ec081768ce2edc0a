/*
 * Loads the groups that have already been reminded over a 60-day window into the same
 * ReminderGroupVM cards, opened by default. Theme resolves the badge brushes that those cards use.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Reminders;

namespace EczaneAjandam.App.ViewModels;

/// <summary>«Hatırlatılanlar» kontrol ekranı — hatırlatması yapılmış takipler.</summary>
public partial class RemindedViewModel : ViewModelBase
{
    /// <summary>
    /// Passed unchanged to GetRemindedGroupsAsync as its day count.
    /// </summary>
    private const int HistoryDays = 60;
    private readonly IReminderService _reminders;

    public RemindedViewModel(IReminderService reminders) => _reminders = reminders;

    public ObservableCollection<ReminderGroupVM> Groups { get; } = new();

    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool hasGroups;

    [RelayCommand]
    public async Task LoadAsync()
    {
        IsBusy = true;
        try
        {
            var groups = await _reminders.GetRemindedGroupsAsync(HistoryDays);
            Groups.Clear();
            // History cards start expanded, so their rows show without a click.
            foreach (var g in groups) Groups.Add(new ReminderGroupVM(g) { IsExpanded = true });
            HasGroups = Groups.Count > 0;
        }
        finally
        {
            IsBusy = false;
        }
    }
}

internal static class Theme
{
    /// <summary>
    /// The key is looked up in the current application's resources. A missing key or a non-brush
    /// value gives a gray SolidColorBrush, so badge brushes are never null.
    /// </summary>
    public static Microsoft.UI.Xaml.Media.Brush Brush(string key) =>
        Microsoft.UI.Xaml.Application.Current.Resources[key] as Microsoft.UI.Xaml.Media.Brush
        ?? new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Gray);
}
