// Stand-in for QuestPDF written for this project: the small part of its fluent API that
// ReportService calls, handing the drawing on to PDFsharp.
using QuestPDF.Infrastructure;

namespace QuestPDF;

/// <summary>Library-wide settings. The licence is only stored; nothing reads it.</summary>
public static class Settings
{
    public static LicenseType License { get; set; }
}
