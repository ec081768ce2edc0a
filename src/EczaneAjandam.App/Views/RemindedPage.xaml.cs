/*
 * Code-behind for the list of patients who have already been reminded, with one ReminderGroupVM
 * per patient. Remind-again reopens the WhatsApp compose dialog for the group's earliest due date
 * and its due record ids. Marking as printed stores an IlacYazdirildi result through
 * IReminderActionService inside its own DI scope. Both paths hand the printed record ids to the
 * shared RenewFlow and then reload the list, so groups that have been handled drop out.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class RemindedPage : Page
{
    public RemindedViewModel ViewModel { get; }

    public RemindedPage()
    {
        ViewModel = App.Services.GetRequiredService<RemindedViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
    }

    private async void OnRemindAgain(object sender, RoutedEventArgs e)
    {
        // A group with no earliest due date cannot be reminded, so the click is ignored.
        if (sender is not FrameworkElement fe || fe.DataContext is not ReminderGroupVM group ||
            group.EarliestDueDate is null) return;

        var dialog = new WhatsAppComposeDialog { XamlRoot = XamlRoot };
        // The group's due record ids are passed here, where PatientDetailPage passes null.
        await dialog.InitAsync(group.PatientId, group.EarliestDueDate.Value, group.DueRecordIds);
        await DialogHelper.ShowSafeAsync(dialog);

        // Hatırlatılanlardan biri de yazdırılmış olabilir — burası için de geçerli.
        if (dialog.Printed && dialog.PrintedRecordIds.Count > 0)
        {
            // This is reached only when the dialog reported printing and returned at least one
            // record id.
            await RenewPrintedAsync(dialog.PrintedRecordIds);
        }

        await ViewModel.LoadAsync();
    }

    // "İlaçlar yazdırıldı" → aksiyon listeden düşer.
    private async void OnPrinted(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not ReminderGroupVM group) return;

        // Unlike the delete confirmations, Primary is the default button, so pressing Enter
        // confirms the marking.
        var confirm = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "İlaçlar yazdırıldı",
            Content = $"'{group.PatientFullName}' hastasının hatırlatılan ilaçları yazdırıldı olarak işaretlenecek ve listeden düşecek. Devam edilsin mi?",
            PrimaryButtonText = "İşaretle",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Primary,
        };
        if (await DialogHelper.ShowSafeAsync(confirm) != ContentDialogResult.Primary) return;

        // A fresh scope supplies the service's scoped dependencies, and they are disposed when the
        // using block ends, before renewal starts.
        using (var scope = App.Services.CreateScope())
        {
            var svc = scope.ServiceProvider.GetRequiredService<EczaneAjandam.Application.WhatsApp.IReminderActionService>();
            // The request carries the patient, all of the group's due record ids, the IlacYazdirildi
            // status and the primary phone; the remaining fields are null.
            await svc.ApplyResultAsync(new EczaneAjandam.Application.WhatsApp.ReminderActionRequest(
                group.PatientId, group.DueRecordIds, EczaneAjandam.Domain.Enums.ReminderStatus.IlacYazdirildi,
                null, group.PrimaryPhone, null, null));
        }

        // All of the group's due records go to renewal, not a subset picked in a dialog.
        await RenewPrintedAsync(group.DueRecordIds);
        // Reloading after both steps drops the marked group from the list.
        await ViewModel.LoadAsync();
    }

    private Task RenewPrintedAsync(IReadOnlyList<Guid> recordIds) => RenewFlow.RunAsync(recordIds, XamlRoot);

    private async void OnPrintPatientList(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not ReminderGroupVM group) return;
        // Printing uses the group's own patient id and name, so the patient does not have to be
        // loaded first.
        await PatientListPrint.RunAsync(group.PatientId, group.PatientFullName, XamlRoot);
    }
}
