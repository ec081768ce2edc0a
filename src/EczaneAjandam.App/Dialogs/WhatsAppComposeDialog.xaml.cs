/*
 * Hosts the WhatsApp reminder composer for one patient and date. The view model comes from the
 * app's service container, and the caller must await InitAsync to fill it. Each outcome button
 * records its status through the view model and closes the dialog; "İlaçlar yazdırıldı" also sets
 * Printed and PrintedRecordIds, which the caller reads after closing to run the renew flow.
 */
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Domain.Enums;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class WhatsAppComposeDialog : ContentDialog
{
    public WhatsAppComposeViewModel ViewModel { get; }

    public bool Printed { get; private set; }
    public IReadOnlyList<Guid> PrintedRecordIds { get; private set; } = Array.Empty<Guid>();

    public WhatsAppComposeDialog()
    {
        ViewModel = App.Services.GetRequiredService<WhatsAppComposeViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    public Task InitAsync(Guid patientId, DateOnly date, IReadOnlyList<Guid>? preselectRecordIds)
        => ViewModel.InitializeAsync(patientId, date, preselectRecordIds);

    /// <summary>
    /// The button's Tag names the ReminderStatus member it records.
    /// </summary>
    private async void OnResult(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { Tag: string tag }) return;
        var status = Enum.Parse<ReminderStatus>(tag);
        await ViewModel.ApplyResultAsync(status);
        if (status == ReminderStatus.IlacYazdirildi)
        {
            Printed = true;
            PrintedRecordIds = ViewModel.SelectedRecordIds;
        }

        Hide();
    }
}
