/*
 * An agenda entry for a date with an optional time, category, priority, reminder flag, recurrence
 * and completion state.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class GeneralAgendaItem : BaseEntity
{
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public DateOnly Date { get; set; }
    /// <summary>
    /// Null means no time of day is set.
    /// </summary>
    public TimeOnly? Time { get; set; }

    public Guid? CategoryId { get; set; }
    public AgendaCategory? Category { get; set; }

    public int Priority { get; set; }

    public bool ReminderEnabled { get; set; }
    /// <summary>
    /// Defaults to a one-time entry (TekSefer).
    /// </summary>
    public AgendaRecurrence Recurrence { get; set; } = AgendaRecurrence.TekSefer;
    public bool IsCompleted { get; set; }
}
