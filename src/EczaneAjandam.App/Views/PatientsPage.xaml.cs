/*
 * Code-behind for the patient list. It resolves PatientsViewModel from the service container and
 * reloads the whole list on every navigation to the page and after an add or edit dialog closes
 * with Primary. Before editing, it fetches the stored patient through IPatientService instead of
 * using the card's copy. Deletion asks for confirmation first. Both the item click and the card
 * button open PatientDetailPage, passing only the patient's Guid, which is the parameter that page
 * acts on.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class PatientsPage : Page
{
    public PatientsViewModel ViewModel { get; }

    public PatientsPage()
    {
        ViewModel = App.Services.GetRequiredService<PatientsViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    /// <summary>
    /// Reloading on every navigation means that returning from PatientDetailPage through GoBack
    /// shows the changes made there.
    /// </summary>
    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
    }

    private async void OnAddPatient(object sender, RoutedEventArgs e)
    {
        // The dialog receives null here, whereas editing passes a loaded patient.
        var dialog = new PatientEditDialog(null) { XamlRoot = XamlRoot };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        if (result == ContentDialogResult.Primary)
        {
            await ViewModel.LoadAsync();
        }
    }

    // Düzenlemeye girerken tam kaydı oku; bulunamazsa karttaki kayıt kullanılır.
    private async void OnEditPatient(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not Patient card) return;
        var patient = await GetPatientWithDetailsAsync(card);
        var dialog = new PatientEditDialog(patient) { XamlRoot = XamlRoot };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        if (result == ContentDialogResult.Primary)
        {
            await ViewModel.LoadAsync();
        }
    }

    private static async Task<Patient> GetPatientWithDetailsAsync(Patient patient)
    {
        // The service is resolved from the root provider on each call instead of being held by the
        // page.
        var svc = App.Services.GetRequiredService<IPatientService>();
        return await svc.GetAsync(patient.Id) ?? patient;
    }

    private async void OnDeletePatient(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement fe || fe.DataContext is not Patient patient) return;

        // Close is the default button, so pressing Enter cancels the move to the trash.
        var confirm = new ContentDialog
        {
            XamlRoot = XamlRoot,
            Title = "Hastayı sil",
            Content = $"'{patient.FullName}' çöp kutusuna taşınsın mı?",
            PrimaryButtonText = "Sil",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Close,
        };
        var result = await DialogHelper.ShowSafeAsync(confirm);
        if (result == ContentDialogResult.Primary)
        {
            // Only a Primary result reaches the view model; Close or Escape leaves the patient
            // untouched.
            await ViewModel.DeleteAsync(patient.Id);
        }
    }

    /// <summary>
    /// This handler and OnPatientCard both navigate with the bare Guid, which
    /// PatientDetailPage.OnNavigatedTo expects.
    /// </summary>
    private void OnPatientClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is not Patient patient) return;
        Frame.Navigate(typeof(PatientDetailPage), patient.Id);
    }

    private void OnPatientCard(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe && fe.DataContext is Patient patient)
        {
            Frame.Navigate(typeof(PatientDetailPage), patient.Id);
        }
    }
}
