/*
 * One calendar entry. Its time and subtitle may be left empty.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Calendar;

public sealed record CalendarEvent(
    DateOnly Date,
    TimeOnly? Time,
    CalendarEventType Type,
    string Title,
    string? Subtitle);
