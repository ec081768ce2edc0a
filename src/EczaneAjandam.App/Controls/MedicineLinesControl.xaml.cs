/*
 * Keeps an observable list of medicine lines, each a name with a quantity of at least 1, and shows
 * it in the list. Lines come either from the search and quantity boxes or from a saved
 * comma-separated summary passed to Load. Summary and TotalQuantity turn the list back into text
 * and a count. Any change to the list updates the empty-state label.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using EczaneAjandam.Application.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Controls;

public sealed partial class MedicineLinesControl : UserControl
{
    /// <summary>
    /// A lazy name followed by a trailing "x" and digits, so "Aspirin x3" gives name "Aspirin" and
    /// quantity 3, the same form Display writes.
    /// </summary>
    private static readonly Regex LinePattern = new(
        @"^(?<name>.+?)\s*x(?<qty>\d+)$",
        RegexOptions.Compiled);

    public ObservableCollection<MedicineLine> Lines { get; } = [];

    public MedicineLinesControl()
    {
        this.InitializeComponent();
        LinesList.ItemsSource = Lines;
        // Every add, remove or clear updates the empty label, so no other code has to refresh it.
        Lines.CollectionChanged += (_, _) => RefreshEmptyState();
        RefreshEmptyState();
    }

    /// <summary>
    /// Null rather than empty text when there are no lines; lines (A,2) and (B,1) give "A x2, B
    /// x1".
    /// </summary>
    public string? Summary => Lines.Count == 0
        ? null
        : string.Join(", ", Lines.Select(l => l.Display));

    /// <summary>
    /// Never below 1, even with no lines; quantities 2 and 3 give 5.
    /// </summary>
    public int TotalQuantity => Lines.Count == 0
        ? 1
        : Math.Max(1, Lines.Sum(l => l.Quantity));

    public void Load(string? summary, int fallbackQuantity)
    {
        // Clears first, so a blank summary leaves the list empty.
        Lines.Clear();
        if (string.IsNullOrWhiteSpace(summary))
        {
            return;
        }

        var parts = summary.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (var part in parts)
        {
            var match = LinePattern.Match(part);
            // TryParse fails when the digits overflow int, which sends the whole part to the
            // fallback branch.
            if (match.Success && int.TryParse(match.Groups["qty"].Value, out var qty))
            {
                Lines.Add(new MedicineLine(match.Groups["name"].Value.Trim(), qty));
            }
            else
            {
                // A part without a quantity suffix keeps its full text as the name, and the
                // fallback applies only when it is the only part: "Parol" with fallback 4 gives
                // Parol x4.
                Lines.Add(new MedicineLine(part, parts.Length == 1 ? Math.Max(1, fallbackQuantity) : 1));
            }
        }
    }

    private void RefreshEmptyState() =>
        EmptyText.Visibility = Lines.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

    private void OnAddLine(object sender, RoutedEventArgs e)
    {
        var name = MedicineSearchBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        // Blank, non-numeric, zero or negative input becomes 1.
        var qty = int.TryParse(QuantityBox.Text, out var parsed) && parsed > 0 ? parsed : 1;
        Lines.Add(new MedicineLine(name, qty));

        MedicineSearchBox.Text = string.Empty;
        MedicineSearchBox.ItemsSource = null;
        QuantityBox.Text = "1";
    }

    private void OnRemoveLine(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe && fe.DataContext is MedicineLine line)
        {
            Lines.Remove(line);
        }
    }

    private async void OnMedicineTextChanged(
        AutoSuggestBox sender,
        AutoSuggestBoxTextChangedEventArgs args)
    {
        // Ignores text set by code, such as a chosen suggestion or the reset after adding.
        if (args.Reason != AutoSuggestionBoxTextChangeReason.UserInput)
        {
            return;
        }

        var query = sender.Text?.Trim();
        // Fewer than two characters clears the suggestions without querying the catalog.
        if (string.IsNullOrWhiteSpace(query) || query.Length < 2)
        {
            sender.ItemsSource = null;
            return;
        }

        // Each keystroke gets a new scope, which is disposed only when the awaited search of up to
        // 15 results returns.
        using var scope = App.Services.CreateScope();
        var catalog = scope.ServiceProvider.GetRequiredService<IMedicineCatalogService>();
        var suggestions = await catalog.SearchAsync(query, 15);
        // Text changed while the search ran (later typing, or the reset after adding a line) makes
        // these suggestions stale.
        if (sender.Text?.Trim() == query)
        {
            sender.ItemsSource = suggestions;
        }
    }

    private void OnMedicineChosen(
        AutoSuggestBox sender,
        AutoSuggestBoxSuggestionChosenEventArgs args)
    {
        if (args.SelectedItem is MedicineSuggestion item)
        {
            sender.Text = item.Name;
        }
    }

    private void OnMedicineQuerySubmitted(
        AutoSuggestBox sender,
        AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        if (args.ChosenSuggestion is MedicineSuggestion item)
        {
            sender.Text = item.Name;
        }

        // Enter or a chosen suggestion adds the line just as the Add button does.
        OnAddLine(sender, new RoutedEventArgs());
    }
}

public sealed class MedicineLine
{
    public MedicineLine(string name, int quantity)
    {
        Name = name;
        Quantity = quantity <= 0 ? 1 : quantity;
    }

    public string Name { get; }

    public int Quantity { get; }

    public string Display => $"{Name} x{Quantity}";
}
