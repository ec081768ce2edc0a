/*
 * Formats dates as dd.MM.yyyy, parses loosely typed date text, and turns a day difference into a
 * short Turkish phrase.
 */
using System.Globalization;

namespace EczaneAjandam.App.Helpers;

/// <summary>Tarih yardımcıları (gg.aa.yyyy).</summary>
public static class DateText
{
    private static readonly CultureInfo Tr = new("tr-TR");
    private static readonly string[] Formats = { "dd.MM.yyyy", "d.M.yyyy", "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy" };

    public static string Today() => DateTime.Now.ToString("dd.MM.yyyy");

    public static string Format(DateOnly? date) => date?.ToString("dd.MM.yyyy") ?? string.Empty;

    /// <summary>
    /// Positive values are days left and negative values are days past, shown without a sign: 3
    /// gives "3 gün kaldı" and -2 gives "2 gün geçti".
    /// </summary>
    public static string RemainingText(int daysDiff) => daysDiff switch
    {
        0 => "bugün",
        > 0 => $"{daysDiff} gün kaldı",
        _ => $"{-daysDiff} gün geçti",
    };

    /// <summary>Metni DateOnly'e çevirir (dd.MM.yyyy); geçersizse null.</summary>
    public static DateOnly? Parse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var t = text.Trim();
        // The exact formats accept dots, slashes or dashes, with or without leading zeros on day
        // and month.
        if (DateOnly.TryParseExact(t, Formats, Tr, DateTimeStyles.None, out var d)) return d;
        // Text that none of the exact formats accepts gets a general tr-TR parse before the method
        // gives up and returns null.
        if (DateOnly.TryParse(t, Tr, DateTimeStyles.None, out var d2)) return d2;
        return null;
    }
}
