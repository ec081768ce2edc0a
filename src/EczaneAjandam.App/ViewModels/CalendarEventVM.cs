/*
 * Wraps calendar events for display, mapping each event type to a label and a theme brush once at
 * construction.
 */
namespace EczaneAjandam.App.ViewModels;

public sealed class CalendarEventVM
{
    public CalendarEventVM(Application.Calendar.CalendarEvent e)
    {
        Title = e.Title;
        Subtitle = e.Subtitle;
        (TypeText, AccentBrush) = e.Type switch
        {
            Application.Calendar.CalendarEventType.Ilac => ("İlaç hatırlatma", Theme.Brush("BrandGreenBrush")),
            Application.Calendar.CalendarEventType.Sgk => ("SGK", Theme.Brush("AccentBlueBrush")),
            Application.Calendar.CalendarEventType.Depo => ("Depo ödemesi", Theme.Brush("AccentOrangeBrush")),
            _ => ("Ajanda", Theme.Brush("TextMutedBrush"))
        };
    }

    public string Title { get; }
    public string? Subtitle { get; }
    public string TypeText { get; }
    public Microsoft.UI.Xaml.Media.Brush AccentBrush { get; }
}
