/*
 * Loads a four-month window of calendar events around the current month, filters them by the
 * current user's rights, and indexes them by date. Month cells and the selected-day list then read
 * that index without further service calls. LoadAsync must run before EventsFor or ShowDay can
 * return anything. It rebuilds the index and then opens today. ShowDay replaces DayEvents with
 * wrappers for a single date.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Calendar;

namespace EczaneAjandam.App.ViewModels;

/// <summary>Aylık takvim: ay ızgarasını veriyor, tıklanan günün etkinliklerini açıyor.</summary>
public partial class CalendarViewModel(ICalendarService calendar, IClock clock) : ViewModelBase
{
    public ObservableCollection<CalendarEventVM> DayEvents { get; } = [];
    [ObservableProperty] private string selectedDayTitle = "";

    // Yüklenen aralıkta kalan tüm etkinlikler, güne göre gruplu (ay hücreleri için hızlı erişim).
    private readonly Dictionary<DateOnly, List<CalendarEvent>> _byDate = [];

    public async Task LoadAsync()
    {
        var today = clock.Today;
        // For example, if today is 15 March, rangeFrom is 1 February and rangeTo is 1 June.
        var rangeFrom = new DateOnly(today.Year, today.Month, 1).AddMonths(-1); // önceki ay dahil
        var rangeTo = rangeFrom.AddMonths(4);

        var all = await calendar.GetEventsAsync(rangeFrom, rangeTo);

        // Hatırlatma ve takip dışındaki etkinlikler yalnız yönetici, SGK, depo ve rapor yetkisi olanlara gösterilir.
        if (App.CurrentUser is not null && !App.CurrentUser.IsAdmin
            && !App.CurrentUser.CanSgk && !App.CurrentUser.CanWarehouse && !App.CurrentUser.CanReports)
            all = [.. all.Where(e => e.Type is CalendarEventType.Ilac or CalendarEventType.Ajanda)];

        // Clearing first stops a reload from mixing old and new events in the index.
        _byDate.Clear();
        foreach (var e in all)
        {
            if (!_byDate.TryGetValue(e.Date, out var list))
            {
                list = [];
                _byDate[e.Date] = list;
            }
            list.Add(e);
        }

        ShowDay(today);
    }

    public IReadOnlyList<CalendarEvent> EventsFor(DateOnly date)
        => _byDate.TryGetValue(date, out var list) ? list : [];

    public void ShowDay(DateOnly date)
    {
        // "MMMM" writes the month name in the current culture.
        SelectedDayTitle = date.ToString("dd MMMM yyyy");

        DayEvents.Clear();
        foreach (var e in EventsFor(date))
            DayEvents.Add(new CalendarEventVM(e));
    }
}
