/*
 * Code-behind for the month calendar: it takes CalendarViewModel from the service container and
 * loads the events on every navigation, showing the calendar only afterwards so that each day cell
 * is drawn with the events already indexed. A day with events gets one density bar per event, and
 * choosing a day lists that day's events.
 */
using EczaneAjandam.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class CalendarPage : Page
{
    public CalendarViewModel ViewModel { get; }

    public CalendarPage()
    {
        ViewModel = App.Services.GetRequiredService<CalendarViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
        MonthCalendar.Visibility = Visibility.Visible;
    }

    // Etkinliği olan günler yoğunluk çubuğuyla işaretlenir (en fazla 10 çubuk).
    private void OnDayItemChanging(CalendarView sender, CalendarViewDayItemChangingEventArgs args)
    {
        var events = ViewModel.EventsFor(DateOnly.FromDateTime(args.Item.Date.Date));
        args.Item.SetDensityColors(events.Count == 0
            ? null
            : events.Take(10).Select(_ => Microsoft.UI.Colors.SeaGreen).ToList());
    }

    private void OnSelectedDatesChanged(CalendarView sender, CalendarViewSelectedDatesChangedEventArgs args)
    {
        if (args.AddedDates.Count > 0)
            ViewModel.ShowDay(DateOnly.FromDateTime(args.AddedDates[0].Date));
    }
}
