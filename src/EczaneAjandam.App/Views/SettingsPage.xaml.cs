/*
 * Code-behind for the settings screen: it takes its view model from the app's service container,
 * loads settings and licence state each time the page is shown, and passes button clicks to the
 * view model. The handlers add only the UI work around those calls: clipboard copy, confirmation
 * dialogs, pickers bound to the main window's handle, and info dialogs that report a returned
 * backup path or the view model's status message. Recovery-code generation skips the view model
 * and uses a security service from a short-lived scope.
 */
using System.Threading.Tasks;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Application.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace EczaneAjandam.App.Views;

public sealed partial class SettingsPage : Page
{
    public SettingsViewModel ViewModel { get; }

    public SettingsPage()
    {
        // ViewModel is set before the markup loads, so it is already non-null when
        // InitializeComponent runs.
        ViewModel = App.Services.GetRequiredService<SettingsViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    /// <summary>
    /// The override must return void, so it is async void; LoadAsync is awaited first, so licence
    /// state is refreshed only after settings have loaded, on every navigation.
    /// </summary>
    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
        ViewModel.RefreshLicense();
    }

    private void OnCopyDeviceCode(object sender, RoutedEventArgs e)
    {
        // The text is copied when the button is clicked, so it matches whatever DeviceCode holds
        // at that moment.
        var package = new DataPackage();
        package.SetText(ViewModel.DeviceCode);
        Clipboard.SetContent(package);
    }

    private void OnActivateLicense(object sender, RoutedEventArgs e)
    {
        // The banner is refreshed only when ActivateLicense reports success, and the cast skips
        // the call if App.MainWindow is not a MainWindow.
        if (ViewModel.ActivateLicense())
        {
            // Lisans değiştiğinde üst bant banner'ını tazele.
            (App.MainWindow as MainWindow)?.RefreshLicenseBanner();
        }
    }

    private async void OnSaveGeneral(object sender, RoutedEventArgs e)
    {
        await ViewModel.SaveGeneralAsync();
    }

    private async void OnChangePassword(object sender, RoutedEventArgs e)
    {
        // Passwords are read straight from the boxes, and the boxes are cleared only on success,
        // so a rejected change leaves the entries in place for correction.
        if (await ViewModel.ChangePasswordAsync(NewPasswordBox.Password, ConfirmPasswordBox.Password))
        {
            NewPasswordBox.Password = string.Empty;
            ConfirmPasswordBox.Password = string.Empty;
        }
    }

    private async void OnRegenerateRecoveryCode(object sender, RoutedEventArgs e)
    {
        var confirm = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "Yeni kurtarma kodu",
            Content = "Yeni bir kurtarma kodu üretilecek ve eski kodunuz geçersiz olacak. Devam edilsin mi?",
            PrimaryButtonText = "Üret",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close
        };

        // Any result but Primary cancels, and because Close is the default button, pressing Enter
        // does not issue a new code.
        if (await DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary)
        {
            return;
        }

        // The scope is disposed when the handler returns, after the new code has been shown.
        using var scope = App.Services.CreateScope();
        var securityService = scope.ServiceProvider.GetRequiredService<ISecurityService>();
        var code = await securityService.GenerateRecoveryCodeAsync();
        await RecoveryCodeHelper.ShowAsync(XamlRoot, code);
    }

    private async void OnBackup(object sender, RoutedEventArgs e)
    {
        // Passing null leaves the choice of destination to the view model, and a null return shows
        // no message.
        var path = await ViewModel.BackupAsync(null);
        if (path is not null)
        {
            await ShowInfoAsync($"Yedek alındı:\n{path}");
        }
    }

    private async void OnBackupToFolder(object sender, RoutedEventArgs e)
    {
        // FolderPicker needs a non-empty FileTypeFilter, hence the wildcard entry.
        var picker = new FolderPicker { FileTypeFilter = { "*" } };
        InitializePicker(picker);

        var folder = await picker.PickSingleFolderAsync();
        // A cancelled picker returns null and nothing happens.
        if (folder is null)
        {
            return;
        }

        var path = await ViewModel.BackupAsync(folder.Path);
        if (path is not null)
        {
            await ShowInfoAsync($"Yedek alındı:\n{path}");
        }
    }

    private async void OnRestore(object sender, RoutedEventArgs e)
    {
        var picker = new FileOpenPicker { FileTypeFilter = { ".eajz" } };
        InitializePicker(picker);

        var file = await picker.PickSingleFileAsync();
        if (file is null)
        {
            return;
        }

        var confirm = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "Geri yükle",
            Content = "Seçilen yedek geri yüklenecek. Mevcut verinin güvenlik yedeği otomatik alınır. Devam edilsin mi?",
            PrimaryButtonText = "Geri Yükle",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close
        };

        if (await DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary)
        {
            return;
        }

        // RestoreAsync reports through StatusMessage, which is shown with a fallback text when it
        // is null.
        await ViewModel.RestoreAsync(file.Path);
        await ShowInfoAsync(ViewModel.StatusMessage ?? "İşlem tamamlandı.");
    }

    /// <summary>
    /// Desktop WinUI pickers must be tied to a window handle before they open, and this uses the
    /// main window, which must already exist.
    /// </summary>
    private static void InitializePicker(object picker)
    {
        var hwnd = WindowNative.GetWindowHandle(App.MainWindow!);
        InitializeWithWindow.Initialize(picker, hwnd);
    }

    private Task ShowInfoAsync(string message)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Content = message,
            CloseButtonText = "Tamam"
        };
        return DialogHelper.ShowSafeAsync(dialog);
    }
}
