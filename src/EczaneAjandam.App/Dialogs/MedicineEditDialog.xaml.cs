/*
 * This is the code-behind of the medicine add/edit dialog. Each constructor takes a
 * MedicineEditViewModel from the app's service container and prepares it either for a new record
 * of a patient or for editing an existing record. Then it loads the XAML and binds to the view
 * model. Typed text runs the view model's catalog search, and a picked or submitted suggestion
 * fills the view model. The primary button saves through the view model and holds the dialog open
 * until saving ends.
 */
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Domain.Entities;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class MedicineEditDialog : ContentDialog
{
    public MedicineEditDialog(Guid patientId)
    {
        ViewModel = App.Services.GetRequiredService<MedicineEditViewModel>();
        // The view model is prepared before the XAML loads, and DataContext is set afterwards, so
        // bindings first read an already initialized view model.
        ViewModel.Initialize(patientId);
        InitializeComponent();
        DataContext = ViewModel;
    }

    public MedicineEditDialog(PatientMedicineRecord record)
    {
        ViewModel = App.Services.GetRequiredService<MedicineEditViewModel>();
        ViewModel.LoadForEdit(record);
        InitializeComponent();
        DataContext = ViewModel;
    }

    public MedicineEditViewModel ViewModel { get; }

    private async void OnMedicineTextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Sadece kullanıcı yazarken sorgulamak için
        if (args.Reason != AutoSuggestionBoxTextChangeReason.UserInput)
            return;

        var text = sender.Text?.Trim();

        // Trimmed text under two characters, for example " a ", clears the suggestion list instead
        // of searching.
        if (string.IsNullOrWhiteSpace(text) || text.Length < 2)
        {
            sender.ItemsSource = null;
            return;
        }

        try
        {
            var suggestions = await ViewModel.SearchCatalogAsync(text);
            // Suggestions of a text that has changed meanwhile are stale.
            if (sender.Text?.Trim() == text)
                sender.ItemsSource = suggestions;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "İlaç kataloğu aranamadı.");
        }
    }

    private void OnSuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
    {
        if (args.SelectedItem is MedicineSuggestion suggestion)
            ViewModel.ApplySuggestion(suggestion);
    }

    private void OnQuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        // Enter'a bastığında veya önerilerden seçtiğinde tetiklenir
        if (args.ChosenSuggestion is MedicineSuggestion chosen)
            ViewModel.ApplySuggestion(chosen);
        else if (!string.IsNullOrWhiteSpace(args.QueryText))
            ViewModel.MedicineName = args.QueryText;
    }

    // Kayıt diyalog kapanmadan yapılır; başarısızsa diyalog açık kalır.
    private async void OnPrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The deferral keeps the dialog open while SaveAsync runs. Complete in finally lets it
        // close, or keeps it open when Cancel was set.
        var deferral = args.GetDeferral();
        try
        {
            var success = await ViewModel.SaveAsync();
            if (!success)
                args.Cancel = true;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "İlaç kaydı kaydedilemedi.");
            ViewModel.ErrorMessage = $"Kayıt sırasında beklenmeyen bir hata oluştu: {ex.Message}";
            args.Cancel = true;
        }
        finally
        {
            deferral.Complete();
        }
    }
}
