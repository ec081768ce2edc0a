/*
 * Shared add/edit patient form. The view model is resolved from the root service provider, loaded
 * with the existing patient when editing, and set as DataContext so the XAML bindings to
 * Relatives, Phones and ErrorMessage resolve. The primary button awaits SaveAsync and keeps the
 * dialog open on a false result or an exception. The remove buttons inside the item templates find
 * their row through their own DataContext.
 */
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using Serilog;

namespace EczaneAjandam.App.Dialogs;

/// <summary>Ekle/düzenle ortak hasta formu (ContentDialog). Kayıt başarısızsa dialog kapanmasını iptal eder.</summary>
public sealed partial class PatientEditDialog : ContentDialog
{
    public PatientEditViewModel ViewModel { get; }

    public PatientEditDialog(Patient? existing = null)
    {
        ViewModel = App.Services.GetRequiredService<PatientEditViewModel>();
        if (existing is not null)
        {
            // Loading happens before InitializeComponent and DataContext, so the bindings see the
            // edited values on first evaluation.
            ViewModel.LoadForEdit(existing);
        }

        InitializeComponent();
        DataContext = ViewModel;
    }

    private async void OnPrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        var deferral = args.GetDeferral();
        try
        {
            var ok = await ViewModel.SaveAsync();
            if (!ok)
            {
                // A false result keeps the dialog open. Showing the reason is left to the view
                // model.
                args.Cancel = true;
            }
        }
        catch (Exception ex)
        {
            // Dialog'un sessizce kapanıp verinin kaybolmasını engellemek için son bir güvenlik ağı.
            Log.Error(ex, "Hasta kaydedilemedi.");
            // ErrorMessage is bound to the red TextBlock, so the message appears inside the
            // still-open dialog.
            ViewModel.ErrorMessage = "Kayıt sırasında beklenmeyen bir hata oluştu: " + ex.Message;
            args.Cancel = true;
        }
        finally
        {
            deferral.Complete();
        }
    }

    private void OnRemovePhone(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        // Inside the template, the button's DataContext is the list item. Anything else is
        // ignored.
        if ((sender as Microsoft.UI.Xaml.FrameworkElement)?.DataContext is PhoneItemVM p)
        {
            ViewModel.Phones.Remove(p);
        }
    }

    private void OnRemoveRelative(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        if ((sender as Microsoft.UI.Xaml.FrameworkElement)?.DataContext is RelativeItemVM r)
        {
            ViewModel.Relatives.Remove(r);
        }
    }
}
