/*
 * Builds two reports from the database and renders each as an A4 PDF in a reports subfolder of the
 * data folder. GetMonthlyAsync gathers unpaid SGK invoices and warehouse statement items whose
 * final due date falls in the requested month, maps them to rows with formatted due text and a
 * payment status, and sums their remaining amounts. GetPatientMedicineListAsync splits a patient's
 * active medicine records into finished and ongoing lists ordered by end date. Each
 * GeneratePdfAsync overload only draws the report it is given, so the matching Get method must run
 * first. Both renderers share the static table, money, date and logo helpers at the end of the
 * class.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Reports;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Infrastructure.Common;
using EczaneAjandam.Infrastructure.Persistence;
using EczaneAjandam.Domain.Enums;
using Microsoft.EntityFrameworkCore;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class ReportService : IReportService
{
    /// <summary>
    /// Fixed Turkish culture used for every month name, date and money string, so the PDF text does
    /// not depend on the machine's current culture.
    /// </summary>
    private static readonly System.Globalization.CultureInfo Tr = new("tr-TR");
    private static readonly StringComparer TurkishNameComparer =
        StringComparer.Create(System.Globalization.CultureInfo.GetCultureInfo("tr-TR"), true);

    // Rapor marka renkleri
    private const string BrandGreen = "#1F9D4D";
    private const string BrandRed = "#E11D2E";
    /// <summary>
    /// Used only for the optional ongoing-medicines section of the patient list.
    /// </summary>
    private const string BrandAmber = "#E08A00";
    /// <summary>
    /// Printed in the footer of both PDF layouts.
    /// </summary>
    private const string Signature = "Bu uygulama Eczane Teknisyeni MelraRio tarafından tasarlanmıştır.";

    private readonly AppDbContext _db;
    private readonly IPharmacyProfileService _pharmacy;
    private readonly IReminderService _reminders;
    private readonly IClock _clock;

    /// <summary>
    /// A static constructor runs once, before the first instance is created or a static member is
    /// used. This sets the QuestPDF license before any Document.Create call, which QuestPDF
    /// requires.
    /// </summary>
    static ReportService()
    {
        QuestPDF.Settings.License = LicenseType.Community;
    }

    public ReportService(AppDbContext db, IPharmacyProfileService pharmacy, IReminderService reminders, IClock clock)
    {
        _db = db;
        _pharmacy = pharmacy;
        _reminders = reminders;
        _clock = clock;
    }

    /// <summary>
    /// The month must be 1–12, otherwise the DateOnly constructor throws
    /// ArgumentOutOfRangeException. Both queries use an inclusive date range on FinalDueDate, so
    /// rows with no final due date never appear in the report.
    /// </summary>
    public async Task<MonthlyFinanceReport> GetMonthlyAsync(int year, int month, CancellationToken ct = default)
    {
        var monthStart = new DateOnly(year, month, 1);
        // The last day of the month is the first day of the next month minus one day. For month 2
        // of a leap year this gives the 29th, so the upper bound is inclusive without hard-coding
        // month lengths.
        var monthEnd = monthStart.AddMonths(1).AddDays(-1);

        var pharmacyName = await _pharmacy.GetPharmacyNameAsync(ct);

        // Alacaklar: SGK faturaları — bu ay ödeme tarihine düşen, henüz ödenmemiş/kapanmamış
        var invoices = await _db.SgkInvoices
            .Include(i => i.Group)
            .Where(i => i.FinalDueDate != null
                     && i.FinalDueDate >= monthStart
                     && i.FinalDueDate <= monthEnd
                     && i.Status != Domain.Enums.SgkInvoiceStatus.TamamiOdendi
                     && i.Status != Domain.Enums.SgkInvoiceStatus.IptalEdildi)
            .ToListAsync(ct);

        // Receivables keep the database order, with no sort applied. The period comes from the
        // invoice's own Month and Year, which can differ from the report month. An invoice without
        // a loaded group shows "-".
        var receivables = invoices.Select(i => new ReceivableRow(
            i.Group?.Name ?? "-",
            $"{MonthName(i.Month)} {i.Year}",
            i.ExpectedNet,
            i.RemainingAmount,
            DueText(i.FinalDueDate, i.FinalDueDateEnd))).ToList();

        // Verecekler: depo ödemeleri — bu ay vade tarihine düşen depo cari satırları.
        // Depo cari kalemlerinde "Son Ödeme Tarihi" FinalDueDate alanındadır.
        var payableItems = await _db.WarehouseStatementItems
            .Include(x => x.Statement)
            .ThenInclude(s => s!.Warehouse)
            .Where(x => x.FinalDueDate != null
                     && x.FinalDueDate >= monthStart
                     && x.FinalDueDate <= monthEnd
                     && x.Statement != null)
            .OrderBy(x => x.FinalDueDate)
            .ToListAsync(ct);

        // With no invoice number, the description is used, or "-" when it is null. With an invoice
        // number, the text becomes "Fatura " plus the number, and " — " plus the description only
        // when that description is not blank. Invoice "A12" with a null description gives "Fatura
        // A12".
        var payables = payableItems.Select(x => new PayableRow(
            x.Statement?.Warehouse?.Name ?? "-",
            string.IsNullOrWhiteSpace(x.InvoiceNo) ? (x.Description ?? "-")
                : ("Fatura " + x.InvoiceNo + (string.IsNullOrWhiteSpace(x.Description) ? "" : " — " + x.Description)),
            x.ItemAmount,
            x.RemainingAmount,
            DueText(x.FinalDueDate, x.FinalDueDateEnd),
            PayableStatusText(x.PaidAmount, x.ItemAmount, x.FinalDueDate))).ToList();

        // The totals sum only the Remaining column. Expected net amounts and paid amounts do not
        // enter them.
        return new MonthlyFinanceReport(
            year, month, MonthName(month), pharmacyName,
            receivables, payables,
            receivables.Sum(r => r.Remaining),
            payables.Sum(p => p.Remaining));
    }

    /// <summary>
    /// All work is synchronous and the result is returned as an already completed task. The
    /// cancellation token is not observed.
    /// </summary>
    public Task<string> GeneratePdfAsync(MonthlyFinanceReport report, CancellationToken ct = default)
    {
        AppPaths.EnsureCreated();
        var reportFolder = Path.Combine(AppPaths.DataFolder, "reports");
        Directory.CreateDirectory(reportFolder);
        // The file name is the report's year, its zero-padded month and the local time of export.
        // Year 2024, month 3, exported at 14:05:09 gives Rapor_2024_03_140509.pdf.
        var path = Path.Combine(reportFolder, $"Rapor_{report.Year}_{report.Month:D2}_{DateTime.Now:HHmmss}.pdf");

        // Read once and captured by the layout lambda. When it is null, the header has no logo
        // column and the text column takes the full width.
        var logoBytes = LoadLogoBytes();

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Margin(28);
                page.Size(PageSizes.A4);
                page.DefaultTextStyle(t => t.FontSize(10));

                // Üst bant: logo (varsa) + eczane adı ve rapor başlığı (sağa)
                page.Header().Row(row =>
                {
                    if (logoBytes != null)
                        row.ConstantItem(160).AlignMiddle().Image(logoBytes).FitWidth();

                    row.RelativeItem().AlignRight().Column(col =>
                    {
                        if (!string.IsNullOrWhiteSpace(report.PharmacyName))
                            col.Item().Text(report.PharmacyName).FontSize(15).Bold().FontColor(BrandGreen);
                        col.Item().Text("Aylık Alacak-Verecek Raporu").FontSize(13).SemiBold();
                        col.Item().Text($"{report.MonthName} {report.Year}").FontSize(12).FontColor(BrandRed);
                        // This stamps the time of generation, not the reported month.
                        col.Item().Text($"Oluşturma: {DateTime.Now:dd.MM.yyyy HH:mm}").FontSize(8).FontColor(Colors.Grey.Darken1);
                    });
                });

                page.Content().PaddingVertical(12).Column(col =>
                {
                    col.Spacing(12);

                    col.Item().Background(BrandGreen).Padding(6)
                        .Text("SGK'dan Alınacaklar (Alacak)").Bold().FontColor(Colors.White);
                    // QuestPDF fills table cells left to right, row by row. The five columns
                    // defined here must therefore match the five Cell calls per row, or the rows
                    // shift. The 2:1:2:2:2 ratio makes the period column the narrowest.
                    col.Item().Table(table =>
                    {
                        table.ColumnsDefinition(c =>
                        {
                            c.RelativeColumn(2); c.RelativeColumn(1); c.RelativeColumn(2);
                            c.RelativeColumn(2); c.RelativeColumn(2);
                        });
                        // HeaderRow adds ordinary first-row cells rather than a table.Header
                        // section. Unlike the patient medicine table, this heading is not repeated
                        // when the table spans more than one page.
                        HeaderRow(table, BrandGreen, "Grup", "Dönem", "Ödeme Tarihi", "Beklenen Net", "Kalan");
                        foreach (var r in report.Receivables)
                        {
                            Cell(table, r.GroupName);
                            Cell(table, r.Period);
                            Cell(table, r.DueText);
                            Cell(table, Money(r.ExpectedNet));
                            Cell(table, Money(r.Remaining));
                        }
                    });
                    col.Item().AlignRight().Text("Toplam alacak: " + Money(report.TotalReceivable)).Bold().FontColor(BrandGreen);

                    col.Item().Background(BrandRed).Padding(6)
                        .Text("Depolara Ödenecekler (Verecek)").Bold().FontColor(Colors.White);
                    col.Item().Table(table =>
                    {
                        table.ColumnsDefinition(c =>
                        {
                            // The description column gets ratio 3 because it can hold both an
                            // invoice number and a description.
                            c.RelativeColumn(2); c.RelativeColumn(3); c.RelativeColumn(2);
                            c.RelativeColumn(2); c.RelativeColumn(2);
                        });
                        HeaderRow(table, BrandRed, "Depo", "Açıklama / İlaç", "Ödeme Tarihi", "Durum", "Kalan");
                        foreach (var p in report.Payables)
                        {
                            Cell(table, p.WarehouseName);
                            Cell(table, p.Description);
                            Cell(table, p.DueText);
                            // Colour is chosen by matching the exact status strings produced by
                            // PayableStatusText.
                            StatusCell(table, p.Status);
                            Cell(table, Money(p.Remaining));
                        }
                    });
                    col.Item().AlignRight().Text("Toplam verecek: " + Money(report.TotalPayable)).Bold().FontColor(BrandRed);

                    // Net kutusu: değer rengi işarete göre (pozitif yeşil, negatif kırmızı)
                    col.Item().PaddingTop(6).Background(Colors.Grey.Lighten3).Padding(8).AlignRight()
                        .Text("Net (alacak − verecek): " + Money(report.Net)).FontSize(14).Bold()
                                .FontColor(report.Net >= 0 ? BrandGreen : BrandRed);
                });

                // Same footer as the patient list: a thin rule, the signature line, and page X /
                // Y. QuestPDF fills in the page numbers during layout.
                page.Footer().Column(footer =>
                {
                    footer.Item().PaddingBottom(3).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten1);
                    footer.Item().AlignCenter().Text(Signature).FontSize(8).FontColor(Colors.Grey.Darken1);
                    footer.Item().AlignCenter().Text(t =>
                    {
                        t.Span("Eczane Ajandam  •  Sayfa ").FontSize(7).FontColor(Colors.Grey.Medium);
                        t.CurrentPageNumber().FontSize(7).FontColor(Colors.Grey.Medium);
                        t.Span(" / ").FontSize(7).FontColor(Colors.Grey.Medium);
                        t.TotalPages().FontSize(7).FontColor(Colors.Grey.Medium);
                    });
                });
            });
        });

        // Writes the file synchronously, replacing any existing file at that path, and hands the
        // path back to the caller.
        document.GeneratePdf(path);
        return Task.FromResult(path);
    }

    // ── Hasta ilaç listesi yazdırma: biten ilaçlar + (isteğe bağlı) devam edenler ──

    public async Task<PatientMedicineListReport> GetPatientMedicineListAsync(Guid patientId, bool includeOngoing, CancellationToken ct = default)
    {
        // "Today" comes from the injected clock. Both the finished/ongoing split and the printed
        // report date use this value, while the file name below uses DateTime.Now.
        var today = _clock.Today;
        var pharmacyName = await _pharmacy.GetPharmacyNameAsync(ct);

        // If no patient matches the id, the record query still runs, and the report shows "-" as
        // the name.
        var patient = await _db.Patients.AsNoTracking().FirstOrDefaultAsync(p => p.Id == patientId, ct);
        // Inactive records and records whose reminder status is IlacYazdirildi are left out of both
        // lists.
        var records = await _db.PatientMedicineRecords.AsNoTracking()
            .Where(m => m.PatientId == patientId && m.IsActive && m.ReminderStatus != ReminderStatus.IlacYazdirildi)
            .ToListAsync(ct);

        // Biten: son ödeme tarihi bugün veya geçmiş. Bitiş tarihi normal bitiş, yoksa son ödeme; artan sırayla.
        var allRows = records.Select(m =>
        {
            // The end date prefers NormalEndDate and falls back to FinalDueDate. The difference is
            // end minus today in days: an end date 3 days ahead gives 3, yesterday gives -1. A
            // record with neither date gets 0.
            var end = m.NormalEndDate ?? m.FinalDueDate;
            var diff = end.HasValue ? end.Value.DayNumber - today.DayNumber : 0;
            // The finished flag depends only on FinalDueDate, even when NormalEndDate is set. A
            // record whose normal end date has passed but whose final due date is still ahead
            // counts as ongoing. A record with no FinalDueDate is never finished.
            var isFinished = m.FinalDueDate != null && m.FinalDueDate <= today;
            // DateOnly.MaxValue as the sort key places undated records after all dated ones in
            // either list.
            return (row: new PatientMedicineListRow(m.MedicineName, m.DosageText, m.Quantity, end, diff), isFinished, sortKey: end ?? DateOnly.MaxValue);
        }).ToList();

        // OrderBy is a stable sort, so records with the same end date keep the order the query
        // returned them in.
        var finished = allRows.Where(x => x.isFinished).OrderBy(x => x.sortKey).Select(x => x.row).ToList();
        // When ongoing medicines are not requested, this is an empty list rather than null, so the
        // renderer can read Count without a null check.
        var ongoing = includeOngoing
            ? allRows.Where(x => !x.isFinished).OrderBy(x => x.sortKey).Select(x => x.row).ToList()
            : new List<PatientMedicineListRow>();

        return new PatientMedicineListReport(pharmacyName, patient?.FullName ?? "-", today, includeOngoing, finished, ongoing);
    }

    public Task<string> GeneratePdfAsync(PatientMedicineListReport report, CancellationToken ct = default)
    {
        AppPaths.EnsureCreated();
        var folder = Path.Combine(AppPaths.DataFolder, "reports");
        Directory.CreateDirectory(folder);
        // The file name is built from the cleaned patient name. A patient shown as "-" keeps "-"
        // in the file name.
        var safe = DosyaAdi(report.PatientFullName);
        // Unlike the monthly report, the name includes the full date as well as the time, for
        // example IlacListesi_Ayse_Kaya_<yyyyMMdd>_143000.pdf.
        var path = Path.Combine(folder, $"IlacListesi_{safe}_{DateTime.Now:yyyyMMdd_HHmmss}.pdf");

        var logoBytes = LoadLogoBytes();

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Margin(28);
                page.Size(PageSizes.A4);
                page.DefaultTextStyle(t => t.FontSize(10));

                // Üst bant: logo + eczane adı + İlaç Listesi
                page.Header().Row(row =>
                {
                    if (logoBytes != null)
                        row.ConstantItem(160).AlignMiddle().Image(logoBytes).FitWidth();

                    row.RelativeItem().AlignRight().Column(col =>
                    {
                        if (!string.IsNullOrWhiteSpace(report.PharmacyName))
                            col.Item().Text(report.PharmacyName).FontSize(15).Bold().FontColor(BrandGreen);
                        col.Item().Text("İlaç Listesi").FontSize(13).SemiBold();
                        // This is the clock's "today" taken when the report was built, printed
                        // with the Turkish month name.
                        col.Item().Text(report.Date.ToString("d MMMM yyyy", Tr)).FontSize(11).FontColor(Colors.Grey.Darken1);
                    });
                });

                page.Content().PaddingVertical(12).Column(col =>
                {
                    col.Spacing(12);

                    // Sayın <hasta> (geniş ad/soyad satırı)
                    col.Item().Background(Colors.Grey.Lighten4).Padding(10).Column(h =>
                    {
                        h.Item().Text("Sayın").FontSize(9).FontColor(Colors.Grey.Darken1);
                        h.Item().Text(report.PatientFullName).FontSize(17).Bold();
                    });

                    // The return only leaves this column lambda. The header and footer are still
                    // drawn, so an empty report produces a one-page PDF with just the greeting and
                    // this notice.
                    if (report.IsEmpty)
                    {
                        col.Item().PaddingTop(30).AlignCenter()
                            .Text("Listelenecek ilaç bulunamadı.").FontSize(12).FontColor(Colors.Grey.Darken1);
                        return;
                    }

                    // Biten ilaçlar
                    col.Item().Background(BrandGreen).Padding(6)
                        .Text("Biten İlaçlarınız (reçetesi yazdırılabilir)").Bold().FontColor(Colors.White);
                    // The finished section is always printed, with a placeholder line when it has
                    // no rows. The ongoing section appears only when it was requested.
                    if (report.Finished.Count == 0)
                        col.Item().Padding(6).Text("Bugün için biten ilacınız yok.").FontColor(Colors.Grey.Darken1);
                    else
                        col.Item().Element(e => MedicineTable(e, report.Finished, BrandGreen));

                    // Devam eden ilaçlar (isteğe bağlı)
                    if (report.IncludeOngoing)
                    {
                        col.Item().PaddingTop(6).Background(BrandAmber).Padding(6)
                            .Text("Devam Eden İlaçlarınız").Bold().FontColor(Colors.White);
                        if (report.Ongoing.Count == 0)
                            col.Item().Padding(6).Text("Devam eden ilacınız yok.").FontColor(Colors.Grey.Darken1);
                        else
                            col.Item().Element(e => MedicineTable(e, report.Ongoing, BrandAmber));
                    }
                });

                page.Footer().Column(footer =>
                {
                    footer.Item().PaddingBottom(3).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten1);
                    footer.Item().AlignCenter().Text(Signature).FontSize(8).FontColor(Colors.Grey.Darken1);
                    footer.Item().AlignCenter().Text(t =>
                    {
                        t.Span("Eczane Ajandam  •  Sayfa ").FontSize(7).FontColor(Colors.Grey.Medium);
                        t.CurrentPageNumber().FontSize(7).FontColor(Colors.Grey.Medium);
                        t.Span(" / ").FontSize(7).FontColor(Colors.Grey.Medium);
                        t.TotalPages().FontSize(7).FontColor(Colors.Grey.Medium);
                    });
                });
            });
        });

        document.GeneratePdf(path);
        return Task.FromResult(path);
    }

    /// <summary>
    /// The three fixed columns take 52 + 88 + 92 = 232 points. Medicine and dosage share the
    /// remaining width in a 5:2 ratio. table.Header repeats the header row on every page the table
    /// spans.
    /// </summary>
    private static void MedicineTable(IContainer container, IReadOnlyList<PatientMedicineListRow> satirlar, string renk)
    {
        container.Table(table =>
        {
            table.ColumnsDefinition(c =>
            {
                c.RelativeColumn(5);
                c.RelativeColumn(2);
                c.ConstantColumn(52);
                c.ConstantColumn(88);
                c.ConstantColumn(92);
            });

            table.Header(h =>
            {
                h.Cell().Background(renk).Padding(4).Text("İlaç").SemiBold().FontColor(Colors.White);
                h.Cell().Background(renk).Padding(4).Text("Kullanım dozu").SemiBold().FontColor(Colors.White);
                h.Cell().Background(renk).Padding(4).AlignRight().Text("Adet").SemiBold().FontColor(Colors.White);
                h.Cell().Background(renk).Padding(4).Text("Bitiş tarihi").SemiBold().FontColor(Colors.White);
                h.Cell().Background(renk).Padding(4).AlignRight().Text("Durum").SemiBold().FontColor(Colors.White);
            });

            foreach (var s in satirlar)
            {
                table.Cell().Element(ListCell).Text(s.MedicineName);
                table.Cell().Element(ListCell).Text(string.IsNullOrWhiteSpace(s.DosageText) ? "-" : s.DosageText);
                // Quantity is always printed with the unit "kutu".
                table.Cell().Element(ListCell).AlignRight().Text($"{s.Quantity} kutu");
                // EndDate holds the NormalEndDate or FinalDueDate chosen when the report was
                // built. When it is null, "-" is printed.
                table.Cell().Element(ListCell).Text(s.EndDate?.ToString("dd.MM.yyyy", Tr) ?? "-");
                // sıfır veya negatif gün (bitiş bugün/geçmiş) = KIRMIZI; pozitif = gri
                table.Cell().Element(ListCell).AlignRight()
                    .Text(s.EndDate is null ? "-" : s.DurumMetni)
                    .FontColor(s.DaysDiff <= 0 ? (Color)BrandRed : Colors.Grey.Darken2);
            }
        });
    }

    /// <summary>
    /// Removes characters the platform forbids in file names, turns spaces into underscores and
    /// trims leading or trailing underscores. "  / " becomes "___", is trimmed to an empty string,
    /// and falls back to "Hasta". A null name would throw here.
    /// </summary>
    private static string DosyaAdi(string ad)
    {
        var temiz = new string(ad.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        temiz = temiz.Replace(' ', '_').Trim('_');
        return temiz.Length == 0 ? "Hasta" : temiz;
    }

    // ── PDF yardımcıları ──────────────────────────────────────────

    private static IContainer ListCell(IContainer container) =>
        container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).Padding(4);

    /// <summary>
    /// The number of headers must equal the column count defined on the table, because these are
    /// plain cells in the flowing grid.
    /// </summary>
    private static void HeaderRow(TableDescriptor table, string background, params string[] headers)
    {
        foreach (var h in headers)
            table.Cell().Background(background).Padding(4).Text(h).SemiBold().FontColor(Colors.White);
    }

    /// <summary>
    /// Every data cell shares ListCell's bottom border and padding.
    /// </summary>
    private static void Cell(TableDescriptor table, string text) =>
        table.Cell().Element(ListCell).Text(text);

    /// <summary>
    /// Only "Ödendi" and "Gecikti" get a brand colour. "Kısmi ödendi", "Bekliyor" and any other
    /// text fall to the grey default.
    /// </summary>
    private static void StatusCell(TableDescriptor table, string status)
    {
        var color = status switch
        {
            "Ödendi" => BrandGreen,
            "Gecikti" => BrandRed,
            _ => "#616161",
        };
        table.Cell().Element(ListCell).Text(status).SemiBold().FontColor(color);
    }

    /// <summary>
    /// The checks run in priority order. Amount 1000 with 1000 paid gives "Ödendi". With 400 paid
    /// it gives "Kısmi ödendi", even when the item is overdue. With nothing paid and a due date
    /// before today it gives "Gecikti". An amount of 0 can never be "Ödendi", because of the amount
    /// &gt; 0 guard. Today here is the local DateTime.Now, not the injected clock.
    /// </summary>
    private static string PayableStatusText(decimal paid, decimal amount, DateOnly? finalDue)
    {
        if (amount > 0 && paid >= amount) return "Ödendi";
        if (paid > 0) return "Kısmi ödendi";
        if (finalDue is { } d && d < DateOnly.FromDateTime(DateTime.Now)) return "Gecikti";
        return "Bekliyor";
    }

    /// <summary>Marka logosunu (Assets/logo.png) okur; bulunamazsa null.</summary>
    private static byte[]? LoadLogoBytes()
    {
        // Any exception while checking or reading the file is swallowed and turned into null, so a
        // missing or unreadable logo only removes the logo from the header.
        try
        {
            // Resolved against the application's base directory, not the current working
            // directory.
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "logo.png");
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
        catch { return null; }
    }

    /// <summary>
    /// N2 in tr-TR uses a dot for thousands and a comma for decimals: 1234.5 becomes "1.234,50 ₺".
    /// </summary>
    private static string Money(decimal value) => value.ToString("N2", Tr) + " ₺";

    /// <summary>
    /// With no start date the result is "-". With a start date only, it is the day, month name and
    /// year. With both dates, it is a range where only the end carries the year, followed by the
    /// "arası (tahmini ödeme aralığı)" note.
    /// </summary>
    private static string DueText(DateOnly? start, DateOnly? end)
    {
        if (start is null) return "-";
        if (end is null) return start.Value.ToString("d MMMM yyyy", Tr);
        return start.Value.ToString("d MMMM", Tr) + " – " + end.Value.ToString("d MMMM yyyy", Tr) + " arası (tahmini ödeme aralığı)";
    }

    /// <summary>
    /// Expects a 1–12 month number. 3 gives "Mart".
    /// </summary>
    private static string MonthName(int month) => Tr.DateTimeFormat.GetMonthName(month);
}
