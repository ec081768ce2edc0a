/*
 * Drives the lock window in one of two modes, chosen once in InitAsync from whether any user
 * exists. In first-run setup it validates the pharmacy name, the user name and a confirmed
 * password, creates the first administrator, saves the pharmacy profile and generates a recovery
 * code. In login mode it authenticates the chosen user and records or clears the remembered user.
 * InitAsync must run before any action, because it sets _isSetup and fills _users, which
 * SelectedUser indexes in step with UserCombo. Button clicks and Enter in any field all go through
 * OnAction, each operation uses its own short-lived DI scope, and success sets App.CurrentUser,
 * raises Unlocked and closes the window.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Users;
using EczaneAjandam.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Controls;
using Serilog;

namespace EczaneAjandam.App;

/// <summary>
/// İlk açılışta ilk yönetici hesabını oluşturur; sonraki açılışlarda
/// kullanıcının şifresini sorar.
/// </summary>
public sealed partial class LockWindow : Window
{
    /// <summary>
    /// True while the window shows first-run setup; set by InitAsync and cleared once the first
    /// administrator is created, so later actions skip the setup branch.
    /// </summary>
    private bool _isSetup;
    /// <summary>
    /// Set for the length of one OnAction run; the button is disabled too, but Enter presses still
    /// reach OnAction, so this flag is what blocks a second overlapping run.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Users in the order shown in UserCombo, so a combo index maps straight to an entry here;
    /// stays empty during setup.
    /// </summary>
    private List<ApplicationUser> _users = new();

    /// <summary>Giriş ya da ilk kurulum başarıyla tamamlandığında tetiklenir.</summary>
    public event Action? Unlocked;

    public LockWindow()
    {
        InitializeComponent();
        AppWindow.Resize(new Windows.Graphics.SizeInt32(1040, 700));
    }

    /// <summary>
    /// Must be awaited after construction and before the user acts, since it picks the mode and
    /// sets which controls are visible.
    /// </summary>
    public async Task InitAsync()
    {
        using var scope = App.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<IUserService>();
        // No users at all means first launch, so the window opens in setup mode.
        _isSetup = !await users.AnyUserAsync();

        if (_isSetup)
        {
            HeaderText.Text = "Hoş geldiniz";
            SubHeaderText.Text = "Uygulamayı ilk kez açıyorsunuz. Eczane adınızı, adınızı ve belirleyeceğiniz şifreyi yazıp \"Kurulumu Tamamla\" düğmesine basın. Sonraki açılışlarda yalnızca şifreniz sorulacak.";
            SetupPanel.Visibility = Visibility.Visible;
            ConfirmBox.Visibility = Visibility.Visible;
            UserCombo.Visibility = Visibility.Collapsed;
            RememberBox.Visibility = Visibility.Collapsed;
            ForgotButton.Visibility = Visibility.Collapsed;
            ShowPasswordBox.IsChecked = true; // kurulumda yanlış yazımı görmek için
            // Setting IsChecked from code does not raise Click, so the handler is called directly
            // to reveal both password boxes.
            OnShowPassword(this, new RoutedEventArgs());
            ActionButton.Content = "Kurulumu Tamamla";
            PharmacyNameBox.Focus(FocusState.Programmatic);
            return;
        }

        HeaderText.Text = "Giriş";
        SubHeaderText.Text = "Devam etmek için şifrenizi girin.";
        ConfirmBox.Visibility = Visibility.Collapsed;
        ActionButton.Content = "Giriş";

        var list = await users.ListAsync();
        _users = list.ToList();
        // With a single user the combo stays hidden and SelectedUser returns that user directly.
        if (_users.Count > 1)
        {
            UserCombo.ItemsSource = _users.Select(u => u.DisplayName).ToList();
            UserCombo.SelectedIndex = 0;
            UserCombo.Visibility = Visibility.Visible;
        }

        // "Beni hatırla" işaretlenmişse kutucuğu işaretle ve hatırlanan kullanıcıyı seçili tut.
        var securityService = scope.ServiceProvider.GetRequiredService<ISecurityService>();
        var rememberedId = await securityService.GetRememberedUserAsync();
        if (rememberedId is { } id)
        {
            // Combo items are built from _users in the same order, so this list index is also the
            // combo index; a remembered id that matches no user leaves the box unticked and the
            // first user selected.
            int index = _users.FindIndex(u => u.Id == id);
            if (index >= 0)
            {
                RememberBox.IsChecked = true;
                if (UserCombo.Visibility == Visibility.Visible)
                {
                    UserCombo.SelectedIndex = index;
                }
            }
        }

        PasswordBox.Focus(FocusState.Programmatic);
    }

    private void OnShowPassword(object sender, RoutedEventArgs e)
    {
        var mode = ShowPasswordBox.IsChecked == true
            ? PasswordRevealMode.Visible
            : PasswordRevealMode.Hidden;
        PasswordBox.PasswordRevealMode = mode;
        ConfirmBox.PasswordRevealMode = mode;
    }

    private void OnKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter)
        {
            // KeyRoutedEventArgs derives from RoutedEventArgs, so Enter in any field runs the same
            // action as the button, including full validation during setup.
            OnAction(sender, e);
        }
    }

    /// <summary>
    /// An async void event handler, so every failure is caught here and shown in ErrorBox instead
    /// of escaping; the finally block re-enables the button whatever the outcome.
    /// </summary>
    private async void OnAction(object sender, RoutedEventArgs e)
    {
        if (_busy)
        {
            return;
        }

        _busy = true;
        ActionButton.IsEnabled = false;
        try
        {
            await RunActionAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Giriş/kurulum sırasında hata.");
            ShowError("İşlem tamamlanamadı: " + ex.Message);
        }
        finally
        {
            _busy = false;
            ActionButton.IsEnabled = true;
        }
    }

    private async Task RunActionAsync()
    {
        // Clears any error left from the previous attempt.
        ShowError(null);
        string password = PasswordBox.Password;

        using var scope = App.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<IUserService>();

        if (_isSetup)
        {
            if (string.IsNullOrWhiteSpace(PharmacyNameBox.Text))
            {
                ShowError("Eczane adını yazın. Bu isim WhatsApp mesajlarında ve raporlarda görünür.");
                PharmacyNameBox.Focus(FocusState.Programmatic);
                return;
            }

            if (string.IsNullOrWhiteSpace(UserNameBox.Text))
            {
                ShowError("Adınızı yazın. Uygulamaya bu isimle giriş yapacaksınız.");
                UserNameBox.Focus(FocusState.Programmatic);
                return;
            }

            // Whitespace-only passwords are rejected before the length check; "abc" fails with 3
            // characters, while "ab c" passes with 4 because the password is not trimmed.
            if (string.IsNullOrWhiteSpace(password) || password.Length < 4)
            {
                ShowError("Şifre en az 4 karakter olmalıdır.");
                PasswordBox.Focus(FocusState.Programmatic);
                return;
            }

            if (password != ConfirmBox.Password)
            {
                ShowError("İki şifre birbirini tutmuyor. Aynı şifreyi iki kutuya da yazın.");
                ConfirmBox.Focus(FocusState.Programmatic);
                return;
            }

            var created = await users.CreateFirstAdminAsync(UserNameBox.Text.Trim(), password);
            if (created.IsFailure)
            {
                ShowError(created.Error.Message);
                return;
            }

            // The administrator now exists, so the flag is cleared before the remaining steps run.
            _isSetup = false;
            Log.Information("İlk kurulum tamamlandı: {Kullanici}", UserNameBox.Text.Trim());

            // Eczane adı WhatsApp mesajlarında ve raporlarda görünür olmalı.
            var pharmacyService = scope.ServiceProvider.GetRequiredService<EczaneAjandam.Application.WhatsApp.IPharmacyProfileService>();
            await pharmacyService.SaveAsync(
                new EczaneAjandam.Application.WhatsApp.PharmacyInput(
                    PharmacyNameBox.Text.Trim(), UserNameBox.Text.Trim(), null, null, null));

            App.CurrentUser = await users.GetSingleAsync();
            // The recovery code is stored on App before Unlocked is raised, so handlers of that
            // event can read it.
            App.PendingRecoveryCode = await scope.ServiceProvider
                .GetRequiredService<ISecurityService>().GenerateRecoveryCodeAsync();

            // Unlocked is raised before Close, so subscribers run while this window is still open.
            Unlocked?.Invoke();
            Close();
            return;
        }

        var selected = SelectedUser();
        if (selected is null)
        {
            ShowError("Kullanıcı seçiniz.");
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            ShowError("Şifrenizi yazın.");
            PasswordBox.Focus(FocusState.Programmatic);
            return;
        }

        // A null result means the password did not match for the selected user.
        var authenticated = await users.AuthenticateAsync(selected.Id, password);
        if (authenticated is null)
        {
            ShowError("Şifre hatalı. Şifrenizi unuttuysanız \"Şifremi unuttum\" bağlantısını kullanın.");
            PasswordBox.Focus(FocusState.Programmatic);
            return;
        }

        // "Beni hatırla" işaretliyse bir sonraki açılışta bu kullanıcı seçili gelir.
        var securityService = scope.ServiceProvider.GetRequiredService<ISecurityService>();
        // Passing null when the box is unticked clears any previously remembered user.
        await securityService.SetRememberedUserAsync(RememberBox.IsChecked == true ? authenticated.Id : null);

        App.CurrentUser = authenticated;
        Unlocked?.Invoke();
        Close();
    }

    private async void OnForgotPassword(object sender, RoutedEventArgs e)
    {
        // ContentDialog needs the window's XamlRoot; without loaded content there is nothing to
        // host a dialog, so the click is ignored.
        var root = (Content as FrameworkElement)?.XamlRoot;
        if (root is null)
        {
            return;
        }

        var selected = SelectedUser();
        if (selected is null)
        {
            ShowError("Önce kullanıcı seçiniz.");
            return;
        }

        // Only administrators reset their own password here; other users get an information dialog
        // telling them to ask an administrator.
        if (!selected.IsAdmin)
        {
            await DialogHelper.ShowSafeAsync(new ContentDialog
            {
                XamlRoot = root,
                Title = "Şifremi unuttum",
                Content = $"'{selected.DisplayName}' kullanıcısının şifresini yönetici (eczacı) değiştirebilir.\n\n" +
                          "Yönetici uygulamaya girip Kullanıcılar bölümünden ilgili kullanıcıyı düzenleyerek yeni bir şifre belirlesin.",
                CloseButtonText = "Tamam"
            });
            return;
        }

        var dialog = new PasswordResetDialog(selected.Id) { XamlRoot = root };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        // Any result other than Primary counts as cancelled and leaves the screen unchanged.
        if (result != ContentDialogResult.Primary)
        {
            return;
        }

        ShowError(null);
        PasswordBox.Password = string.Empty;
        // When the reset produced a new recovery code, it is shown before the confirmation dialog.
        if (dialog.NewRecoveryCode is not null)
        {
            await Helpers.RecoveryCodeHelper.ShowAsync(root, dialog.NewRecoveryCode);
        }

        await DialogHelper.ShowSafeAsync(new ContentDialog
        {
            XamlRoot = root,
            Title = "Şifre değiştirildi",
            Content = "Yeni şifrenizle giriş yapabilirsiniz.",
            CloseButtonText = "Tamam"
        });
        PasswordBox.Focus(FocusState.Programmatic);
    }

    private void ShowError(string? message)
    {
        ErrorText.Text = message ?? string.Empty;
        // Null or whitespace hides the error box, so ShowError(null) is how callers clear it.
        ErrorBox.Visibility = string.IsNullOrWhiteSpace(message) ? Visibility.Collapsed : Visibility.Visible;
    }

    private ApplicationUser? SelectedUser()
    {
        if (_users.Count == 1)
        {
            return _users[0];
        }

        // With three users and SelectedIndex 2 this returns _users[2]; an index of -1, as when
        // nothing is selected, gives null.
        return UserCombo.SelectedIndex >= 0 && UserCombo.SelectedIndex < _users.Count
            ? _users[UserCombo.SelectedIndex]
            : null;
    }
}
