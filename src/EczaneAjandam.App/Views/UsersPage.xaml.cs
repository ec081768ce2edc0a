/*
 * Code-behind for the user list page. It takes its view model from the app's service container and
 * reloads it on every navigation. Button clicks open dialogs, and only input confirmed with the
 * primary button is passed on to the view model. Each create, update or delete call returns an
 * error string, null on success, and any error is shown in a plain message dialog.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class UsersPage : Page
{
    public UsersViewModel ViewModel { get; }

    public UsersPage()
    {
        // Resolved before InitializeComponent so ViewModel is already set when the markup is
        // loaded and bound.
        ViewModel = App.Services.GetRequiredService<UsersViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Runs on every arrival at the page, so the list is reloaded each time and not only the
        // first.
        await ViewModel.LoadAsync();
    }

    private async void OnAdd(object sender, RoutedEventArgs e)
    {
        // Passing null opens the dialog with no existing user, the add case; the password is read
        // separately from the other input.
        var dialog = new UserEditDialog(null) { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        var err = await ViewModel.CreateAsync(dialog.GetInput(), dialog.Password);
        if (err is not null) await ShowInfoAsync(err);
    }

    private async void OnEdit(object sender, RoutedEventArgs e)
    {
        // The user comes from the DataContext of the clicked element, which is the list row it
        // sits in; any other sender or row type is ignored.
        if (sender is not FrameworkElement fe || fe.DataContext is not ApplicationUser user) return;
        var dialog = new UserEditDialog(user) { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        // A blank or whitespace-only password is sent as null rather than as text, so leaving the
        // field empty does not pass a password value.
        var err = await ViewModel.UpdateAsync(user.Id, dialog.GetInput(),
            string.IsNullOrWhiteSpace(dialog.Password) ? null : dialog.Password);
        if (err is not null) await ShowInfoAsync(err);
    }

    private async void OnDelete(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not ApplicationUser user) return;
        // Close is the default button, so pressing Enter cancels rather than deletes.
        var confirm = new ContentDialog
        {
            XamlRoot = this.XamlRoot,
            Title = "Kullanıcıyı sil",
            Content = $"'{user.DisplayName}' silinsin mi?",
            PrimaryButtonText = "Sil",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close
        };
        if (await Helpers.DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary) return;
        var err = await ViewModel.DeleteAsync(user.Id);
        if (err is not null) await ShowInfoAsync(err);
    }

    /// <summary>
    /// Shows a message-only dialog with a single close button; the returned task completes when it
    /// is dismissed.
    /// </summary>
    private Task ShowInfoAsync(string message)
    {
        var d = new ContentDialog { XamlRoot = this.XamlRoot, Content = message, CloseButtonText = "Tamam" };
        return Helpers.DialogHelper.ShowSafeAsync(d);
    }
}
