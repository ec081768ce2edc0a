/*
 * Declares one call that applies a ReminderActionRequest and returns no result.
 */
namespace EczaneAjandam.Application.WhatsApp;

/// <summary>
/// Hatırlatma penceresindeki ilaç satırları için seçilen eylemi uygular.
/// </summary>
public interface IReminderActionService
{
    Task ApplyResultAsync(ReminderActionRequest request, CancellationToken ct = default);
}
