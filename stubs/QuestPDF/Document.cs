// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class Document
{
    private readonly List<PageDescriptor> _pageSets = [];

    private Document()
    {
    }

    public static Document Create(Action<DocumentContainer> build)
    {
        var document = new Document();
        build(new DocumentContainer(document._pageSets));
        return document;
    }

    /// <summary>
    /// Lays out every page set (measure, then split the content into pages), then draws each page
    /// with its header, content and footer, and saves the PDF to <paramref name="filePath"/>.
    /// </summary>
    public void GeneratePdf(string filePath)
    {
        var layouts = _pageSets.Select(p => (Set: p, Pages: p.Paginate())).ToList();
        var totalPages = layouts.Sum(l => l.Pages.Count);
        var pageNumber = 0;

        using var pdf = new PdfDocument();
        foreach (var (set, pages) in layouts)
        {
            foreach (var slices in pages)
                set.DrawPage(pdf, slices, ++pageNumber, totalPages);
        }
        pdf.Save(filePath);
    }
}

public sealed class DocumentContainer
{
    private readonly List<PageDescriptor> _pageSets;

    internal DocumentContainer(List<PageDescriptor> pageSets) => _pageSets = pageSets;

    /// <summary>Adds a set of pages that share size, margins, header and footer.</summary>
    public DocumentContainer Page(Action<PageDescriptor> build)
    {
        var page = new PageDescriptor();
        build(page);
        _pageSets.Add(page);
        return this;
    }
}

public sealed class PageDescriptor
{
    private readonly Container _header = new();
    private readonly Container _content = new();
    private readonly Container _footer = new();
    private PageSize _size = PageSizes.A4;
    private float _margin;
    private TextStyle _defaultStyle = TextStyle.Empty;

    internal PageDescriptor()
    {
    }

    public void Size(PageSize size) => _size = size;

    public void Margin(float value) => _margin = value;

    public void DefaultTextStyle(Func<TextStyle, TextStyle> build) => _defaultStyle = build(_defaultStyle);

    public IContainer Header() => _header;

    public IContainer Content() => _content;

    public IContainer Footer() => _footer;

    private float Width => _size.Width - 2 * _margin;

    /// <summary>The content's bands, placed page by page with their offsets from the content top.</summary>
    internal List<List<(Slice Slice, float Y)>> Paginate()
    {
        using var graphics = XGraphics.CreateMeasureContext(new XSize(_size.Width, _size.Height), XGraphicsUnit.Point, XPageDirection.Downwards);
        var ctx = new RenderContext(graphics, _defaultStyle, 1, 1);
        var available = _size.Height - 2 * _margin - _header.Measure(ctx, Width) - _footer.Measure(ctx, Width);
        var slices = _content.Slices(ctx, Width).ToList();

        var pages = new List<List<(Slice Slice, float Y)>> { new() };
        var y = 0f;
        for (var i = 0; i < slices.Count; i++)
        {
            var slice = slices[i];
            if (slice.Collapsible && pages[^1].Count == 0)
                continue;
            var needed = slice.Height + (slice.KeepWithNext && i + 1 < slices.Count ? slices[i + 1].Height : 0);
            // QuestPDF stops with a layout error when content cannot fit a page. This stub still
            // starts a new page for a band taller than the free height, places the band there
            // alone and lets it run past the footer area.
            if (pages[^1].Count > 0 && y + needed > available)
            {
                pages.Add([]);
                y = 0;
                if (slice.Collapsible)
                    continue;
            }
            if (pages.Count > 1 && pages[^1].Count == 0 && slice.RepeatedHeader is { } header)
            {
                pages[^1].Add((header, 0));
                y = header.Height;
            }
            pages[^1].Add((slice, y));
            y += slice.Height;
        }
        return pages;
    }

    internal void DrawPage(PdfDocument pdf, List<(Slice Slice, float Y)> slices, int pageNumber, int totalPages)
    {
        var page = pdf.AddPage();
        page.Width = XUnit.FromPoint(_size.Width);
        page.Height = XUnit.FromPoint(_size.Height);
        using var graphics = XGraphics.FromPdfPage(page);
        var ctx = new RenderContext(graphics, _defaultStyle, pageNumber, totalPages);

        var headerHeight = _header.Measure(ctx, Width);
        var footerHeight = _footer.Measure(ctx, Width);
        _header.Draw(ctx, _margin, _margin, Width, headerHeight);
        foreach (var (slice, y) in slices)
            slice.Draw(ctx, _margin, _margin + headerHeight + y);
        _footer.Draw(ctx, _margin, _size.Height - _margin - footerHeight, Width, footerHeight);
    }
}
