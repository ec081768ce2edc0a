/*
 * Code-behind for the wholesaler page. It collects pending invoice lines and pending returns in
 * the view model and lists past statements. The add handlers gather input through dialogs and
 * reject amounts of zero or less with a warning before anything reaches the view model. Removing
 * pending entries needs no confirmation. Clicking a past statement opens its detail page with the
 * statement Id, and deleting one asks first. The view model is reloaded on every navigation and
 * again after the warehouse management dialog closes.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Application.Warehouses;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Extensions.DependencyInjection;

namespace EczaneAjandam.App.Views;

public sealed partial class WarehousePage : Page
{
    public WarehouseViewModel ViewModel { get; }

    public WarehousePage()
    {
        ViewModel = App.Services.GetRequiredService<WarehouseViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
    }

    // ---- depolar ----

    private async void OnManageWarehouses(object sender, RoutedEventArgs e)
    {
        var dialog = new WarehousesManageDialog { XamlRoot = this.XamlRoot };
        // The dialog's own InitAsync is awaited before it is shown.
        await dialog.InitAsync();
        await Helpers.DialogHelper.ShowSafeAsync(dialog);
        // Runs whichever button closed the dialog, since the result is not checked.
        await ViewModel.LoadAsync(); // kullanıcı depo silmiş olabilir
    }

    // ---- bekleyen içerik ----

    private async void OnAddContent(object sender, RoutedEventArgs e)
    {
        var dialog = new WarehouseItemDialog { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        var input = dialog.GetInput();
        // Guard on the line amount: for example, 0 or -5 shows the warning and adds nothing, while
        // 150 is added.
        if (input.ItemAmount <= 0)
        {
            var warning = new ContentDialog
            {
                XamlRoot = this.XamlRoot,
                Title = "Tutar gerekli",
                Content = "Fatura içeriği eklemek için tutar 0'dan büyük olmalıdır.",
                CloseButtonText = "Tamam"
            };
            await Helpers.DialogHelper.ShowSafeAsync(warning);
            return;
        }

        // Called without await, unlike the statement delete below.
        ViewModel.AddPendingItem(input);
    }

    private void OnRemoveContent(object sender, RoutedEventArgs e)
    {
        // Fired by the remove button inside a pending-line row, whose DataContext is that row's
        // PendingItemVM.
        if (sender is FrameworkElement fe && fe.DataContext is PendingItemVM item)
            ViewModel.RemovePendingItem(item);
    }

    // ---- bekleyen iade ----

    private async void OnAddReturn(object sender, RoutedEventArgs e)
    {
        var dialog = new WarehouseReturnDialog { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        var input = dialog.GetInput();
        // Same rule as for invoice lines, but checked on the return's Amount field.
        if (input.Amount <= 0)
        {
            var warning = new ContentDialog
            {
                XamlRoot = this.XamlRoot,
                Title = "Tutar gerekli",
                Content = "İade eklemek için deponun iade edeceği tutar 0'dan büyük olmalıdır.",
                CloseButtonText = "Tamam"
            };
            await Helpers.DialogHelper.ShowSafeAsync(warning);
            return;
        }

        ViewModel.AddPendingReturn(input);
    }

    private void OnRemoveReturn(object sender, RoutedEventArgs e)
    {
        // Fired by the remove button inside a pending-return row; other DataContext types are
        // ignored.
        if (sender is FrameworkElement fe && fe.DataContext is PendingReturnVM r)
            ViewModel.RemovePendingReturn(r);
    }

    // ---- geçmiş ekstreler ----

    private void OnStatementClick(object sender, ItemClickEventArgs e)
    {
        // Passes the statement's Guid Id as the navigation parameter, which the detail page reads
        // to load it.
        if (e.ClickedItem is WarehouseStatement st)
            Frame.Navigate(typeof(WarehouseStatementDetailPage), st.Id);
    }

    private async void OnDeleteStatement(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not WarehouseStatement statement) return;
        // Close is the default button, so Enter cancels the delete.
        var confirm = new ContentDialog
        {
            XamlRoot = this.XamlRoot,
            Title = "Ekstreyi sil",
            Content = "Bu ekstre ve kalemleri çöp kutusuna taşınsın mı?",
            PrimaryButtonText = "Sil",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close
        };
        if (await Helpers.DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary) return;
        // Reached only when the primary button was chosen.
        await ViewModel.DeleteStatementAsync(statement.Id);
    }
}
