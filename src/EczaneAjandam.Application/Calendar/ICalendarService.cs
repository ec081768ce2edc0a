/*
 * Declares a single read-only query returning CalendarEvent items for a DateOnly range; nothing in
 * it writes.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Calendar;

public interface ICalendarService
{
    /// <summary>Verilen tarih aralığındaki tüm takvim kayıtlarını döndürür (ay görünümü için).</summary>
    Task<IReadOnlyList<CalendarEvent>> GetEventsAsync(DateOnly from, DateOnly to, CancellationToken ct = default);
}
