/*
 * Declares page navigation over a Frame, selecting pages by tag with an optional title.
 */
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Services;

public interface INavigationService
{
    void Initialize(Frame frame);

    bool NavigateTo(string tag, string? title = null);
}
