/*
 * Code-behind for the home page: it takes HomeViewModel from the service container, loads the
 * dashboard figures, today's reminders and the upcoming payments on every navigation, and opens
 * the page named by a shortcut button's Tag through the navigation service.
 */
using EczaneAjandam.App.Services;
using EczaneAjandam.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace EczaneAjandam.App.Views;

public sealed partial class HomePage : Page
{
    public HomeViewModel ViewModel { get; }

    public HomePage()
    {
        ViewModel = App.Services.GetRequiredService<HomeViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await ViewModel.LoadAsync();
    }

    // Kısayol düğmeleri: Tag, NavigationService'teki sayfa etiketidir (Patients, Reminders, ...).
    private void OnOpenPage(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: string tag })
            App.Services.GetRequiredService<INavigationService>().NavigateTo(tag);
    }
}
