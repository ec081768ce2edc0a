// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using System.Globalization;
using PdfSharp.Drawing;

namespace QuestPDF.Infrastructure;

public enum LicenseType
{
    Community,
}

/// <summary>A slot in the layout tree that one element can be put into.</summary>
public interface IContainer
{
}

/// <summary>A colour written as "#RRGGBB" or "#AARRGGBB"; strings convert to it implicitly.</summary>
public readonly struct Color
{
    private readonly string? _hex;

    private Color(string hex) => _hex = hex;

    public static implicit operator Color(string hex) => new(hex);

    internal XColor ToXColor()
    {
        var hex = (_hex ?? "#000000").TrimStart('#');
        var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        if (hex.Length == 6)
            value |= 0xFF000000;
        return XColor.FromArgb((int)value);
    }
}

/// <summary>Font size, weight and colour; unset values fall back to the page's default style.</summary>
public sealed class TextStyle
{
    internal float? Size { get; private init; }
    internal bool? IsBold { get; private init; }
    internal Color? Color { get; private init; }

    internal static TextStyle Empty { get; } = new();

    public TextStyle FontSize(float size) => new() { Size = size, IsBold = IsBold, Color = Color };

    internal TextStyle Bold() => new() { Size = Size, IsBold = true, Color = Color };

    internal TextStyle FontColor(Color color) => new() { Size = Size, IsBold = IsBold, Color = color };

    /// <summary>This style with every unset value taken from <paramref name="fallback"/>.</summary>
    internal TextStyle Over(TextStyle fallback) => new()
    {
        Size = Size ?? fallback.Size,
        IsBold = IsBold ?? fallback.IsBold,
        Color = Color ?? fallback.Color,
    };
}
