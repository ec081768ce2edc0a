// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Drawing;

/// <summary>What elements need while measuring or drawing: the graphics, default style and page numbers.</summary>
internal sealed class RenderContext(XGraphics graphics, TextStyle defaultStyle, int pageNumber, int totalPages)
{
    public XGraphics Graphics { get; } = graphics;
    public TextStyle DefaultStyle { get; } = defaultStyle;
    public int PageNumber { get; } = pageNumber;
    public int TotalPages { get; } = totalPages;
}

/// <summary>
/// One unbreakable horizontal band of page content, as the paginator sees it. Collapsible gaps
/// (column spacing) are dropped at the top of a page; a header is kept with the band after it; a
/// band with a repeated header gets that header drawn above it when it starts a new page.
/// </summary>
internal sealed class Slice(float height, Action<RenderContext, float, float> draw)
{
    public float Height { get; } = height;
    public bool Collapsible { get; init; }
    public bool KeepWithNext { get; init; }
    public Slice? RepeatedHeader { get; init; }

    public static Slice Gap(float height, bool collapsible) => new(height, (_, _, _) => { }) { Collapsible = collapsible };

    public void Draw(RenderContext ctx, float x, float y) => draw(ctx, x, y);

    public Slice Shift(float dx) => new(Height, (ctx, x, y) => draw(ctx, x + dx, y))
    {
        Collapsible = Collapsible,
        KeepWithNext = KeepWithNext,
        RepeatedHeader = RepeatedHeader?.Shift(dx),
    };

    /// <summary>This band with <paramref name="space"/> more room above it whenever it starts a new page.</summary>
    public Slice PushedDown(float space) => new(Height, draw)
    {
        Collapsible = Collapsible,
        KeepWithNext = KeepWithNext,
        RepeatedHeader = RepeatedHeader is { } header
            ? new Slice(space + header.Height, (ctx, x, y) => header.Draw(ctx, x, y + space))
            : Gap(space, false),
    };
}

/// <summary>A node of the layout tree: measured for a given width, then drawn into a rectangle.</summary>
internal abstract class Element
{
    /// <summary>The height the element needs at this width.</summary>
    public abstract float Measure(RenderContext ctx, float width);

    /// <summary>The width the element would take if it did not have to fill <paramref name="width"/>.</summary>
    public virtual float MeasureWidth(RenderContext ctx, float width) => width;

    public abstract void Draw(RenderContext ctx, float x, float y, float width, float height);

    /// <summary>The bands the paginator may put on different pages; by default the whole element.</summary>
    public virtual IEnumerable<Slice> Slices(RenderContext ctx, float width) => [WholeSlice(ctx, width)];

    protected Slice WholeSlice(RenderContext ctx, float width)
    {
        var height = Measure(ctx, width);
        return new Slice(height, (c, x, y) => Draw(c, x, y, width, height));
    }
}

/// <summary>An empty or filled slot; wrappers such as padding are slots that hold their child.</summary>
internal class Container : Element, IContainer
{
    public Element? Child { get; private set; }

    public T Put<T>(T element) where T : Element
    {
        if (Child != null)
            throw new InvalidOperationException("This container already holds an element.");
        Child = element;
        return element;
    }

    public override float Measure(RenderContext ctx, float width) => Child?.Measure(ctx, width) ?? 0;

    public override float MeasureWidth(RenderContext ctx, float width) => Child?.MeasureWidth(ctx, width) ?? 0;

    public override void Draw(RenderContext ctx, float x, float y, float width, float height) =>
        Child?.Draw(ctx, x, y, width, height);

    public override IEnumerable<Slice> Slices(RenderContext ctx, float width) => Child?.Slices(ctx, width) ?? [];
}

/// <summary>A slot that adds something around its child; the paginator keeps it on one page.</summary>
internal abstract class Wrapper : Container
{
    public override IEnumerable<Slice> Slices(RenderContext ctx, float width) => [WholeSlice(ctx, width)];
}

internal sealed class Padding(float left, float top, float right, float bottom) : Wrapper
{
    public override float Measure(RenderContext ctx, float width) =>
        top + base.Measure(ctx, width - left - right) + bottom;

    public override float MeasureWidth(RenderContext ctx, float width) =>
        left + base.MeasureWidth(ctx, width - left - right) + right;

    public override void Draw(RenderContext ctx, float x, float y, float width, float height) =>
        base.Draw(ctx, x + left, y + top, width - left - right, height - top - bottom);

    /// <summary>
    /// Around breakable content, the bottom padding follows the last band only, while the top
    /// padding comes before the first band and again at the top of each page the content continues on.
    /// </summary>
    public override IEnumerable<Slice> Slices(RenderContext ctx, float width)
    {
        var inner = Child?.Slices(ctx, width - left - right).ToList() ?? [];
        if (inner.Count <= 1)
            return [WholeSlice(ctx, width)];
        return [Slice.Gap(top, false), .. inner.Select(s => s.Shift(left).PushedDown(top)), Slice.Gap(bottom, false)];
    }
}

internal sealed class Background(Color color) : Wrapper
{
    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        ctx.Graphics.DrawRectangle(new XSolidBrush(color.ToXColor()), x, y, width, height);
        base.Draw(ctx, x, y, width, height);
    }
}

/// <summary>Lines drawn over the edges of the child's rectangle; they take no layout space.</summary>
internal sealed class Border(float bottom) : Wrapper
{
    public Color Color { get; set; } = "#000000";

    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        base.Draw(ctx, x, y, width, height);
        var lineY = y + height - bottom / 2;
        ctx.Graphics.DrawLine(new XPen(Color.ToXColor(), bottom), x, lineY, x + width, lineY);
    }
}

internal enum HorizontalAlignment { Center, Right }

internal enum VerticalAlignment { Middle }

/// <summary>Shrinks the child to its natural width or height and places it in the given rectangle.</summary>
internal sealed class Alignment(HorizontalAlignment? horizontal, VerticalAlignment? vertical) : Wrapper
{
    public override float Measure(RenderContext ctx, float width) => base.Measure(ctx, ChildWidth(ctx, width));

    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        var childWidth = ChildWidth(ctx, width);
        var childHeight = vertical == null ? height : Math.Min(height, base.Measure(ctx, childWidth));
        var dx = horizontal switch
        {
            HorizontalAlignment.Center => (width - childWidth) / 2,
            HorizontalAlignment.Right => width - childWidth,
            _ => 0,
        };
        base.Draw(ctx, x + dx, y + (height - childHeight) / 2, childWidth, childHeight);
    }

    private float ChildWidth(RenderContext ctx, float width) =>
        horizontal == null ? width : Math.Min(width, base.MeasureWidth(ctx, width));
}

/// <summary>Items stacked top to bottom with fixed spacing; the paginator may break between items.</summary>
internal sealed class Column : Element
{
    public List<Container> Items { get; } = [];
    public float Spacing { get; set; }

    public override float Measure(RenderContext ctx, float width) =>
        Items.Sum(i => i.Measure(ctx, width)) + Spacing * Math.Max(0, Items.Count - 1);

    public override float MeasureWidth(RenderContext ctx, float width) =>
        Items.Count == 0 ? 0 : Items.Max(i => i.MeasureWidth(ctx, width));

    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        foreach (var item in Items)
        {
            var itemHeight = item.Measure(ctx, width);
            item.Draw(ctx, x, y, width, itemHeight);
            y += itemHeight + Spacing;
        }
    }

    public override IEnumerable<Slice> Slices(RenderContext ctx, float width)
    {
        for (var i = 0; i < Items.Count; i++)
        {
            if (i > 0 && Spacing > 0)
                yield return Slice.Gap(Spacing, true);
            foreach (var slice in Items[i].Slices(ctx, width))
                yield return slice;
        }
    }
}

/// <summary>Items side by side: constant ones get their width, relative ones share the rest.</summary>
internal sealed class Row : Element
{
    public List<(Container Item, float? Constant, float Relative)> Items { get; } = [];

    public override float Measure(RenderContext ctx, float width) =>
        Items.Count == 0 ? 0 : Layout(width).Max(p => p.Item.Measure(ctx, p.Width));

    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        foreach (var (item, itemX, itemWidth) in Layout(width))
            item.Draw(ctx, x + itemX, y, itemWidth, height);
    }

    private IEnumerable<(Container Item, float X, float Width)> Layout(float width)
    {
        var widths = ColumnWidths.Compute(Items.Select(i => (i.Constant, i.Relative)), width);
        var x = 0f;
        for (var i = 0; i < Items.Count; i++)
        {
            yield return (Items[i].Item, x, widths[i]);
            x += widths[i];
        }
    }
}

internal static class ColumnWidths
{
    public static float[] Compute(IEnumerable<(float? Constant, float Relative)> columns, float width)
    {
        var list = columns.ToList();
        var free = Math.Max(0, width - list.Sum(c => c.Constant ?? 0));
        var relativeTotal = list.Where(c => c.Constant == null).Sum(c => c.Relative);
        return list.Select(c => c.Constant ?? (relativeTotal > 0 ? free * c.Relative / relativeTotal : 0)).ToArray();
    }
}

/// <summary>
/// Cells fill the columns left to right, row by row. The paginator may break between rows, and
/// the header rows are drawn again at the top of every page the table continues on.
/// </summary>
internal sealed class Table : Element
{
    public List<(float? Constant, float Relative)> Columns { get; } = [];
    public List<Container> HeaderCells { get; } = [];
    public List<Container> Cells { get; } = [];

    public override float Measure(RenderContext ctx, float width) =>
        Rows(HeaderCells).Concat(Rows(Cells)).Sum(r => RowHeight(ctx, r, width));

    public override void Draw(RenderContext ctx, float x, float y, float width, float height)
    {
        foreach (var slice in Slices(ctx, width))
        {
            slice.Draw(ctx, x, y);
            y += slice.Height;
        }
    }

    public override IEnumerable<Slice> Slices(RenderContext ctx, float width)
    {
        Slice? header = null;
        if (HeaderCells.Count > 0)
        {
            var headerRows = Rows(HeaderCells).ToList();
            var heights = headerRows.Select(r => RowHeight(ctx, r, width)).ToList();
            header = new Slice(heights.Sum(), (c, x, y) =>
            {
                for (var i = 0; i < headerRows.Count; i++)
                {
                    DrawRow(c, headerRows[i], x, y, width, heights[i]);
                    y += heights[i];
                }
            }) { KeepWithNext = true };
            yield return header;
        }

        foreach (var row in Rows(Cells))
        {
            var height = RowHeight(ctx, row, width);
            yield return new Slice(height, (c, x, y) => DrawRow(c, row, x, y, width, height)) { RepeatedHeader = header };
        }
    }

    private IEnumerable<List<Container>> Rows(List<Container> cells) => cells.Chunk(Math.Max(1, Columns.Count)).Select(r => r.ToList());

    private float RowHeight(RenderContext ctx, List<Container> row, float width)
    {
        var widths = ColumnWidths.Compute(Columns, width);
        return row.Select((cell, i) => cell.Measure(ctx, widths[i])).DefaultIfEmpty(0).Max();
    }

    private void DrawRow(RenderContext ctx, List<Container> row, float x, float y, float width, float height)
    {
        var widths = ColumnWidths.Compute(Columns, width);
        for (var i = 0; i < row.Count; i++)
        {
            row[i].Draw(ctx, x, y, widths[i], height);
            x += widths[i];
        }
    }
}

/// <summary>A bitmap scaled to the available width, keeping its aspect ratio.</summary>
internal sealed class Image(byte[] data) : Element
{
    private XImage? _image;

    private XImage Bitmap => _image ??= XImage.FromStream(new MemoryStream(data));

    public override float Measure(RenderContext ctx, float width) =>
        (float)(width * Bitmap.PixelHeight / Math.Max(1, Bitmap.PixelWidth));

    public override void Draw(RenderContext ctx, float x, float y, float width, float height) =>
        ctx.Graphics.DrawImage(Bitmap, x, y, width, Measure(ctx, width));
}

internal sealed class Line(float thickness) : Element
{
    public Color Color { get; set; } = "#000000";

    public override float Measure(RenderContext ctx, float width) => thickness;

    public override void Draw(RenderContext ctx, float x, float y, float width, float height) =>
        ctx.Graphics.DrawLine(new XPen(Color.ToXColor(), thickness), x, y + thickness / 2, x + width, y + thickness / 2);
}
