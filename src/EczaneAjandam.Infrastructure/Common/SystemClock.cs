/*
 * Reads the local system time on every access; Today is that clock's local date.
 */
using EczaneAjandam.Application.Abstractions;

namespace EczaneAjandam.Infrastructure.Common;

/// <summary>Gerçek zaman; testte sahte saatle değiştirilebilir.</summary>
public sealed class SystemClock : IClock
{
    public DateTime Now => DateTime.Now;

    public DateOnly Today => DateOnly.FromDateTime(DateTime.Now);
}
