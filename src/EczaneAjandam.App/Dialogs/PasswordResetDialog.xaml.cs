/*
 * Shows the device code from the license service and resets the user's password when the primary
 * button is pressed. The entered code is accepted if it passes the recovery-code check or, failing
 * that, the license service's reset-code check. Any failed check cancels the close and shows a
 * message in ErrorText, so the user can correct the input in place. After a successful password
 * change, a fresh recovery code is generated and kept in NewRecoveryCode for the caller to read
 * once the dialog closes.
 */
using System;
using EczaneAjandam.Application.Licensing;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Users;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using Windows.ApplicationModel.DataTransfer;

namespace EczaneAjandam.App.Dialogs;

/// <summary>Şifre unutma: kurtarma kodu veya uzaktan verilen sıfırlama kodu ile yeni şifre alır.</summary>
public sealed partial class PasswordResetDialog : ContentDialog
{
    private readonly Guid _userId;
    public string? NewRecoveryCode { get; private set; }

    public PasswordResetDialog(Guid userId)
    {
        _userId = userId;
        InitializeComponent();
        // The scope is disposed when the constructor ends, so the license service is used only to
        // read the device code once.
        using var scope = App.Services.CreateScope();
        var license = scope.ServiceProvider.GetRequiredService<ILicenseService>();
        DeviceCodeBox.Text = license.CihazKodu;
        PrimaryButtonClick += OnPrimaryClick;
    }

    private void OnShowPassword(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // IsChecked is a nullable bool, so an indeterminate state counts as unchecked and hides
        // both passwords.
        var mode = ShowPasswordBox.IsChecked == true
            ? Microsoft.UI.Xaml.Controls.PasswordRevealMode.Visible
            : Microsoft.UI.Xaml.Controls.PasswordRevealMode.Hidden;
        NewPasswordBox.PasswordRevealMode = mode;
        ConfirmBox.PasswordRevealMode = mode;
    }

    private void OnCopyDeviceCode(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        var package = new DataPackage();
        package.SetText(DeviceCodeBox.Text);
        Clipboard.SetContent(package);
    }

    private async void OnPrimaryClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The deferral keeps the dialog open while the awaits run. Completing it in finally
        // releases it on every return path, including exceptions. Without it, the dialog would
        // close before the checks could set Cancel.
        var deferral = args.GetDeferral();
        try
        {
            ErrorText.Text = string.Empty;
            var code = CodeBox.Text?.Trim() ?? string.Empty;
            var password = NewPasswordBox.Password;

            // Checks run in this order (code, then length, then match), and only the first failure
            // is shown.
            if (string.IsNullOrWhiteSpace(code))
            {
                Fail(args, "Kurtarma kodu veya sıfırlama kodu giriniz.");
                return;
            }

            // At least 4 characters are needed, so "abc" is rejected and "abcd" passes.
            if (string.IsNullOrWhiteSpace(password) || password.Length < 4)
            {
                Fail(args, "Yeni şifre en az 4 karakter olmalıdır.");
                return;
            }

            if (password != ConfirmBox.Password)
            {
                Fail(args, "Şifreler eşleşmiyor.");
                return;
            }

            using var scope = App.Services.CreateScope();
            var security = scope.ServiceProvider.GetRequiredService<ISecurityService>();
            var license = scope.ServiceProvider.GetRequiredService<ILicenseService>();

            // The recovery code is tried first, and the license reset-code check runs only if that
            // fails. Either one alone is enough.
            var recoveryOk = await security.VerifyRecoveryCodeAsync(code, default);
            if (!recoveryOk && !license.SifreSifirlamaKoduGecerliMi(code))
            {
                Fail(args, "Kod geçersiz. Kurtarma kodunuzu kontrol edin veya cihaz kodunuzla yeni bir sıfırlama kodu isteyin.");
                return;
            }

            var users = scope.ServiceProvider.GetRequiredService<IUserService>();
            // The password is changed only after a code has been accepted. A failure result keeps
            // the dialog open with the service's error message.
            var change = await users.ChangePasswordAsync(_userId, password);
            if (change.IsFailure)
            {
                Fail(args, change.Error!.Message);
                return;
            }

            // This stays null on every failure path and when the dialog is closed with İptal, so a
            // non-null value means the reset succeeded.
            NewRecoveryCode = await security.GenerateRecoveryCodeAsync();
        }
        finally
        {
            deferral.Complete();
        }
    }

    /// <summary>
    /// Setting Cancel keeps the dialog open so the message stays visible.
    /// </summary>
    private void Fail(ContentDialogButtonClickEventArgs args, string message)
    {
        args.Cancel = true;
        ErrorText.Text = message;
    }
}
