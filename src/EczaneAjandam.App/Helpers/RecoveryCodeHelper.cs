/*
 * Writes a recovery code to a text file on the desktop. If a XAML root is given, it also shows the
 * code in a read-only box with a copy button, plus a note saying where the file went or that
 * saving failed. The desktop save always runs first, so the file is written even when no dialog
 * can be shown.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Serilog;

namespace EczaneAjandam.App.Helpers;

/// <summary>
/// Kurtarma kodunu gösteren ortak metot: kodu masaüstüne yaz, ekranda göster,
/// kopyala butonu koy, kullanıcı kapatana kadar göster.
/// </summary>
public static class RecoveryCodeHelper
{
    /// <summary>
    /// The name is fixed, so each new code overwrites the previous file on the desktop.
    /// </summary>
    public const string FileName = "EczaneAjandam-Kurtarma-Kodu.txt";

    public static async Task ShowAsync(XamlRoot? root, string code)
    {
        // This is null when the desktop path was empty or writing failed; the note below switches
        // on it.
        var filePath = TrySave(code);

        // Ekran yoksa kod sadece masaüstüne yazıldı; günlüğe düşürmeyelim
        // (kod sızıntısı olmasın).
        if (root is null)
            return;

        var content = new StackPanel { Spacing = 12 };
        content.Children.Add(new TextBlock
        {
            Text = "Şifrenizi unutursanız yeni şifre belirlemek için bu koda ihtiyacınız olacak. " +
                   "Kod bir daha gösterilmez; güvenli bir yerde saklayın.",
            TextWrapping = TextWrapping.Wrap,
        });

        // The box is read-only but still selectable, so the code can be copied by hand as well as
        // with the button.
        var codeBox = new TextBox
        {
            Text = code,
            IsReadOnly = true,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 18,
        };
        content.Children.Add(codeBox);

        var copyButton = new Button { Content = "Kodu Kopyala" };
        copyButton.Click += (_, _) =>
        {
            // Puts the code on the clipboard as plain text each time the button is clicked.
            var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
            package.SetText(code);
            Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
        };
        content.Children.Add(copyButton);

        content.Children.Add(new TextBlock
        {
            Text = filePath is null
                ? "Not: Kod dosyaya kaydedilemedi, lütfen elle not alın."
                : $"Kod ayrıca şuraya kaydedildi:\n{filePath}",
            TextWrapping = TextWrapping.Wrap,
            Opacity = 0.75,
        });

        var dialog = new ContentDialog
        {
            XamlRoot = root,
            Title = "Kurtarma kodunuz",
            Content = content,
            CloseButtonText = "Kaydettim",
        };

        await dialog.ShowSafeAsync();
    }

    /// <summary>
    /// Any exception, such as a desktop that cannot be written, is swallowed and reported as null,
    /// so the dialog can ask the user to note the code by hand.
    /// </summary>
    private static string? TrySave(string code)
    {
        try
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (string.IsNullOrWhiteSpace(desktop))
                return null;

            var path = Path.Combine(desktop, FileName);
            var text = $"Eczane Ajandam - Kurtarma Kodu{Environment.NewLine}" +
                       $"Bu kodu, giriş şifrenizi unutmanız durumunda yeni şifre belirlemek için kullanırsınız.{Environment.NewLine}" +
                       $"Lütfen güvenli bir yerde saklayın ve kimseyle paylaşmayın.{Environment.NewLine}{Environment.NewLine}{code}{Environment.NewLine}{Environment.NewLine}" +
                       $"Oluşturulma: {DateTime.Now:dd.MM.yyyy HH:mm}{Environment.NewLine}";
            // WriteAllText creates or overwrites the file; the code sits between blank lines under
            // the header, followed by a dd.MM.yyyy HH:mm creation time.
            File.WriteAllText(path, text);
            return path;
        }
        catch
        {
            return null;
        }
    }
}
