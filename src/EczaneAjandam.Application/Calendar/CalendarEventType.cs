/*
 * Defines CalendarEventType, the four kinds a calendar entry can carry.
 */
namespace EczaneAjandam.Application.Calendar;

public enum CalendarEventType
{
    Ilac,
    Sgk,
    Depo,
    Ajanda,
}
