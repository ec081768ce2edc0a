// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

/// <summary>
/// Fills a container. Each wrapper (padding, background, border, alignment) is put into the
/// container and returned as the container for the next call, so a chain builds a nested tree.
/// </summary>
public static class ContainerExtensions
{
    public static IContainer Padding(this IContainer container, float value) =>
        Put(container, new Padding(value, value, value, value));

    public static IContainer PaddingVertical(this IContainer container, float value) =>
        Put(container, new Padding(0, value, 0, value));

    public static IContainer PaddingTop(this IContainer container, float value) =>
        Put(container, new Padding(0, value, 0, 0));

    public static IContainer PaddingBottom(this IContainer container, float value) =>
        Put(container, new Padding(0, 0, 0, value));

    public static IContainer Background(this IContainer container, Color color) =>
        Put(container, new Background(color));

    public static IContainer BorderBottom(this IContainer container, float thickness) =>
        Put(container, new Border(thickness));

    /// <summary>Colours the border that the previous call in the chain added.</summary>
    public static IContainer BorderColor(this IContainer container, Color color)
    {
        if (container is Border border)
            border.Color = color;
        return container;
    }

    public static IContainer AlignCenter(this IContainer container) =>
        Put(container, new Alignment(HorizontalAlignment.Center, null));

    public static IContainer AlignRight(this IContainer container) =>
        Put(container, new Alignment(HorizontalAlignment.Right, null));

    public static IContainer AlignMiddle(this IContainer container) =>
        Put(container, new Alignment(null, VerticalAlignment.Middle));

    public static IContainer Element(this IContainer container, Func<IContainer, IContainer> build) => build(container);

    public static void Element(this IContainer container, Action<IContainer> build) => build(container);

    public static void Column(this IContainer container, Action<ColumnDescriptor> build) =>
        build(new ColumnDescriptor(Put(container, new Column())));

    public static void Row(this IContainer container, Action<RowDescriptor> build) =>
        build(new RowDescriptor(Put(container, new Row())));

    public static void Table(this IContainer container, Action<TableDescriptor> build) =>
        build(new TableDescriptor(Put(container, new Table())));

    public static TextSpanDescriptor Text(this IContainer container, string? text)
    {
        var span = new Span(SpanKind.Text, text ?? "");
        Put(container, new Text()).Spans.Add(span);
        return new TextSpanDescriptor(span);
    }

    public static void Text(this IContainer container, Action<TextDescriptor> build) =>
        build(new TextDescriptor(Put(container, new Text())));

    public static ImageDescriptor Image(this IContainer container, byte[] imageData)
    {
        Put(container, new Image(imageData));
        return new ImageDescriptor();
    }

    public static LineDescriptor LineHorizontal(this IContainer container, float thickness) =>
        new(Put(container, new Line(thickness)));

    private static T Put<T>(IContainer container, T element) where T : Element =>
        ((Container)container).Put(element);
}

public sealed class ColumnDescriptor
{
    private readonly Column _column;

    internal ColumnDescriptor(Column column) => _column = column;

    public void Spacing(float value) => _column.Spacing = value;

    public IContainer Item()
    {
        var item = new Container();
        _column.Items.Add(item);
        return item;
    }
}

public sealed class RowDescriptor
{
    private readonly Row _row;

    internal RowDescriptor(Row row) => _row = row;

    public IContainer ConstantItem(float width) => Add(width, 0);

    public IContainer RelativeItem(float size = 1) => Add(null, size);

    private Container Add(float? constant, float relative)
    {
        var item = new Container();
        _row.Items.Add((item, constant, relative));
        return item;
    }
}

public sealed class TableDescriptor
{
    private readonly Table _table;

    internal TableDescriptor(Table table) => _table = table;

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> build) =>
        build(new TableColumnsDefinitionDescriptor(_table));

    /// <summary>Cells added here form the header rows, drawn again on every page the table spans.</summary>
    public void Header(Action<TableCellDescriptor> build) => build(new TableCellDescriptor(_table.HeaderCells));

    /// <summary>The next cell, filling the columns left to right and then row by row.</summary>
    public IContainer Cell() => new TableCellDescriptor(_table.Cells).Cell();
}

public sealed class TableColumnsDefinitionDescriptor
{
    private readonly Table _table;

    internal TableColumnsDefinitionDescriptor(Table table) => _table = table;

    public void RelativeColumn(float size = 1) => _table.Columns.Add((null, size));

    public void ConstantColumn(float width) => _table.Columns.Add((width, 0));
}

public sealed class TableCellDescriptor
{
    private readonly List<Container> _cells;

    internal TableCellDescriptor(List<Container> cells) => _cells = cells;

    public IContainer Cell()
    {
        var cell = new Container();
        _cells.Add(cell);
        return cell;
    }
}

public sealed class TextDescriptor
{
    private readonly Text _text;

    internal TextDescriptor(Text text) => _text = text;

    public TextSpanDescriptor Span(string? text) => Add(SpanKind.Text, text ?? "");

    public TextSpanDescriptor CurrentPageNumber() => Add(SpanKind.PageNumber, "");

    public TextSpanDescriptor TotalPages() => Add(SpanKind.TotalPages, "");

    private TextSpanDescriptor Add(SpanKind kind, string text)
    {
        var span = new Span(kind, text);
        _text.Spans.Add(span);
        return new TextSpanDescriptor(span);
    }
}

public sealed class TextSpanDescriptor
{
    private readonly Span _span;

    internal TextSpanDescriptor(Span span) => _span = span;

    public TextSpanDescriptor FontSize(float size) => Style(_span.Style.FontSize(size));

    public TextSpanDescriptor Bold() => Style(_span.Style.Bold());

    /// <summary>Drawn bold: the bundled fonts have no semi-bold face.</summary>
    public TextSpanDescriptor SemiBold() => Style(_span.Style.Bold());

    public TextSpanDescriptor FontColor(Color color) => Style(_span.Style.FontColor(color));

    private TextSpanDescriptor Style(TextStyle style)
    {
        _span.Style = style;
        return this;
    }
}

public sealed class ImageDescriptor
{
    internal ImageDescriptor()
    {
    }

    /// <summary>Images always fill the container's width, keeping their aspect ratio.</summary>
    public ImageDescriptor FitWidth() => this;
}

public sealed class LineDescriptor
{
    private readonly Line _line;

    internal LineDescriptor(Line line) => _line = line;

    public LineDescriptor LineColor(Color color)
    {
        _line.Color = color;
        return this;
    }
}
