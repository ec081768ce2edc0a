/*
 * Lets services share one injected source for the current time and today's date.
 */
namespace EczaneAjandam.Application.Abstractions;

/// <summary>
/// Abstracts DateTime.Now so any date-calculation service can be tested with
/// a fixed "today" instead of the real machine clock.
/// </summary>
public interface IClock
{
    DateTime Now { get; }
    DateOnly Today { get; }
}
