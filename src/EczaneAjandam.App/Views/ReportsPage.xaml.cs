/*
 * Report screen code-behind: each action first asks the view model to build the PDF for the
 * selected month and stops when it returns null. The file is then opened in the default viewer,
 * copied to a location the user picks, or opened alongside WhatsApp for manual sending. All
 * process launching goes through TryStart, which turns any failure into false.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Extensions.DependencyInjection;
using EczaneAjandam.App.ViewModels;

namespace EczaneAjandam.App.Views;

public sealed partial class ReportsPage : Page
{
    public ReportsViewModel ViewModel { get; }

    public ReportsPage()
    {
        ViewModel = App.Services.GetRequiredService<ReportsViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
    }

    /// <summary>
    /// Manual reload, using the same call as navigation.
    /// </summary>
    private async void OnLoad(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        => await ViewModel.LoadAsync();

    private async void OnPdf(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var path = await ViewModel.CreatePdfAsync();
        // A null path means no PDF was produced, so nothing is opened.
        if (path is not null) TryStart(path);
    }

    private async void OnDownload(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var path = await ViewModel.CreatePdfAsync();
        if (path is null) return;

        var picker = new Windows.Storage.Pickers.FileSavePicker
        {
            SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.Desktop,
            SuggestedFileName = $"EczaneAjandam_Rapor_{ViewModel.YearText}_{ViewModel.MonthIndex + 1:D2}"
        };
        picker.FileTypeChoices.Add("PDF Belgesi", new List<string> { ".pdf" });

        // A desktop WinUI picker must be given its owner window handle before PickSaveFileAsync
        // can show it.
        var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(App.MainWindow!);
        WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);

        var target = await picker.PickSaveFileAsync();
        // Null means the user cancelled, and the generated PDF is left where it was created.
        if (target is not null)
        {
            // overwrite: true because the user may pick a file that already exists.
            File.Copy(path, target.Path, overwrite: true);
            await ShowInfoAsync("Rapor indirildi:\n" + target.Path);
        }
    }

    private async void OnShare(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var path = await ViewModel.CreatePdfAsync();
        if (path is null) return;

        // PDF'i aç ve WhatsApp'ı başlat. Kullanıcı sohbeti açıp dosyayı ekleyerek gönderir.
        TryStart(path);
        // Both launch results are ignored, so the info dialog appears even if neither the PDF nor
        // WhatsApp could be started.
        OpenWhatsApp();
        await ShowInfoAsync(
            "Rapor PDF'i açıldı ve WhatsApp başlatıldı. Sohbeti açıp PDF'i ekleyerek gönderebilirsiniz.\n\n" + path);
    }

    private static void OpenWhatsApp()
    {
        // Tries the whatsapp: protocol handler of an installed app first. If that cannot start, it
        // falls back to WhatsApp Web in the default browser.
        if (!TryStart("whatsapp://"))
            TryStart("https://web.whatsapp.com/");
    }

    private static bool TryStart(string target)
    {
        try
        {
            // UseShellExecute lets Windows choose the app registered for the file type, URI scheme
            // or web link. Without it, a PDF path or URL could not be started.
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
            return true;
        }
        catch
        {
            // Any exception, such as a scheme with no registered handler, is returned as false
            // rather than thrown.
            return false;
        }
    }

    private System.Threading.Tasks.Task ShowInfoAsync(string message)
    {
        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            XamlRoot = XamlRoot,
            Content = message,
            CloseButtonText = "Tamam"
        };
        // The dialog has no title, only the message and a close button.
        return Helpers.DialogHelper.ShowSafeAsync(dialog);
    }
}
