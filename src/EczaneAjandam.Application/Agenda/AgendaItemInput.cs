/*
 * Carries the values a user enters for one agenda item. Description, time and category are
 * optional.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Agenda;

public sealed record AgendaItemInput(
    string Title,
    string? Description,
    DateOnly Date,
    TimeOnly? Time,
    Guid? CategoryId,
    int Priority,
    bool ReminderEnabled,
    AgendaRecurrence Recurrence);
