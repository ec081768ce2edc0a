/*
 * Fills a message template's {Placeholder} fields from the given values; a placeholder with no
 * value is left as it is.
 */
using System.Text.RegularExpressions;

namespace EczaneAjandam.Core.WhatsApp;

public static partial class MessageTemplateRenderer
{
    public static string Render(string? body, IReadOnlyDictionary<string, string> values)
        => Placeholder().Replace(body ?? "", m => values.TryGetValue(m.Groups[1].Value, out var v) ? v : m.Value);

    [GeneratedRegex(@"\{(\w+)\}")]
    private static partial Regex Placeholder();
}
