// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Drawing;

internal enum SpanKind { Text, PageNumber, TotalPages }

internal sealed class Span(SpanKind kind, string text)
{
    public SpanKind Kind { get; } = kind;
    public TextStyle Style { get; set; } = TextStyle.Empty;

    public string Resolve(RenderContext ctx) => Kind switch
    {
        SpanKind.PageNumber => ctx.PageNumber.ToString(),
        SpanKind.TotalPages => ctx.TotalPages.ToString(),
        _ => text,
    };
}

/// <summary>
/// A paragraph of styled spans, wrapped at spaces into lines. Each line is drawn as one string per
/// span piece, so a PDF text reader gets the words back in order with their spaces.
/// </summary>
internal sealed partial class Text : Element
{
    private const float DefaultFontSize = 12;

    public List<Span> Spans { get; } = [];

    public override float Measure(RenderContext ctx, float width) => Layout(ctx, width).Sum(l => l.Height);

    public override float MeasureWidth(RenderContext ctx, float width) =>
        Layout(ctx, width).Max(l => l.Runs.Sum(r => r.Width));

    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        foreach (var line in Layout(ctx, width))
        {
            var runX = x;
            foreach (var run in line.Runs)
            {
                ctx.Graphics.DrawString(run.Text, run.Font, new XSolidBrush(run.Color), runX, y + line.Ascent, XStringFormats.BaseLineLeft);
                runX += run.Width;
            }
            y += line.Height;
        }
    }

    private sealed record Run(string Text, XFont Font, XColor Color, float Width);

    private sealed class TextLine
    {
        public List<Run> Runs { get; } = [];
        public float Height { get; set; }
        public float Ascent { get; set; }
    }

    private List<TextLine> Layout(RenderContext ctx, float width)
    {
        var lines = new List<TextLine> { new() };
        foreach (var span in Spans)
        {
            var style = span.Style.Over(ctx.DefaultStyle);
            var font = FontResolver.GetFont(style.Size ?? DefaultFontSize, style.IsBold ?? false);
            var color = (style.Color ?? "#000000").ToXColor();
            Grow(lines[^1], font);

            foreach (var word in Words().Matches(span.Resolve(ctx)).Select(m => m.Value))
            {
                var wordWidth = TextWidth(ctx, word, font);
                var line = lines[^1];
                var used = line.Runs.Sum(r => r.Width);
                if (string.IsNullOrWhiteSpace(word))
                {
                    if (line.Runs.Count > 0)
                        Append(line, word, font, color, wordWidth);
                    continue;
                }
                if (used > 0 && used + wordWidth > width)
                {
                    TrimEnd(ctx, line);
                    line = new TextLine();
                    lines.Add(line);
                    Grow(line, font);
                }
                Append(line, word, font, color, wordWidth);
            }
        }
        TrimEnd(ctx, lines[^1]);
        return lines;
    }

    /// <summary>Adds a word to the line, joining it to the last run when that has the same style.</summary>
    private static void Append(TextLine line, string word, XFont font, XColor color, float width)
    {
        Grow(line, font);
        if (line.Runs.Count > 0 && line.Runs[^1] is var last && last.Font == font && last.Color == color)
            line.Runs[^1] = last with { Text = last.Text + word, Width = last.Width + width };
        else
            line.Runs.Add(new Run(word, font, color, width));
    }

    private static void TrimEnd(RenderContext ctx, TextLine line)
    {
        if (line.Runs.Count == 0)
            return;
        var last = line.Runs[^1];
        var trimmed = last.Text.TrimEnd();
        line.Runs[^1] = last with { Text = trimmed, Width = TextWidth(ctx, trimmed, last.Font) };
    }

    private static void Grow(TextLine line, XFont font)
    {
        line.Height = Math.Max(line.Height, (float)font.GetHeight());
        line.Ascent = Math.Max(line.Ascent, (float)(font.Size * font.Metrics.Ascent / font.Metrics.UnitsPerEm));
    }

    private static float TextWidth(RenderContext ctx, string text, XFont font) =>
        text.Length == 0 ? 0 : (float)ctx.Graphics.MeasureString(text, font).Width;

    /// <summary>
    /// Splits the text into runs of whitespace and non-whitespace, so a newline in a span is
    /// handled like a space and never starts a new line in this stub, whereas QuestPDF breaks the
    /// line at a newline character.
    /// </summary>
    [GeneratedRegex(@"\s+|\S+")]
    private static partial Regex Words();
}
