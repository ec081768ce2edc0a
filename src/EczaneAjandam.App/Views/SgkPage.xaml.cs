/*
 * Code-behind for the social-security invoice list: it takes SgkViewModel from the service
 * container, reloads it on every navigation, and turns row buttons into view-model calls keyed by
 * invoice Id. Row handlers find their invoice through the clicked element's DataContext and ignore
 * clicks from any other context. Payments and deletions pass through a dialog first, and only a
 * Primary result leads to a change.
 */
using System.Threading.Tasks;
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class SgkPage : Page
{
    public SgkViewModel ViewModel { get; }

    public SgkPage()
    {
        ViewModel = App.Services.GetRequiredService<SgkViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
    }

    private async void OnManageGroups(object sender, RoutedEventArgs e)
    {
        // InitAsync is awaited before the dialog is shown, so its data is ready when it opens, and
        // the list reloads whatever the dialog returns.
        var dialog = new SgkGroupsDialog { XamlRoot = XamlRoot };
        await dialog.InitAsync();
        await DialogHelper.ShowSafeAsync(dialog);

        // Yönetimde yapılan ekle/sil/yeniden adlandır anlık yansısın.
        await ViewModel.LoadAsync();
    }

    private async void OnAddPayment(object sender, RoutedEventArgs e)
    {
        // The button's DataContext is the row's SgkInvoice, and any other context ends the
        // handler.
        if (sender is not FrameworkElement { DataContext: SgkInvoice invoice })
        {
            return;
        }

        var dialog = new SgkPaymentDialog { XamlRoot = XamlRoot };

        if (await DialogHelper.ShowSafeAsync(dialog) != ContentDialogResult.Primary)
        {
            return;
        }

        // This is checked after the dialog closes: an amount of 0 or -50 shows a message and
        // records nothing.
        if (dialog.Amount <= 0)
        {
            await ShowInfoAsync("Ödeme tutarı 0'dan büyük olmalıdır.");
            return;
        }

        await ViewModel.AddPaymentAsync(invoice.Id, dialog.Amount, dialog.PaymentDate, dialog.Note);
    }

    private async void OnToggleKatilim(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: SgkInvoice invoice })
        {
            // Sends the opposite of the row's current KatilimPayiPaid, so false becomes true and
            // each click flips the flag.
            await ViewModel.ToggleKatilimAsync(invoice.Id, !invoice.KatilimPayiPaid);
        }
    }

    private async void OnDeleteInvoice(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { DataContext: SgkInvoice invoice })
        {
            return;
        }

        var confirm = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "Faturayı sil",
            Content = "Bu SGK faturası çöp kutusuna taşınsın mı?",
            PrimaryButtonText = "Sil",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close
        };

        // Only an explicit Primary click deletes, and Close stays the default button.
        if (await DialogHelper.ShowSafeAsync(confirm) == ContentDialogResult.Primary)
        {
            await ViewModel.DeleteInvoiceAsync(invoice.Id);
        }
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
