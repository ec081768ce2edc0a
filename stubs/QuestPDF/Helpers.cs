// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers;

/// <summary>A page size in points (1/72 inch).</summary>
public sealed class PageSize
{
    internal PageSize(float width, float height)
    {
        Width = width;
        Height = height;
    }

    internal float Width { get; }
    internal float Height { get; }
}

public static class PageSizes
{
    /// <summary>210 × 297 mm.</summary>
    public static PageSize A4 { get; } = new(595.28f, 841.89f);
}

/// <summary>The named colours ReportService uses (Material Design palette values).</summary>
public static class Colors
{
    public static Color White { get; } = "#FFFFFF";

    public static class Grey
    {
        public static Color Lighten4 { get; } = "#F5F5F5";
        public static Color Lighten3 { get; } = "#EEEEEE";
        public static Color Lighten2 { get; } = "#E0E0E0";
        public static Color Lighten1 { get; } = "#BDBDBD";
        public static Color Medium { get; } = "#9E9E9E";
        public static Color Darken1 { get; } = "#757575";
        public static Color Darken2 { get; } = "#616161";
    }
}
