/*
 * Maps string tags to page types and navigates a frame that is supplied once through Initialize.
 * Until Initialize runs, every navigation returns false. An unknown tag falls back to HomePage,
 * and the result is the frame's own Navigate result.
 */
using EczaneAjandam.App.Views;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Services;

public sealed class NavigationService : INavigationService
{
    private Frame? _frame;

    private static readonly Dictionary<string, Type> Pages = new()
    {
        ["Home"] = typeof(HomePage),
        ["Patients"] = typeof(PatientsPage),
        ["Reminders"] = typeof(RemindersPage),
        ["Reminded"] = typeof(RemindedPage),
        ["Calendar"] = typeof(CalendarPage),
        ["Sgk"] = typeof(SgkPage),
        ["Warehouse"] = typeof(WarehousePage),
        ["Reports"] = typeof(ReportsPage),
        ["Users"] = typeof(UsersPage),
        ["Settings"] = typeof(SettingsPage),
    };

    public void Initialize(Frame frame) => _frame = frame;

    public bool NavigateTo(string tag, string? title = null)
    {
        if (_frame is null) return false;
        var pageType = Pages.TryGetValue(tag, out var type) ? type : typeof(HomePage);
        return _frame.Navigate(pageType);
    }
}
