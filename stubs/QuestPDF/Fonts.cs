// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace QuestPDF.Drawing;

/// <summary>
/// Gives PDFsharp one sans-serif family that covers Turkish letters and "₺": DejaVu Sans on Linux,
/// Segoe UI (or Arial) on Windows. Every family name PDFsharp asks for resolves to it.
/// </summary>
internal sealed class FontResolver : IFontResolver
{
    private const string RegularFace = "Regular";
    private const string BoldFace = "Bold";

    private static readonly FontResolver Instance = new();
    private static readonly Lock Gate = new();
    private static readonly Dictionary<(float Size, bool Bold), XFont> FontCache = new();

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic) =>
        new(bold ? BoldFace : RegularFace);

    public byte[]? GetFont(string faceName) => File.ReadAllBytes(FindFontFile(faceName == BoldFace));

    /// <summary>A font embedded with Unicode encoding, so text read back from the PDF keeps every letter.</summary>
    public static XFont GetFont(float size, bool bold)
    {
        lock (Gate)
        {
            GlobalFontSettings.FontResolver ??= Instance;
            if (!FontCache.TryGetValue((size, bold), out var font))
            {
                font = new XFont("Sans", size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular,
                    new XPdfFontOptions(PdfFontEncoding.Unicode));
                FontCache[(size, bold)] = font;
            }
            return font;
        }
    }

    private static string FindFontFile(bool bold)
    {
        string[] candidates = OperatingSystem.IsWindows()
            ? [Path.Combine(WindowsFonts(), bold ? "segoeuib.ttf" : "segoeui.ttf"),
               Path.Combine(WindowsFonts(), bold ? "arialbd.ttf" : "arial.ttf")]
            : [bold ? "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf" : "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"];
        return candidates.FirstOrDefault(File.Exists)
            ?? throw new FileNotFoundException(
                "No report font found (install fonts-dejavu-core on Linux). Looked for: " + string.Join(", ", candidates));
    }

    private static string WindowsFonts() =>
        Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? @"C:\Windows", "Fonts");
}
