/*
 * Jobs 13 to 19 through the container: calendar, SGK invoices, warehouses and their payment
 * reminder, the monthly finance report, users and settings; then the status derivations and the
 * due-payment window these jobs rest on.
 */
using EczaneAjandam.Application.Agenda;
using EczaneAjandam.Application.Calendar;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Application.Reports;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Users;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Application.WhatsApp;
using UglyToad.PdfPig;

namespace EczaneAjandam.Tests.Jobs;

public class OfficeJobsTests
{
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Now);

    /// <summary>
    /// Creates an SGK invoice for the current month under the first listed group, numbered F-1. The
    /// net is amount minus deduction: 1000 and 200 leave 800. A null due leaves the final due date
    /// to the service's own calculation, as the SGK test checks against its preview. Indexing [0]
    /// throws if no group is listed, so the helper depends on one existing right after startup.
    /// </summary>
    private static async Task<Guid> InvoiceAsync(AppHost host, decimal amount, decimal deduction, DateOnly? due) =>
        (await host.Get<ISgkInvoiceService>().CreateAsync(new SgkInvoiceInput(
            (await host.Get<ISgkInvoiceGroupService>().ListAsync())[0].Id, Today.Year, Today.Month, null, "F-1",
            amount, deduction, null, due, null, 0m, null, null))).Value;

    /// <summary>
    /// Opens a statement dated today for the first listed warehouse. Total minus returns is the net
    /// that statement statuses are measured against: 1000 and 100 give the 900 in the warehouse
    /// test.
    /// </summary>
    private static async Task<Guid> StatementAsync(AppHost host, decimal total, decimal returns = 0) =>
        (await host.Get<IWarehouseStatementService>().CreateStatementAsync(new WarehouseStatementInput(
            (await host.Get<IWarehouseService>().ListAsync())[0].Id, Today.Year, Today.Month, Today, total, returns, 0, 0, null))).Value;

    // One statement service for a whole flow, as a warehouse screen keeps one for its lifetime.
    private static async Task<Guid> LineAsync(IWarehouseStatementService ws, Guid statement, string invoiceNo, decimal amount, DateOnly? due) =>
        (await ws.AddItemAsync(statement, new WarehouseItemInput(
            invoiceNo, "Parol x2", 2, amount, TermType.Gun60, null, VadeStartBasis.EkstreTarihi, null, due, null))).Value;

    /// <summary>
    /// Records a payment dated today against one statement line. The tests pay a line's full amount
    /// to settle it and less to leave it partly paid.
    /// </summary>
    private static Task Pay(IWarehouseStatementService ws, Guid line, decimal amount) =>
        ws.AddItemPaymentAsync(line, new WarehousePaymentInput(amount, Today, null));

    [Fact]
    public async Task Calendar_MonthHoldsMedicineSgkWarehouseAndAgenda_AndTheDayListsThem()
    {
        using var host = await AppHost.StartAsync();
        // Ten days ahead is at most in next month, so the day always falls inside the window
        // loaded below, from last month through three months ahead.
        var day = Today.AddDays(10);
        var patient = await host.Get<IPatientService>().CreateAsync(new PatientInput("Ayşe", "Yılmaz", "12345678901", null,
            Gender.Kadin, null, [new PatientContactInput(null, "0532 123 45 67", null, true, true)], []));
        await host.Get<IMedicineRecordService>().AddAsync(patient.Value, new MedicineRecordInput(
            "Parol", "2X1", Today, null, null, 1, null, null, null, false, null, null, day, true));
        // This second record is cancelled through the reminder action. The day list below expects
        // a single medicine entry, Parol, so a cancelled reminder must not reach the calendar.
        var cancelled = await host.Get<IMedicineRecordService>().AddAsync(patient.Value, new MedicineRecordInput(
            "Coraspin", "1X1", Today, null, null, 1, null, null, null, false, null, null, day, true));
        await host.Get<IReminderActionService>().ApplyResultAsync(new ReminderActionRequest(
            patient.Value, [cancelled.Value], ReminderStatus.IptalEdildi, "Ayşe", "05321234567", "", "Coraspin"));
        await InvoiceAsync(host, 1000, 0, day);
        // Due one day later and paid in full. Together with line D-2, which is also due a day
        // later and paid, it checks that settled items drop off the calendar.
        var paid = await InvoiceAsync(host, 500, 0, day.AddDays(1));
        await host.Get<ISgkInvoiceService>().AddPaymentAsync(paid, new SgkPaymentInput(500, Today, null));
        var ws = host.Get<IWarehouseStatementService>();
        var statement = await StatementAsync(host, 800);
        await LineAsync(ws, statement, "D-1", 500, day);
        await Pay(ws, await LineAsync(ws, statement, "D-2", 300, day.AddDays(1)), 300);
        await host.Get<IAgendaService>().CreateAsync(new AgendaItemInput(
            "Eczacı odası toplantısı", null, day, new TimeOnly(10, 0), null, 0, true, AgendaRecurrence.TekSefer));

        // The calendar page loads the month before through three months after.
        var month = new DateOnly(Today.Year, Today.Month, 1);
        var events = await host.Get<ICalendarService>().GetEventsAsync(month.AddMonths(-1), month.AddMonths(3));

        var dayList = events.Where(e => e.Date == day).ToList();
        // One entry of each kind is expected on the day, in this order. The unpaid 1000 invoice
        // and the unpaid line D-1 supply the SGK and warehouse entries.
        Assert.Equal([CalendarEventType.Ilac, CalendarEventType.Sgk, CalendarEventType.Depo, CalendarEventType.Ajanda],
            dayList.Select(e => e.Type));
        Assert.Equal(("Ayşe Yılmaz", "Parol"), (dayList[0].Title, dayList[0].Subtitle));
        // Only the agenda item carries a time, 10:00, at index 3 of the day list.
        Assert.Equal(new TimeOnly(10, 0), dayList[3].Time);
        Assert.DoesNotContain(events, e => e.Date == day.AddDays(1)); // the paid invoice and the paid line
    }

    [Fact]
    public async Task Sgk_InvoiceWithDuePreview_PaymentsShareFlagGroupsAndFilter()
    {
        using var host = await AppHost.StartAsync();
        var groups = host.Get<ISgkInvoiceGroupService>();
        var sgk = host.Get<ISgkInvoiceService>();
        var group = (await groups.CreateAsync(new SgkGroupInput("Raporlu İlaçlar", null))).Value;
        // With no override (null), the previewed due date must equal the calculation service's
        // result for the same month with the arguments 3 and 15.
        var preview = sgk.PreviewDueDate(Today.Year, Today.Month, null);
        Assert.Equal(host.Get<ISgkCalculationService>().CalculateDueDate(Today.Year, Today.Month, 3, 15), preview);

        // 10000 less a deduction of 1500 leaves the 8500 remaining asserted below. With no payment
        // yet, the status is OdemeBekleniyor.
        var id = (await sgk.CreateAsync(new SgkInvoiceInput(group, Today.Year, Today.Month, null, "F-9",
            10000, 1500, null, null, null, 250, null, null))).Value;
        var invoice = await sgk.GetAsync(id);
        Assert.Equal((preview, 8500m, SgkInvoiceStatus.OdemeBekleniyor), (invoice!.FinalDueDate, invoice.RemainingAmount, invoice.Status));

        // Paying 5000 of 8500 gives KismiOdendi. The next 3500 brings the remainder to 0 and the
        // status to TamamiOdendi, and both payments stay listed.
        Assert.True((await sgk.AddPaymentAsync(id, new SgkPaymentInput(5000, Today, null))).IsSuccess);
        Assert.Equal(SgkInvoiceStatus.KismiOdendi, (await sgk.GetAsync(id))!.Status);
        await sgk.AddPaymentAsync(id, new SgkPaymentInput(3500, Today, null));
        // The flag is set separately from the payments; the payment count must still be 2
        // afterwards.
        await sgk.SetKatilimPaidAsync(id, true);
        invoice = await sgk.GetAsync(id);
        Assert.Equal((SgkInvoiceStatus.TamamiOdendi, 0m, true, 2),
            (invoice!.Status, invoice.RemainingAmount, invoice.KatilimPayiPaid, invoice.Payments.Count));

        // A second, unpaid invoice goes under the first listed group. Each filter below must
        // single out one invoice: year, month and TamamiOdendi give only id; the first group gives
        // only other; last year gives none.
        var other = await InvoiceAsync(host, 700, 0, null);
        Assert.Equal(id, Assert.Single(await sgk.ListAsync(new SgkInvoiceFilter(Today.Year, Today.Month, null, SgkInvoiceStatus.TamamiOdendi))).Id);
        Assert.Equal(other, Assert.Single(await sgk.ListAsync(new SgkInvoiceFilter(null, null, (await groups.ListAsync())[0].Id, null))).Id);
        Assert.Empty(await sgk.ListAsync(new SgkInvoiceFilter(Today.Year - 1, null, null, null)));

        Assert.True((await groups.DeleteAsync(group)).IsFailure); // an invoice still uses it
        // Once the invoice is deleted, nothing uses the group any more, so its delete must now
        // succeed.
        Assert.True((await sgk.DeleteAsync(id)).IsSuccess);
        Assert.True((await groups.DeleteAsync(group)).IsSuccess);
        Assert.DoesNotContain(await groups.ListAsync(), g => g.Id == group);
    }

    [Fact]
    public async Task Warehouse_StatementLinesPaymentsAndReturns_GiveStatusesWarningsAndDuePayments()
    {
        using var host = await AppHost.StartAsync();
        var warehouses = host.Get<IWarehouseService>();
        // A separate warehouse with no statement is created, renamed and deleted. Unlike the
        // warehouse at the end of this test, nothing blocks its delete.
        var depot = (await warehouses.CreateAsync(new WarehouseInput("Yeni Depo", "Merkez", null, null, null))).Value;
        Assert.True((await warehouses.UpdateAsync(depot, new WarehouseInput("Yeni Depo A.Ş.", null, "Ali", null, null))).IsSuccess);
        Assert.Contains(await warehouses.ListAsync(), w => w.Name == "Yeni Depo A.Ş.");
        Assert.True((await warehouses.DeleteAsync(depot)).IsSuccess);
        Assert.DoesNotContain(await warehouses.ListAsync(), w => w.Id == depot);

        var ws = host.Get<IWarehouseStatementService>();
        var statement = await StatementAsync(host, 1000, 100); // net 900
        // Lines of 600 and 250 sum to 850, which is 50 short of the 900 net; that gap is the
        // ItemsVsNetDifference asserted below.
        var a = await LineAsync(ws, statement, "A1", 600, Today.AddDays(2));
        var b = await LineAsync(ws, statement, "B1", 250, Today.AddDays(5));
        // Only the EkstredenDusecek return counts as pending (150). The 40 return handled as Diger
        // is left out of the asserted total.
        var pending = (await ws.AddReturnAsync(statement, new WarehouseReturnInput("I1", "Kırık kutu", 1, 150, Today, ReturnHandling.EkstredenDusecek, null))).Value;
        await ws.AddReturnAsync(statement, new WarehouseReturnInput("I2", "Miad", 1, 40, Today, ReturnHandling.Diger, null));
        Assert.Equal((150m, 50m), (await ws.PendingReturnAmountAsync(statement), await ws.ItemsVsNetDifferenceAsync(statement)));
        // A 3-day window holds only A1, due in 2 days, carrying the 150 pending return. Seven days
        // also takes B1, due in 5.
        var soon = Assert.Single(await ws.GetDuePaymentsAsync(3));
        Assert.Equal(("Fatura A1", 600m, 150m), (soon.Description, soon.Remaining, soon.PendingReturn));
        Assert.Equal(2, (await ws.GetDuePaymentsAsync(7)).Count);

        // Paying 200 of 600 makes both the line and the statement KismiOdendi. The later 400
        // settles A1, so only B1 stays in the 7-day list.
        await Pay(ws, a, 200);
        var s = await ws.GetStatementAsync(statement);
        Assert.Equal((WarehouseStatus.KismiOdendi, WarehouseStatus.KismiOdendi), (s!.Items.Single(i => i.Id == a).Status, s.Status));
        await Pay(ws, a, 400);
        Assert.Equal("Fatura B1", Assert.Single(await ws.GetDuePaymentsAsync(7)).Description);

        // The statement detail: a line edited, the header edited as the return comes off, a line paid and deleted.
        await ws.UpdateItemAsync(b, new WarehouseItemInput("B1", "Parol", 3, 300, TermType.Gun30, null, VadeStartBasis.EkstreTarihi, null, null, null));
        // B1 raised from 250 to 300 brings the lines to 900, equal to the net, so the difference
        // is 0.
        Assert.Equal(0m, await ws.ItemsVsNetDifferenceAsync(statement));
        // Returns raised to 250 make the net 1000 − 250 = 750, the NetPayable asserted below.
        await ws.UpdateStatementAsync(statement, new WarehouseStatementInput(Guid.Empty, Today.Year, Today.Month, Today, 1000, 250, 0, 0, null));
        await ws.DeleteReturnAsync(pending);
        Assert.Equal(0m, await ws.PendingReturnAmountAsync(statement));
        // Paid is now 600 + 150 = 750, equal to the net, so the statement is TamamiOdendi even
        // though B1 has 150 left. B1 has no due date and a Gun30 term counted from the statement
        // date (today), which gives today + 30.
        await Pay(ws, b, 150);
        s = await ws.GetStatementAsync(statement);
        Assert.Equal((750m, 0m, WarehouseStatus.TamamiOdendi, Today.AddDays(30)),
            (s!.NetPayable, s.RemainingAmount, s.Status, s.Items.Single(i => i.Id == b).FinalDueDate));
        // Deleting B1 takes its 150 payment with it. Paid falls to 600, below the 750 net, and the
        // statement returns to KismiOdendi.
        await ws.DeleteItemAsync(b);
        s = await ws.GetStatementAsync(statement);
        Assert.Equal((600m, WarehouseStatus.KismiOdendi, 1), (s!.PaidAmount, s.Status, s.Items.Count));
        Assert.True((await warehouses.DeleteAsync(s.WarehouseId)).IsFailure); // it has a statement
    }

    [Fact]
    public async Task MonthlyReport_PdfHoldsTheMonthsReceivablesPayablesAndTotals()
    {
        using var host = await AppHost.StartAsync();
        await host.Get<IPharmacyProfileService>().SaveAsync(new PharmacyInput("Şifa Eczanesi", "Ayşe", null, null, null));
        // The first day of next month is the report month; each invoice and line below is placed
        // inside or outside it by its due date.
        var month = new DateOnly(Today.Year, Today.Month, 1).AddMonths(1);
        // Net 8500 (10000 less 1500) is the only receivable. The 999 invoice falls in the month
        // after, and the 300 invoice is paid in full.
        await InvoiceAsync(host, 10000, 1500, month.AddDays(14));
        await InvoiceAsync(host, 999, 0, month.AddMonths(1)); // the month after
        var paid = await InvoiceAsync(host, 300, 0, month);
        await host.Get<ISgkInvoiceService>().AddPaymentAsync(paid, new SgkPaymentInput(300, Today, null));
        var ws = host.Get<IWarehouseStatementService>();
        var statement = await StatementAsync(host, 3000);
        // Payables are the unpaid 1234.5 plus the 600 left on A2 after 400 is paid: 1834.5 in two
        // items.
        await LineAsync(ws, statement, "A1", 1234.5m, month.AddDays(9));
        await Pay(ws, await LineAsync(ws, statement, "A2", 1000, month.AddDays(20)), 400);

        var reports = host.Get<IReportService>();
        var report = await reports.GetMonthlyAsync(month.Year, month.Month);
        Assert.Equal((1, 2, 8500m, 1834.5m), (report.Receivables.Count, report.Payables.Count, report.TotalReceivable, report.TotalPayable));

        // The PDF is read back with PdfPig and its page text is joined. Amounts are expected in
        // Turkish form, with dot thousands and comma decimals. 6.665,50 is 8500 minus 1834.5.
        using var pdf = PdfDocument.Open(await reports.GeneratePdfAsync(report));
        var text = string.Concat(pdf.GetPages().Select(p => p.Text));
        foreach (var expected in new[] { "Şifa Eczanesi", report.MonthName, "Fatura A1", "Kısmi ödendi",
                     "Toplam alacak: 8.500,00", "Toplam verecek: 1.834,50", "6.665,50" })
            Assert.Contains(expected, text);
    }

    [Fact]
    public async Task Users_RightsOfANonAdministrator_AndTheLastAdministratorStays()
    {
        using var host = await AppHost.StartAsync();
        var users = host.Get<IUserService>();
        var admin = (await users.CreateFirstAdminAsync("Ayşe", "parola123")).Value;
        // After the name, UserInput is read as the admin flag followed by four rights, in the same
        // order as the tuple asserted below. For example, the update passes false, false, false,
        // true, true, and the asserted IsAdmin, CanPatients, CanSgk, CanWarehouse and CanReports
        // match.
        var clerk = (await users.CreateAsync(new UserInput("Mehmet", false, true, true, false, false), "kalfa1")).Value;
        Assert.True((await users.UpdatePermissionsAsync(clerk, new UserInput("Mehmet Kaya", false, false, false, true, true))).IsSuccess);
        var u = (await users.ListAsync()).Single(x => x.Id == clerk);
        Assert.Equal(("Mehmet Kaya", "Çalışan", false, false, false, true, true),
            (u.DisplayName, u.Role, u.IsAdmin, u.CanPatients, u.CanSgk, u.CanWarehouse, u.CanReports));
        // The only administrator can be neither deleted nor stripped of admin. The failed update
        // must leave IsAdmin true.
        Assert.True((await users.DeleteAsync(admin)).IsFailure);
        Assert.True((await users.UpdatePermissionsAsync(admin, new UserInput("Ayşe", false, true, true, true, true))).IsFailure);
        Assert.True((await users.ListAsync()).Single(x => x.Id == admin).IsAdmin);

        // Making the clerk an administrator with an empty name keeps the old name and turns every
        // right on, even though the input passes false for them.
        await users.UpdatePermissionsAsync(clerk, new UserInput("", true, false, false, false, false));
        u = (await users.ListAsync()).Single(x => x.Id == clerk);
        Assert.True(u is { DisplayName: "Mehmet Kaya", IsAdmin: true, CanPatients: true, CanSgk: true, CanWarehouse: true, CanReports: true });
        // With a second administrator present, the first can now be deleted. The clerk, now the
        // last administrator, cannot.
        Assert.True((await users.DeleteAsync(admin)).IsSuccess);
        Assert.True((await users.DeleteAsync(clerk)).IsFailure);
        Assert.Equal(clerk, Assert.Single(await users.ListAsync()).Id);
    }

    [Fact]
    public async Task Settings_ProfileSwitchesTemplatesOwnPasswordAndRecoveryCode_AreKept()
    {
        using var host = await AppHost.StartAsync();
        var admin = (await host.Get<IUserService>().CreateFirstAdminAsync("Ayşe", "parola123")).Value;
        var security = host.Get<ISecurityService>();
        // On a fresh database, auto-lock is 0 and both switches are on.
        Assert.Equal((0, true, true), (await security.GetAutoLockMinutesAsync(),
            await security.GetWarehouseReminderEnabledAsync(), await security.GetUpdateCheckEnabledAsync()));

        // The name is given with surrounding spaces and must read back trimmed.
        await host.Get<IPharmacyProfileService>().SaveAsync(new PharmacyInput(" Şifa Eczanesi ", "Ayşe Yılmaz", "0212 000 00 00", "Kadıköy", null));
        await security.SetAutoLockMinutesAsync(15);
        await security.SetWarehouseReminderEnabledAsync(false);
        await security.SetUpdateCheckEnabledAsync(false);
        await host.Get<IMessageTemplateService>().UpdateAsync(TemplateKeys.Yakin, "Sayın {AliciAdi}, {HastaAdiSoyadi} için ilaçlar hazır.");
        Assert.True((await host.Get<IUserService>().ChangePasswordAsync(admin, "yeniParola")).IsSuccess);
        var code = await security.GenerateRecoveryCodeAsync();

        var profile = await host.Get<IPharmacyProfileService>().GetAsync();
        Assert.Equal(("Şifa Eczanesi", "Kadıköy"), (profile.Name, profile.Address));
        // A service from a new scope, so the values are checked without relying on the instance
        // that wrote them.
        security = host.Get<ISecurityService>();
        Assert.Equal((15, false, false), (await security.GetAutoLockMinutesAsync(),
            await security.GetWarehouseReminderEnabledAsync(), await security.GetUpdateCheckEnabledAsync()));
        var templates = host.Get<IMessageTemplateService>();
        Assert.Equal("Sayın {AliciAdi}, {HastaAdiSoyadi} için ilaçlar hazır.", await templates.GetBodyAsync(TemplateKeys.Yakin));
        // The Hasta template was not edited and must still hold its {IlacListesi} placeholder.
        Assert.Contains("{IlacListesi}", await templates.GetBodyAsync(TemplateKeys.Hasta));
        Assert.NotNull(await host.Get<IUserService>().AuthenticateAsync(admin, "yeniParola"));
        Assert.True(await security.VerifyRecoveryCodeAsync(code));
    }

    [Theory]
    [InlineData(-1, 1000, 0, 0, SgkInvoiceStatus.Gecikti)]
    [InlineData(0, 1000, 0, 0, SgkInvoiceStatus.OdemeBekleniyor)]   // due today is not late
    [InlineData(-1, 1000, 0, 400, SgkInvoiceStatus.KismiOdendi)]    // a payment outranks late
    [InlineData(5, 1000, 200, 800, SgkInvoiceStatus.TamamiOdendi)]  // against the net after the deduction
    [InlineData(5, 500, 500, 100, SgkInvoiceStatus.KismiOdendi)]    // a zero net is never fully paid
    public async Task Sgk_StatusFromPaymentsAndDueDate(int dueInDays, int amount, int deduction, int paid, SgkInvoiceStatus expected)
    {
        using var host = await AppHost.StartAsync();
        // Each row sets only the due offset from today, the amounts, and one optional payment; the
        // status is read once at the end.
        var id = await InvoiceAsync(host, amount, deduction, Today.AddDays(dueInDays));
        if (paid > 0) await host.Get<ISgkInvoiceService>().AddPaymentAsync(id, new SgkPaymentInput(paid, Today, null));
        Assert.Equal(expected, (await host.Get<ISgkInvoiceService>().GetAsync(id))!.Status);
    }

    [Theory]
    [InlineData(-1, 0, WarehouseStatus.Gecikti, WarehouseStatus.Gecikti)]
    [InlineData(0, 0, WarehouseStatus.OdemeBekleniyor, WarehouseStatus.OdemeBekleniyor)]
    [InlineData(-1, 100, WarehouseStatus.KismiOdendi, WarehouseStatus.KismiOdendi)]
    [InlineData(-1, 500, WarehouseStatus.TamamiOdendi, WarehouseStatus.KismiOdendi)] // the statement's net is 800
    public async Task Warehouse_LineAndStatementStatus(int dueInDays, int paid, WarehouseStatus line, WarehouseStatus statement)
    {
        using var host = await AppHost.StartAsync();
        var ws = host.Get<IWarehouseStatementService>();
        var id = await StatementAsync(host, 800);
        // The statement net is 800 and the single line is 500. Paying 500 settles the line but
        // leaves 300 on the statement, which gives the last row's differing statuses.
        var item = await LineAsync(ws, id, "A1", 500, Today.AddDays(dueInDays));
        if (paid > 0) await Pay(ws, item, paid);
        var s = await ws.GetStatementAsync(id);
        Assert.Equal((line, statement), (s!.Items.Single().Status, s.Status));
    }

    [Fact]
    public async Task DuePayments_TakeOverdueAndTheLastDay_LeaveOutLaterPaidAndDeletedLines()
    {
        using var host = await AppHost.StartAsync();
        var ws = host.Get<IWarehouseStatementService>();
        var statement = await StatementAsync(host, 5000);
        // Lines are due 30 days ago and in 3, 4, 7 and 8 days. A window of n days takes every
        // unpaid line due by today + n, including overdue ones: 3 gives G-30 and G3, while 7 adds
        // G4 and G7 but not G8.
        foreach (var days in new[] { -30, 3, 4, 7, 8 })
            await LineAsync(ws, statement, $"G{days}", 100, Today.AddDays(days));
        // A line due today but fully paid, and a line due today on a statement that is then
        // deleted, must both stay out of either list.
        await Pay(ws, await LineAsync(ws, statement, "Paid", 100, Today), 100);
        var deleted = await StatementAsync(host, 100);
        await LineAsync(ws, deleted, "Deleted", 100, Today);
        await ws.DeleteStatementAsync(deleted);

        Assert.Equal(["Fatura G-30", "Fatura G3"], (await ws.GetDuePaymentsAsync(3)).Select(d => d.Description));
        Assert.Equal(["Fatura G-30", "Fatura G3", "Fatura G4", "Fatura G7"], (await ws.GetDuePaymentsAsync(7)).Select(d => d.Description));
    }
}
