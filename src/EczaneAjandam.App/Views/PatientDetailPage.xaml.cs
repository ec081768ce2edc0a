/*
 * Code-behind for the single-patient screen. It takes its view model from the app's service
 * container and loads the patient whose Guid arrives as the navigation parameter. Row buttons find
 * their medicine record through the clicked element's DataContext and open a dialog through
 * DialogHelper.ShowSafeAsync. Only a Primary result calls back into the view model to reload,
 * renew or delete. WhatsApp reminders are gated on the record's final due date, and any records
 * the compose dialog reports as printed go through the shared RenewFlow before the medicine list
 * is reloaded.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class PatientDetailPage : Page
{
    public PatientDetailViewModel ViewModel { get; }

    public PatientDetailPage()
    {
        // The view model is assigned before InitializeComponent, so bindings that read ViewModel
        // find it already set.
        ViewModel = App.Services.GetRequiredService<PatientDetailViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Any other parameter, including null, leaves the view model unloaded.
        if (e.Parameter is Guid patientId)
        {
            await ViewModel.LoadAsync(patientId);
        }
    }

    private void OnBack(object sender, RoutedEventArgs e)
    {
        if (Frame.CanGoBack) Frame.GoBack();
    }

    private async void OnAddMedicine(object sender, RoutedEventArgs e)
    {
        // The dialog gets only the patient id here, whereas OnEditMedicine passes the existing
        // record.
        var dialog = new MedicineEditDialog(ViewModel.PatientId) { XamlRoot = XamlRoot };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        if (result == ContentDialogResult.Primary)
        {
            await ViewModel.LoadMedicinesAsync();
        }
    }

    private async void OnWhatsApp(object sender, RoutedEventArgs e)
    {
        // Every row shares this handler, so the record comes from the sender's DataContext, and a
        // click from anything else is ignored.
        if (sender is not FrameworkElement fe || fe.DataContext is not PatientMedicineRecord record) return;

        // Reminding is allowed only from the final due date onward: if FinalDueDate is tomorrow,
        // the warning is shown, and if it is today or earlier, the compose dialog opens. A record
        // without a due date is always blocked.
        var today = DateOnly.FromDateTime(DateTime.Now);
        if (record.FinalDueDate is null || today < record.FinalDueDate.Value)
        {
            var notYet = new ContentDialog
            {
                XamlRoot = XamlRoot,
                Title = "Hatırlatma yapılamaz",
                Content = "Henüz reçete yazdırılabilir tarihi gelmediği için hatırlatma yapamazsınız.",
                CloseButtonText = "Tamam",
            };
            await DialogHelper.ShowSafeAsync(notYet);
            return;
        }

        var dialog = new WhatsAppComposeDialog { XamlRoot = XamlRoot };
        // The guard above has already returned when FinalDueDate is null, so .Value cannot throw
        // here.
        await dialog.InitAsync(record.PatientId, record.FinalDueDate.Value, null);
        await DialogHelper.ShowSafeAsync(dialog);

        // Printed and PrintedRecordIds are read after the dialog has closed. Renewal runs before
        // the reload, and the reload happens whether or not anything was printed.
        if (dialog.Printed)
        {
            await RenewPrintedAsync(dialog.PrintedRecordIds);
        }

        await ViewModel.LoadMedicinesAsync();
    }

    private Task RenewPrintedAsync(IReadOnlyList<Guid> recordIds) => RenewFlow.RunAsync(recordIds, XamlRoot);


    private async void OnPrintPatientList(object sender, RoutedEventArgs e)
    {
        // Nothing prints until LoadAsync has set Patient.
        if (ViewModel.Patient is null) return;
        await PatientListPrint.RunAsync(ViewModel.Patient.Id, ViewModel.Patient.FullName, XamlRoot);
    }

    private async void OnRenewMedicine(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not PatientMedicineRecord record) return;
        var dialog = new RenewMedicineDialog(record) { XamlRoot = XamlRoot };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        if (result == ContentDialogResult.Primary)
        {
            // The new given date, end date and quantity are read from the dialog after it closes
            // and are sent together with the record id.
            await ViewModel.RenewAsync(record.Id, dialog.NewGivenDate, dialog.NewEndDate, dialog.NewQuantity);
        }
    }

    private async void OnEditMedicine(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not PatientMedicineRecord record) return;
        var dialog = new MedicineEditDialog(record) { XamlRoot = XamlRoot };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        if (result == ContentDialogResult.Primary)
        {
            await ViewModel.LoadMedicinesAsync();
        }
    }

    private async void OnDeleteMedicine(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not PatientMedicineRecord record) return;

        // Close is the default button, so pressing Enter cancels instead of moving the record to
        // the trash.
        var confirm = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "İlaç kaydını sil",
            Content = $"'{record.MedicineName}' kaydı çöp kutusuna taşınsın mı?",
            PrimaryButtonText = "Sil",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close,
        };
        var result = await DialogHelper.ShowSafeAsync(confirm);
        if (result == ContentDialogResult.Primary)
        {
            await ViewModel.DeleteMedicineAsync(record.Id);
        }
    }
}
