/*
 * Case-insensitive search under Turkish casing, so "ismail" finds "İsmail" and "IŞIK" finds "ışık".
 */
using System.Globalization;

namespace EczaneAjandam.Core.Text;

public static class SearchText
{
    private static readonly CultureInfo Turkish = CultureInfo.GetCultureInfo("tr-TR");

    public static bool ContainsSearch(this string? text, string? term)
    {
        if (string.IsNullOrWhiteSpace(term)) return true;
        if (string.IsNullOrEmpty(text)) return false;
        return Turkish.CompareInfo.IndexOf(text, term.Trim(), CompareOptions.IgnoreCase) >= 0;
    }
}
