/*
 * Keeps invoices to the state social security institution in step with their payments and due
 * dates. Create and update validate the input, load the invoice group, and pass everything through
 * Apply. Apply copies the fields, sets the expected net, resolves the due date, and then calls
 * Recalculate. Recalculate rebuilds the paid and remaining totals and the status from the
 * invoice's payments. AddPaymentAsync saves a new payment and refreshes the same totals from the
 * stored rows. Status is derived and stored only when one of these write paths runs.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Infrastructure.Persistence;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

/// <summary>
/// Fatura katmanı. Üç kademeli tahmini vade + kullanıcı override (çift taraflı
/// aralık), statü türetme ve ödeme kaydı.
/// </summary>
public sealed class SgkInvoiceService : ISgkInvoiceService
{
    private readonly AppDbContext _db;
    private readonly IValidator<SgkInvoiceInput> _validator;
    private readonly ISgkCalculationService _calc;
    private readonly ISgkSettings _settings;
    /// <summary>
    /// Used only by DeriveStatus, which compares the final due date against today's date.
    /// </summary>
    private readonly IClock _clock;

    public SgkInvoiceService(
        AppDbContext db,
        IValidator<SgkInvoiceInput> validator,
        ISgkCalculationService calc,
        ISgkSettings settings,
        IClock clock)
    {
        _db = db;
        _validator = validator;
        _calc = calc;
        _settings = settings;
        _clock = clock;
    }

    /// <summary>
    /// Uses only the caller's override or the settings default, never a group term. For example, a
    /// null override with a default of 2 months previews the due date for a 2-month term.
    /// </summary>
    public DateOnly PreviewDueDate(int year, int month, int? termMonthsOverride) =>
        _calc.CalculateDueDate(year, month, termMonthsOverride ?? _settings.DefaultTermMonths, _settings.DefaultPaymentDay);

    public async Task<Result<Guid>> CreateAsync(SgkInvoiceInput input, CancellationToken ct = default)
    {
        var validation = await _validator.ValidateAsync(input, ct);
        // Only the first validation message is returned, even when several rules fail.
        if (!validation.IsValid) return Result.Basarisiz<Guid>(Error.Dogrulama(validation.Errors[0].ErrorMessage));

        var group = await _db.SgkInvoiceGroups.FirstOrDefaultAsync(g => g.Id == input.GroupId, ct);
        if (group is null) return Result.Basarisiz<Guid>(Error.Bulunamadi("Fatura grubu bulunamadı."));

        var invoice = new SgkInvoice();
        // The new invoice goes through the same Apply path as an update, so its derived totals and
        // status are set before the first save.
        Apply(invoice, input, group);

        await _db.SgkInvoices.AddAsync(invoice, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(invoice.Id);
    }

    public async Task<Result> UpdateAsync(Guid id, SgkInvoiceInput input, CancellationToken ct = default)
    {
        var validation = await _validator.ValidateAsync(input, ct);
        if (!validation.IsValid) return Result.Basarisiz(Error.Dogrulama(validation.Errors[0].ErrorMessage));

        // Payments are included so that Recalculate, called through Apply, sums the invoice's
        // recorded payments instead of an unloaded collection.
        var invoice = await _db.SgkInvoices.Include(i => i.Payments).FirstOrDefaultAsync(i => i.Id == id, ct);
        if (invoice is null) return Result.Basarisiz(Error.Bulunamadi("Fatura bulunamadı."));

        var group = await _db.SgkInvoiceGroups.FirstOrDefaultAsync(g => g.Id == input.GroupId, ct);
        if (group is null) return Result.Basarisiz(Error.Bulunamadi("Fatura grubu bulunamadı."));

        Apply(invoice, input, group);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var invoice = await _db.SgkInvoices.FirstOrDefaultAsync(i => i.Id == id, ct);
        if (invoice is null) return Result.Basarisiz(Error.Bulunamadi("Fatura bulunamadı."));

        // The row is flagged rather than removed, so its payments stay in the database.
        invoice.IsDeleted = true;
        invoice.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public Task<SgkInvoice?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.SgkInvoices.AsNoTracking()
            .Include(i => i.Group)
            .Include(i => i.Payments)
            .FirstOrDefaultAsync(i => i.Id == id, ct);

    public async Task<IReadOnlyList<SgkInvoice>> ListAsync(SgkInvoiceFilter filter, CancellationToken ct = default)
    {
        IQueryable<SgkInvoice> q = _db.SgkInvoices.AsNoTracking().Include(i => i.Group);
        if (filter.Year is { } year) q = q.Where(i => i.Year == year);
        if (filter.Month is { } month) q = q.Where(i => i.Month == month);
        if (filter.GroupId is { } groupId) q = q.Where(i => i.GroupId == groupId);
        if (filter.Status is { } status) q = q.Where(i => i.Status == status);
        // The Status filter compares against the stored value, which was set when the invoice was
        // last saved.
        return await q.OrderByDescending(i => i.Year).ThenByDescending(i => i.Month).ToListAsync(ct);
    }

    public async Task<Result> AddPaymentAsync(Guid invoiceId, SgkPaymentInput payment, CancellationToken ct = default)
    {
        // Zero and negative amounts are rejected before any database access.
        if (payment.Amount <= 0) return Result.Basarisiz(Error.Dogrulama("Ödeme tutarı 0'dan büyük olmalıdır."));

        var invoice = await _db.SgkInvoices.FirstOrDefaultAsync(i => i.Id == invoiceId, ct);
        if (invoice is null) return Result.Basarisiz(Error.Bulunamadi("Fatura bulunamadı."));

        await _db.SgkPayments.AddAsync(new SgkPayment
        {
            InvoiceId = invoiceId,
            Amount = payment.Amount,
            PaymentDate = payment.PaymentDate,
            Note = payment.Note
        }, ct);
        // The payment is saved first so that the query below also returns the new row.
        await _db.SaveChangesAsync(ct);

        // The invoice here is loaded without its Payments, so the totals are rebuilt from this
        // query rather than through Recalculate.
        var payments = await _db.SgkPayments.Where(p => p.InvoiceId == invoiceId).ToListAsync(ct);
        invoice.PaidAmount = payments.Sum(p => p.Amount);
        invoice.RemainingAmount = invoice.ExpectedNet - invoice.PaidAmount;
        // PaidDate becomes the latest payment date, or null when there are no payments.
        invoice.PaidDate = payments.OrderByDescending(p => p.PaymentDate).Select(p => (DateOnly?)p.PaymentDate).FirstOrDefault();
        invoice.Status = DeriveStatus(invoice);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> SetKatilimPaidAsync(Guid invoiceId, bool paid, CancellationToken ct = default)
    {
        var invoice = await _db.SgkInvoices.FirstOrDefaultAsync(i => i.Id == invoiceId, ct);
        if (invoice is null) return Result.Basarisiz(Error.Bulunamadi("Fatura bulunamadı."));

        // Status is not derived again here, since DeriveStatus does not read the co-payment
        // fields.
        invoice.KatilimPayiPaid = paid;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    private void Apply(SgkInvoice invoice, SgkInvoiceInput input, SgkInvoiceGroup group)
    {
        invoice.GroupId = input.GroupId;
        invoice.Year = input.Year;
        invoice.Month = input.Month;
        invoice.IssueDate = input.IssueDate;
        invoice.InvoiceNo = input.InvoiceNo;
        invoice.Amount = input.Amount;
        invoice.DeductionAmount = input.DeductionAmount;
        // For example, an amount of 10000 with a deduction of 1500 gives an expected net of 8500.
        invoice.ExpectedNet = input.Amount - input.DeductionAmount;

        // Termin ayı üçlüsü: fatura > grup > ayarlar (ilk dolu değer).
        var termMonths = input.TermMonthsOverride ?? group.DefaultTermMonths ?? _settings.DefaultTermMonths;
        // For example, with no invoice override, a group default of 3 and a settings default of 2,
        // the term is 3 months.
        invoice.DefaultTermMonths = termMonths;
        invoice.CalculatedDueDate = _calc.CalculateDueDate(input.Year, input.Month, termMonths, _settings.DefaultPaymentDay);
        invoice.UserDefinedDueDate = input.UserDefinedDueDate;
        // The final date is resolved by the calculation service from the computed date and the
        // user's date, while the user's end date is stored as given.
        invoice.FinalDueDate = _calc.ResolveFinalDueDate(invoice.CalculatedDueDate, input.UserDefinedDueDate);
        invoice.FinalDueDateEnd = input.UserDefinedDueDateEnd;

        invoice.KatilimPayiAmount = input.KatilimPayiAmount;
        invoice.KatilimPayiPaymentDate = input.KatilimPayiPaymentDate;
        invoice.Note = input.Note;

        Recalculate(invoice);
    }

    private void Recalculate(SgkInvoice invoice)
    {
        // Totals are always rebuilt from the whole payment list rather than adjusted step by step,
        // so edits to Amount or DeductionAmount move RemainingAmount straight away.
        invoice.PaidAmount = invoice.Payments.Sum(p => p.Amount);
        invoice.RemainingAmount = invoice.ExpectedNet - invoice.PaidAmount;
        invoice.PaidDate = invoice.Payments.OrderByDescending(p => p.PaymentDate)
            .Select(p => (DateOnly?)p.PaymentDate).FirstOrDefault();
        invoice.Status = DeriveStatus(invoice);
    }

    private SgkInvoiceStatus DeriveStatus(SgkInvoice invoice)
    {
        // Checks run in order, and the first match wins. With an expected net of 8500, payments of
        // 8500 give TamamiOdendi and payments of 400 give KismiOdendi. With no payments and a due date
        // before today, the result is Gecikti. If the expected net is zero or less, TamamiOdendi is
        // never returned.
        if (invoice.ExpectedNet > 0 && invoice.PaidAmount >= invoice.ExpectedNet) return SgkInvoiceStatus.TamamiOdendi;
        if (invoice.PaidAmount > 0) return SgkInvoiceStatus.KismiOdendi;
        if (invoice.FinalDueDate is { } due && due < _clock.Today) return SgkInvoiceStatus.Gecikti;
        return SgkInvoiceStatus.OdemeBekleniyor;
    }
}
