/*
 * Reads money typed the Turkish way: "1.234,50" is 1234.50; a lone dot ("12.5") is read as the
 * decimal mark. Empty or unreadable text is 0.
 */
using System.Globalization;

namespace EczaneAjandam.Core.Text;

public static class MoneyText
{
    private static readonly CultureInfo Turkish = CultureInfo.GetCultureInfo("tr-TR");

    public static decimal Parse(string? text)
    {
        var s = (text ?? "").Replace("₺", "").Replace("TL", "", StringComparison.OrdinalIgnoreCase).Replace(" ", "").Trim();
        if (s.Length == 0) return 0m;
        if (!s.Contains(',') && s.Count(c => c == '.') == 1 && s.Length - s.IndexOf('.') - 1 != 3)
            s = s.Replace('.', ',');
        return decimal.TryParse(s, NumberStyles.Number, Turkish, out var value) ? value : 0m;
    }
}
