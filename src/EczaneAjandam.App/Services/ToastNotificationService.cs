/*
 * Shows a two-line Windows app notification, title then body, through the default
 * AppNotificationManager. Any exception while building or showing it is logged as a warning and
 * swallowed, so callers never see it fail.
 */
using EczaneAjandam.Application.Abstractions;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using Serilog;

namespace EczaneAjandam.App.Services;

/// <summary>Windows uygulama bildirimi (ToastNotificationManagerCompat'e bağımlı değil).</summary>
public sealed class ToastNotificationService : INotificationService
{
    public void ShowSummary(string title, string body)
    {
        try
        {
            var notification = new AppNotificationBuilder()
                .AddText(title)
                .AddText(body)
                .BuildNotification();
            AppNotificationManager.Default.Show(notification);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Bildirim gösterilemedi.");
        }
    }
}
