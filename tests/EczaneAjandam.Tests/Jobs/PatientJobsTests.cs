/*
 * Jobs 6 to 8 and 10 to 12: home figures, patients, patient medicines, reminders and the reminded
 * list, and the patient medicine list PDF; then the date windows, list outcomes and group order
 * these screens rest on.
 */
using EczaneAjandam.Application.Dashboard;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Reports;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Core.WhatsApp;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using UglyToad.PdfPig;

namespace EczaneAjandam.Tests.Jobs;

public class PatientJobsTests
{
    /// <summary>
    /// Read once from the local clock when the class is first used, so every test in this class
    /// measures its due dates from the same day.
    /// </summary>
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Now);
    /// <summary>
    /// Patient pre-increments this before each use, so the first patient gets 10000000001 and each
    /// later one a new 11-digit number. The duplicate check in the patients test needs these
    /// numbers to differ. xUnit runs the tests of one class one after another by default, so the
    /// shared counter is not raced.
    /// </summary>
    private static long _nationalId = 10000000000;

    /// <summary>
    /// Builds a patient with one contact holding the given phone and with any relatives passed in.
    /// The national id comes from the shared counter.
    /// </summary>
    private static PatientInput Patient(string first, string last, string phone = "0532 000 00 00",
        params PatientRelativeInput[] relatives) =>
        new(first, last, (++_nationalId).ToString(), null, Gender.Belirtilmemis, null,
            [new PatientContactInput(null, phone, "Cep", true, true)], relatives);

    /// <summary>
    /// Creates the patient and returns its id. The last name defaults to "Ak", so the groups report
    /// full names such as "Ayşe Ak".
    /// </summary>
    private static async Task<Guid> PatientAsync(AppHost host, string first, string last = "Ak") =>
        (await host.Get<IPatientService>().CreateAsync(Patient(first, last))).Value;

    /// <summary>A medicine not on report (0 early days), so its due date is its end date.</summary>
    private static MedicineRecordInput Medicine(string name, int endInDays) =>
        new(name, "1X1", Today.AddDays(endInDays - 30), null, null, 1, null, null, Today.AddDays(endInDays),
            false, null, null, null, true);

    /// <summary>
    /// Passes dueInDays as the end offset. The record is not on report, so its due date is that end
    /// date: 0 is due today and -3 is three days overdue.
    /// </summary>
    private static async Task<Guid> MedicineAsync(AppHost host, Guid patient, string name, int dueInDays) =>
        (await host.Get<IMedicineRecordService>().AddAsync(patient, Medicine(name, dueInDays))).Value;

    /// <summary>
    /// Applies one outcome to any number of records of a patient in a single request. The
    /// recipient, phone, message and medicine text are fixed because these tests only check the
    /// outcome.
    /// </summary>
    private static Task OutcomeAsync(AppHost host, Guid patient, ReminderStatus result, params Guid[] records) =>
        host.Get<IReminderActionService>().ApplyResultAsync(
            new ReminderActionRequest(patient, records, result, "Alıcı", "0532 000 00 00", "mesaj", "ilaç"));

    [Fact]
    public async Task Home_CountsPatientsDue_SumsOpenMoney_AndGroupsTodaysReminders()
    {
        // Each test starts its own host and disposes it when the test ends.
        using var host = await AppHost.StartAsync();
        // Ayşe has two records, due today and three days overdue, and should still count once.
        // Bora is due in 5 days, inside the seven-day window. Cem is due in 10 days, outside it.
        // Deniz is due today but is already marked Hatirlatildi.
        var ayse = await PatientAsync(host, "Ayşe");
        await MedicineAsync(host, ayse, "Parol", 0);
        await MedicineAsync(host, ayse, "Coraspin", -3);
        await MedicineAsync(host, await PatientAsync(host, "Bora"), "Glifor", 5);
        await MedicineAsync(host, await PatientAsync(host, "Cem"), "Beloc", 10);
        var deniz = await PatientAsync(host, "Deniz");
        await OutcomeAsync(host, deniz, ReminderStatus.Hatirlatildi, await MedicineAsync(host, deniz, "Lasix", 0));

        // This month runs from day 1 to monthEnd. lastMonth is the last day of the previous month,
        // so rows due on it are overdue from an earlier month.
        var monthStart = new DateOnly(Today.Year, Today.Month, 1);
        var monthEnd = monthStart.AddMonths(1).AddDays(-1);
        var lastMonth = monthStart.AddDays(-1);
        var sgk = host.Get<ISgkInvoiceService>();
        // Uses the first seeded invoice group. The start-up test checks that seeding leaves at
        // least one.
        var group = (await host.Get<ISgkInvoiceGroupService>().ListAsync())[0].Id;
        Task<Result<Guid>> Invoice(decimal amount, DateOnly due) => sgk.CreateAsync(new SgkInvoiceInput(
            group, due.Year, due.Month, null, null, amount, 0, null, due, null, 0, null, null));
        // Unpaid invoices are 1000 due this month and 300 due last month. The 700 invoice is paid
        // in full, so it should add nothing to either open sum.
        await Invoice(1000, monthEnd);
        await Invoice(300, lastMonth);
        await sgk.AddPaymentAsync((await Invoice(700, monthEnd)).Value, new SgkPaymentInput(700, Today, null));

        var statements = host.Get<IWarehouseStatementService>();
        var warehouse = (await host.Get<IWarehouseService>().ListAsync())[0].Id;
        // The statement total of 1100 equals the three items below: 500 + 200 + 400.
        var statement = (await statements.CreateStatementAsync(
            new WarehouseStatementInput(warehouse, Today.Year, Today.Month, Today, 1100, 0, 0, 0, null))).Value;
        Task<Result<Guid>> Item(decimal amount, DateOnly due) => statements.AddItemAsync(statement, new WarehouseItemInput(
            "F1", "Kalem", 1, amount, TermType.Gun60, null, VadeStartBasis.FaturaTarihi, null, due, null));
        // The open item amounts mirror the invoices: 500 due this month and 200 due last month.
        // The 400 item is paid off.
        await Item(500, monthEnd);
        await Item(200, lastMonth);
        await statements.AddItemPaymentAsync((await Item(400, monthEnd)).Value, new WarehousePaymentInput(400, Today, null));

        // Record equality compares every member: the three per-patient counts together with the
        // open sums 1000, 500, 300 and 200.
        Assert.Equal(new DashboardSummary(1, 1, 1, 1000, 500, 300, 200), await host.Get<IDashboardService>().GetAsync());
        // A window of 0 days keeps only records due today or earlier. Ayşe is the single group,
        // with both her records. Deniz's Lasix record is excluded because it has been reminded.
        var today = Assert.Single(await host.Get<IReminderService>().GetPatientGroupsAsync(0));
        Assert.Equal(("Ayşe Ak", 2), (today.PatientFullName, today.Due.Count));
        // The last month's 200 item is overdue, so it is inside the seven-day due list with all
        // 200 still remaining.
        Assert.Contains(await statements.GetDuePaymentsAsync(7), p => p.Remaining == 200);
    }

    [Fact]
    public async Task Patients_CreateSearchEditRefuseDuplicateAndDelete()
    {
        using var host = await AppHost.StartAsync();
        var patients = host.Get<IPatientService>();
        // A fixed national id, so the digit search below can match part of it.
        var input = Patient("İsmail", "Işık", "0532 123 45 67",
            new PatientRelativeInput(null, "Fatma", "Işık", RelativeType.Esi, "0533 765 43 21", true, false)) with { NationalId = "12345678901" };
        var id = (await patients.CreateAsync(input)).Value;
        // A second patient, so each search term has to pick out only İsmail.
        await PatientAsync(host, "Ayşe", "Kaya");

        var saved = (await patients.GetAsync(id))!;
        Assert.Equal("0532 123 45 67", saved.PrimaryPhone);
        Assert.Equal("Fatma Işık", Assert.Single(saved.Relatives).FullName);
        // Search covers Turkish case: "ismail" matches "İsmail" and "IŞIK" matches "Işık". It also
        // matches part of the national id and part of the phone number, including the space in
        // "123 45".
        foreach (var term in new[] { "ismail", "IŞIK", "456789", "123 45" })
            Assert.Equal(id, Assert.Single(await patients.SearchAsync(term)).Id);
        // Another patient with the same national id is refused, even though the first name
        // differs.
        Assert.True((await patients.CreateAsync(input with { FirstName = "Başka" })).IsFailure);

        // The update replaces the contact list, so only the new number remains.
        Assert.True((await patients.UpdateAsync(id, input with { Contacts = [new(null, "0544 000 11 22", null, true, true)] })).IsSuccess);
        Assert.Equal("0544 000 11 22", Assert.Single((await patients.GetAsync(id))!.Contacts).PhoneNumber);

        // The patient gets a medicine record before the delete. The checks below then show that
        // the record goes with the patient and leaves no reminder behind.
        var record = await MedicineAsync(host, id, "Parol", 0);
        Assert.True((await patients.DeleteAsync(id)).IsSuccess);
        Assert.Null(await patients.GetAsync(id));
        // Searching with null lists every patient, and the deleted one is not among them.
        Assert.DoesNotContain(await patients.SearchAsync(null), p => p.Id == id);
        Assert.Null(await host.Get<IMedicineRecordService>().GetAsync(record));
        Assert.Empty(await host.Get<IReminderService>().GetPatientGroupsAsync(7));
    }

    [Fact]
    public async Task Medicines_AddWithPreview_EditRenewToPeriodTwo_AndDelete()
    {
        using var host = await AppHost.StartAsync();
        var records = host.Get<IMedicineRecordService>();
        var patient = await PatientAsync(host, "Ayşe");

        // On report: 15 days' warning before the end date.
        Assert.Equal(new ReminderPreview(15, Today.AddDays(5), Today.AddDays(5), false),
            records.PreviewDates(true, Today.AddDays(20), null, null));
        // The end date is 20 days away and the warning is 15 days, so the due date is Today+5,
        // still waiting, in period 1.
        var id = (await records.AddAsync(patient, Medicine("Glifor", 20) with { IsReported = true })).Value;
        var added = (await records.GetAsync(id))!;
        Assert.Equal((Today.AddDays(5), ReminderStatus.Bekliyor, 1), (added.FinalDueDate, added.ReminderStatus, added.PeriodNo));

        // Moving the end date to 10 days away puts the due date at Today-5, and the status turns
        // to Gecikti.
        Assert.True((await records.UpdateAsync(id, Medicine("Glifor", 10) with { IsReported = true })).IsSuccess);
        var edited = (await records.GetAsync(id))!;
        Assert.Equal((Today.AddDays(-5), ReminderStatus.Gecikti), (edited.FinalDueDate, edited.ReminderStatus));

        // Renewing with an end 60 days away and quantity 3 creates a period 2 record due at
        // Today+45 (60 - 15).
        var renewed = (await records.RenewAsync(id, Today, Today.AddDays(60), 3)).Value;
        // With false, only the current record of each chain is listed. With true, the earlier
        // period is listed as well.
        var current = Assert.Single(await records.GetForPatientAsync(patient, false));
        Assert.Equal((renewed, 2, 3, Today.AddDays(45)), (current.Id, current.PeriodNo, current.Quantity, current.FinalDueDate));
        Assert.Equal(2, (await records.GetForPatientAsync(patient, true)).Count);

        // Deleting the renewed record leaves only the original in the full list.
        Assert.True((await records.DeleteAsync(renewed)).IsSuccess);
        Assert.Equal(id, Assert.Single(await records.GetForPatientAsync(patient, true)).Id);
    }

    [Fact]
    public async Task Reminders_ComposeRemindThenPrintRenewAndUndo()
    {
        using var host = await AppHost.StartAsync();
        // The pharmacy name saved here fills the EczaneAdi placeholder and the message's last
        // line.
        await host.Get<IPharmacyProfileService>().SaveAsync(new PharmacyInput("Şifa Eczanesi", "Ayşe", null, null, null));
        var patients = host.Get<IPatientService>();
        var patientId = (await patients.CreateAsync(Patient("İsmail", "Işık", "0532 123 45 67",
            new PatientRelativeInput(null, "Fatma", "Işık", RelativeType.Esi, "0533 765 43 21", true, false)))).Value;
        // Metformin and Parol are due today. Beloc is due in 3 days, so it falls in the group's
        // Upcoming list rather than Due.
        var metformin = await MedicineAsync(host, patientId, "Metformin", 0);
        var parol = await MedicineAsync(host, patientId, "Parol", 0);
        var beloc = await MedicineAsync(host, patientId, "Beloc", 3);

        var reminders = host.Get<IReminderService>();
        var group = Assert.Single(await reminders.GetPatientGroupsAsync(7));
        Assert.Equal(new[] { metformin, parol }.Order(), group.Due.Select(i => i.RecordId).Order());
        Assert.Equal(beloc, Assert.Single(group.Upcoming).RecordId);
        Assert.True(group.CanRemind);

        // The message to the relative, built as WhatsAppComposeViewModel.Rebuild builds it.
        var patient = (await patients.GetAsync(patientId))!;
        var relative = Assert.Single(patient.Relatives);
        // Fills the template for the relative: recipient, patient, pharmacy and one bullet line
        // per due medicine.
        var text = MessageTemplateRenderer.Render(await host.Get<IMessageTemplateService>().GetBodyAsync(TemplateKeys.Yakin),
            new Dictionary<string, string>
            {
                ["AliciAdi"] = relative.FullName,
                ["HastaAdiSoyadi"] = patient.FullName,
                ["EczaneAdi"] = await host.Get<IPharmacyProfileService>().GetPharmacyNameAsync(),
                ["IlacListesi"] = string.Join("\n", group.Due.Select(m => $"• {m.MedicineName} — {m.DosageText} — {m.Quantity} kutu")),
            });
        Assert.StartsWith("Sayın Fatma Işık,", text);
        Assert.Contains("Yakınınız İsmail Işık adına", text);
        Assert.Contains("• Metformin — 1X1 — 1 kutu", text);
        Assert.EndsWith("Şifa Eczanesi", text);

        // Marks both due records Hatirlatildi and logs the message sent to the relative's phone.
        await host.Get<IReminderActionService>().ApplyResultAsync(new ReminderActionRequest(
            patientId, [metformin, parol], ReminderStatus.Hatirlatildi, relative.FullName, relative.PhoneNumber!, text, "Metformin, Parol"));
        var records = host.Get<IMedicineRecordService>();
        var marked = (await records.GetAsync(parol))!;
        Assert.Equal(ReminderStatus.Hatirlatildi, marked.ReminderStatus);
        Assert.NotNull(marked.RemindedAt);
        // Exactly one message log row holds the text that was sent.
        Assert.Equal(text, Assert.Single(await host.Get<AppDbContext>().WhatsAppMessageLogs.ToListAsync()).MessageText);
        // The group stays because Beloc is still upcoming, but nothing in it is due any more.
        Assert.Empty(Assert.Single(await reminders.GetPatientGroupsAsync(7)).Due);
        // Both reminded records appear in the 60-day reminded list as one patient group.
        var reminded = Assert.Single(await reminders.GetRemindedGroupsAsync(60));
        Assert.Equal(2, reminded.Due.Count);

        // Marked printed as RemindedPage does, then RenewFlow renews one and undoes the one removed in its dialog.
        await host.Get<IReminderActionService>().ApplyResultAsync(new ReminderActionRequest(patientId,
            reminded.Due.Select(i => i.RecordId).ToList(), ReminderStatus.IlacYazdirildi, null!, reminded.PrimaryPhone, null!, null!));
        // Records marked IlacYazdirildi leave the reminded list.
        Assert.Empty(await reminders.GetRemindedGroupsAsync(60));
        records = host.Get<IMedicineRecordService>(); // RenewFlow's own scope, loading the records after printing
        Assert.Equal(ReminderStatus.IlacYazdirildi, (await records.GetAsync(parol))!.ReminderStatus);
        // Metformin is renewed to end in 30 days. It is not on report, so the new period 2 record
        // is due on that end date.
        var renewed = (await records.RenewAsync(metformin, Today, Today.AddDays(30), 1)).Value;
        // Undoing the print puts Parol back to Hatirlatildi, and it returns to the reminded list.
        Assert.True((await records.UndoPrintedAsync(parol)).IsSuccess);

        Assert.Equal(parol, Assert.Single(Assert.Single(await reminders.GetRemindedGroupsAsync(60)).Due).RecordId);
        Assert.Equal(ReminderStatus.Hatirlatildi, (await records.GetAsync(parol))!.ReminderStatus);
        // In a 30-day window the upcoming items are ordered by due date: Beloc at 3 days, then the
        // renewed Metformin at 30.
        Assert.Equal([beloc, renewed], Assert.Single(await reminders.GetPatientGroupsAsync(30)).Upcoming.Select(i => i.RecordId));
        Assert.Equal(2, (await records.GetAsync(renewed))!.PeriodNo);
    }

    [Fact]
    public async Task PatientMedicineList_PdfListsTheFinishedMedicines()
    {
        using var host = await AppHost.StartAsync();
        var patient = await PatientAsync(host, "Ayşe", "Kaya");
        await MedicineAsync(host, patient, "Glifor", -2);
        await MedicineAsync(host, patient, "Beloc", 10);
        // Lasix ended 5 days ago but has been printed.
        await OutcomeAsync(host, patient, ReminderStatus.IlacYazdirildi, await MedicineAsync(host, patient, "Lasix", -5));

        var reports = host.Get<IReportService>();
        // Only Glifor, which ended 2 days ago, is finished. Beloc, due in 10 days, is in neither
        // list, and the printed Lasix is left out.
        var report = await reports.GetPatientMedicineListAsync(patient, false);
        Assert.Equal("Glifor", Assert.Single(report.Finished).MedicineName);
        Assert.Empty(report.Ongoing);

        // PdfPig yields separate words. Joining them with spaces lets multi-word phrases such as
        // "2 gün önce bitti" be matched.
        using var pdf = PdfDocument.Open(await reports.GeneratePdfAsync(report));
        var text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        Assert.Contains("Ayşe Kaya", text);
        Assert.Contains("Glifor", text);
        Assert.Contains("2 gün önce bitti", text);
        Assert.DoesNotContain("Beloc", text);
        Assert.DoesNotContain("Lasix", text);
    }

    [Fact]
    public async Task Windows_SevenDaysAhead_SixtyDaysReminded_AndSwitchedOffRemindersLeftOut()
    {
        using var host = await AppHost.StartAsync();
        var ayse = await PatientAsync(host, "Ayşe");
        // A record due in 7 days is on the edge of the window and must be kept. The one due in 8
        // days must be left out.
        var day7 = await MedicineAsync(host, ayse, "Yedi", 7);
        await MedicineAsync(host, ayse, "Sekiz", 8);
        // Due today but with reminders switched off, so it must not count as due.
        await host.Get<IMedicineRecordService>().AddAsync(ayse, Medicine("Kapalı", 0) with { ReminderEnabled = false });
        var bora = await PatientAsync(host, "Bora");
        var day60 = await MedicineAsync(host, bora, "Altmış", -60);
        var day61 = await MedicineAsync(host, bora, "Altmışbir", -61);
        // Bora's two records are marked reminded first. Their RemindedAt times are then
        // overwritten below.
        await OutcomeAsync(host, bora, ReminderStatus.Hatirlatildi, day60, day61);
        var db = host.Get<AppDbContext>();
        // Day60 is stamped at 00:00 sixty days ago and day61 at 23:59 sixty-one days ago. This
        // shows the 60-day window is counted in whole days: the earliest minute of day 60 is in,
        // and the latest minute of day 61 is out.
        foreach (var r in await db.PatientMedicineRecords.Where(r => r.PatientId == bora).ToListAsync())
            r.RemindedAt = Today.AddDays(r.Id == day60 ? -60 : -61).ToDateTime(new TimeOnly(r.Id == day60 ? 0 : 23, 59));
        await db.SaveChangesAsync();

        var reminders = host.Get<IReminderService>();
        var upcoming = Assert.Single(await reminders.GetPatientGroupsAsync(7));
        // Due is empty, which shows that the switched-off record was left out.
        Assert.Equal((day7, 0), (Assert.Single(upcoming.Upcoming).RecordId, upcoming.Due.Count));
        Assert.Equal(day60, Assert.Single(Assert.Single(await reminders.GetRemindedGroupsAsync(60)).Due).RecordId);
        var summary = await host.Get<IDashboardService>().GetAsync();
        // No reminders for today, because the switched-off record does not count. One for this
        // week, from the record due in 7 days.
        Assert.Equal((0, 1), (summary.TodayReminders, summary.ThisWeekReminders));
    }

    [Theory]
    [InlineData(ReminderStatus.Hatirlatildi, false, true)]
    [InlineData(ReminderStatus.Ulasilamadi, true, false)]
    [InlineData(ReminderStatus.IlacYazdirildi, false, false)]
    [InlineData(ReminderStatus.IptalEdildi, false, false)]
    public async Task Outcome_DecidesWhetherARecordStaysDueOrIsReminded(ReminderStatus outcome, bool stillDue, bool reminded)
    {
        using var host = await AppHost.StartAsync();
        var patient = await PatientAsync(host, "Ayşe");
        await OutcomeAsync(host, patient, outcome, await MedicineAsync(host, patient, "Parol", 0));

        var reminders = host.Get<IReminderService>();
        Assert.Equal(stillDue, (await reminders.GetPatientGroupsAsync(7)).Any(g => g.Due.Count > 0));
        Assert.Equal(reminded, (await reminders.GetRemindedGroupsAsync(60)).Count > 0);
        // The dashboard's today count follows the due list: 1 only while the record is still due.
        Assert.Equal(stillDue ? 1 : 0, (await host.Get<IDashboardService>().GetAsync()).TodayReminders);
    }

    [Fact]
    public async Task Groups_DueFirst_EarliestFirst_ThenTurkishNameOrder_WithTheWorstStatus()
    {
        using var host = await AppHost.StartAsync();
        // Turkish order puts C before Ç before D and I before İ before J, unlike ordinal or invariant order.
        foreach (var (name, days) in new[] { ("Ahmet", 2), ("Jale", 0), ("İpek", 0), ("Irmak", 0), ("Deniz", 0), ("Çağla", 0), ("Cem", 0), ("Zeynep", 0) })
        {
            var id = await PatientAsync(host, name);
            await MedicineAsync(host, id, "Parol", days);
            // Zeynep also has a record a day overdue, which should put her group first and make
            // its worst status Gecikti.
            if (name == "Zeynep") await MedicineAsync(host, id, "Beloc", -1);
        }

        var groups = await host.Get<IReminderService>().GetPatientGroupsAsync(7);
        // Zeynep is first because of her overdue record. The patients due today follow in Turkish
        // order. Ahmet, due in 2 days, is last.
        Assert.Equal(["Zeynep Ak", "Cem Ak", "Çağla Ak", "Deniz Ak", "Irmak Ak", "İpek Ak", "Jale Ak", "Ahmet Ak"], groups.Select(g => g.PatientFullName));
        // Distinct keeps the first appearance of each status, so this checks the statuses in group
        // order: overdue, today, then waiting.
        Assert.Equal([ReminderStatus.Gecikti, ReminderStatus.Bugun, ReminderStatus.Bekliyor],
            groups.Select(g => g.WorstStatus).Distinct());
    }
}
