/*
 * Lets application code show the user one summary message, with a title and a body.
 */
namespace EczaneAjandam.Application.Abstractions;

/// <summary>
/// Abstraction over the OS-level notification UI so Application code has no
/// WPF dependency.
/// </summary>
public interface INotificationService
{
    void ShowSummary(string title, string body);
}
