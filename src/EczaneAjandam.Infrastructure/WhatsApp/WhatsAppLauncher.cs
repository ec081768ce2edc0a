/*
 * Opens a chat with a prepared message by handing a URL to the Windows shell, trying the app
 * protocol before the web link.
 */
using System.Diagnostics;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Core.WhatsApp;

namespace EczaneAjandam.Infrastructure.WhatsApp;

/// <summary>
/// WhatsApp Web/uygulamasını varsayılan tarayıcı veya kurulu WhatsApp protokolüyle
/// açar. Token/hesap bilgisi uygulamada tutulmaz; alıcı seçili kanal üzerinden mesajını gönderir.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class WhatsAppLauncher : IWhatsAppLauncher
{
    public Task<bool> OpenAsync(string phone, string text)
    {
        var digits = PhoneNumberFormatter.ToWhatsAppDigits(phone);
        var encoded = Uri.EscapeDataString(text ?? string.Empty);

        if (!string.IsNullOrEmpty(digits))
        {
            if (TryStart($"whatsapp://send?phone={digits}&text={encoded}"))
                return Task.FromResult(true);
            return Task.FromResult(TryStart($"https://wa.me/{digits}?text={encoded}"));
        }

        return Task.FromResult(TryStart($"https://wa.me/?text={encoded}"));
    }

    private static bool TryStart(string url)
    {
        try
        {
            // UseShellExecute passes the URL to its registered handler; any exception becomes
            // false.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            return true;
        }
        catch
        {
            return false;
        }
    }
}
