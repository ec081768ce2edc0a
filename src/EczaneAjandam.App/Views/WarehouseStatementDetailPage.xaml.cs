/*
 * Code-behind for a single wholesaler statement. It expects a Guid Id as the navigation parameter,
 * loads that statement into its view model, and routes edits of the statement, its lines, its
 * returns and per-line payments through dialogs to awaited view-model calls. Unlike the list page,
 * a return or payment with an amount of zero or less is dropped silently here. Before the payment
 * dialog opens, a non-null PaymentReturnWarning from the view model must be confirmed in an extra
 * step.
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

public sealed partial class WarehouseStatementDetailPage : Page
{
    public WarehouseDetailViewModel ViewModel { get; }

    public WarehouseStatementDetailPage()
    {
        ViewModel = App.Services.GetRequiredService<WarehouseDetailViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Any parameter other than a Guid, including none, skips loading.
        if (e.Parameter is Guid id) await ViewModel.LoadAsync(id);
    }

    private void OnBack(object sender, RoutedEventArgs e)
    {
        // Goes back only when the frame has history, such as after arriving from the statement
        // list.
        if (Frame.CanGoBack) Frame.GoBack();
    }

    private async void OnAddReturn(object sender, RoutedEventArgs e)
    {
        var dialog = new WarehouseReturnDialog { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        var input = dialog.GetInput();
        // Zero or negative amounts are dropped with no warning, unlike on the list page.
        if (input.Amount <= 0) return;
        await ViewModel.AddReturnAsync(input);
    }

    private async void OnDeleteReturn(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not WarehouseReturn item) return;
        var confirm = new ContentDialog
        {
            XamlRoot = this.XamlRoot,
            Title = "İadeyi sil",
            Content = "Bu iade kaydı silinsin mi?",
            PrimaryButtonText = "Sil",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close
        };
        if (await Helpers.DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary) return;
        await ViewModel.DeleteReturnAsync(item.Id);
    }

    private async void OnEditStatement(object sender, RoutedEventArgs e)
    {
        // Nothing to edit if the statement has not been loaded, for example when no Guid was
        // passed.
        if (ViewModel.Statement is null) return;
        var dialog = new WarehouseStatementEditDialog(ViewModel.Statement) { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        await ViewModel.UpdateStatementAsync(dialog.GetInput());
    }

    private async void OnAddItem(object sender, RoutedEventArgs e)
    {
        var dialog = new WarehouseItemDialog { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        await ViewModel.AddItemAsync(dialog.GetInput());
    }

    private async void OnEditItem(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not WarehouseStatementItem item) return;
        // The line dialog is opened with the existing line, and its new input is saved against the
        // same item Id.
        var dialog = new WarehouseItemDialog(item) { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        await ViewModel.UpdateItemAsync(item.Id, dialog.GetInput());
    }

    private async void OnAddPayment(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not WarehouseStatementItem item) return;
        // Read once per click; null means no return warning, so the payment dialog opens straight
        // away.
        var warning = ViewModel.PaymentReturnWarning;
        if (warning is not null)
        {
            var confirm = new ContentDialog
            {
                XamlRoot = this.XamlRoot,
                Title = "İade kontrolü",
                Content = warning,
                PrimaryButtonText = "Kontrol ettim, devam et",
                CloseButtonText = "Vazgeç",
                DefaultButton = ContentDialogButton.Close
            };
            // Cancelling the warning stops the payment before its dialog is shown.
            if (await Helpers.DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary) return;
        }
        var dialog = new SgkPaymentDialog { XamlRoot = this.XamlRoot };
        if (await Helpers.DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary) return;
        // A payment of zero or less is dropped silently.
        if (dialog.Amount <= 0) return;
        await ViewModel.AddItemPaymentAsync(item.Id, dialog.Amount, dialog.PaymentDate, dialog.Note);
    }

    private async void OnDeleteItem(object sender, RoutedEventArgs e)
    {
        // Line deletion has no confirmation step, unlike returns and statements.
        if (sender is FrameworkElement fe && fe.DataContext is WarehouseStatementItem item)
            await ViewModel.DeleteItemAsync(item.Id);
    }
}
