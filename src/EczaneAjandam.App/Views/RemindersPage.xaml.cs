/*
 * Reminder screen code-behind: it takes its view model from the app's service container and
 * reloads it on every navigation. It also handles the per-row buttons whose DataContext is a
 * ReminderGroupVM. A reminder opens a compose dialog, renews any records printed in it, then
 * reloads the list. A separate button prints the patient's prescription list.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Extensions.DependencyInjection;
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.App.ViewModels;

namespace EczaneAjandam.App.Views;

public sealed partial class RemindersPage : Page
{
    public RemindersViewModel ViewModel { get; }

    public RemindersPage()
    {
        // The view model is created before InitializeComponent and set as DataContext, so the
        // page's bindings find it.
        ViewModel = App.Services.GetRequiredService<RemindersViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Runs on every visit, so the due groups are rebuilt each time the page is shown.
        await ViewModel.LoadAsync();
    }

    private async void OnRemind(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // Every row's button shares this handler. The row's group comes from the sender's
        // DataContext, and any other sender is ignored.
        if (sender is not FrameworkElement { DataContext: ReminderGroupVM group }) return;

        // Yazdırılabilir tarih gelmediyse hatırlatma yapılamaz.
        if (!group.CanRemind || group.EarliestDueDate is null)
        {
            var blocked = new ContentDialog
            {
                XamlRoot = XamlRoot,
                Title = "Hatırlatma yapılamaz",
                Content = "Henüz reçete yazdırılabilir tarihi gelmediği için hatırlatma yapamazsınız.",
                CloseButtonText = "Tamam"
            };
            await Helpers.DialogHelper.ShowSafeAsync(blocked);
            return;
        }

        var dialog = new WhatsAppComposeDialog { XamlRoot = XamlRoot };
        // EarliestDueDate.Value is non-null here because the guard above returns when it is null.
        await dialog.InitAsync(group.PatientId, group.EarliestDueDate.Value, group.DueRecordIds);
        await Helpers.DialogHelper.ShowSafeAsync(dialog);

        // Hatırlatma sırasında yazdırılan kayıtları yeniler.
        if (dialog.Printed && dialog.PrintedRecordIds.Count > 0)
            await RenewPrintedAsync(dialog.PrintedRecordIds);

        // The reload runs whether or not anything was printed or renewed, so the list reflects
        // whatever happened in the dialog.
        await ViewModel.LoadAsync();
    }

    private async System.Threading.Tasks.Task RenewPrintedAsync(System.Collections.Generic.IReadOnlyList<System.Guid> recordIds)
        => await RenewFlow.RunAsync(recordIds, XamlRoot);

    // Hastanın reçetelerini liste olarak yazdırır.
    private async void OnPrintPatientList(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { DataContext: ReminderGroupVM group }) return;
        // The row's group supplies the patient's id and full name for the printed list.
        await PatientListPrint.RunAsync(group.PatientId, group.PatientFullName, XamlRoot);
    }
}
