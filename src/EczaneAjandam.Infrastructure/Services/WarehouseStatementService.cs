/*
 * Records a pharmacy's supplier statements, their invoice lines, payments and returns, and keeps
 * the stored totals consistent after each change. Every write that changes item amounts or
 * payments saves its change first. It then calls RecomputeStatementAsync, which reloads the
 * statement's items, sums their PaidAmount into the statement and derives its status again. Item
 * due dates always go through the calculation service in the same order: base date, calculated due
 * date, then final due date. Status checks compare against the injected clock's date, and deletes
 * only set IsDeleted and DeletedAt. GetDuePaymentsAsync pairs open items due up to a horizon with
 * per-statement pending return totals.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

/// <summary>Depo ekstresi/kalemi/ödeme/iadesi CRUD + depo yaşlandırma. net = NetPayable - ödenmiş.</summary>
public sealed class WarehouseStatementService : IWarehouseStatementService
{
    /// <summary>
    /// Indexed by Month minus one in GetDuePaymentsAsync. The index is clamped, so an out-of-range
    /// month such as 0 or 13 still picks the first or last name.
    /// </summary>
    private static readonly string[] MonthNames = { "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };

    private readonly AppDbContext _db;
    /// <summary>
    /// Supplies net payable, base date and due date rules. This class never computes those values
    /// itself and only stores what the service returns.
    /// </summary>
    private readonly IWarehouseCalculationService _calc;
    /// <summary>
    /// Source of "today" for overdue status checks and for the due-payment horizon.
    /// </summary>
    private readonly IClock _clock;

    public WarehouseStatementService(AppDbContext db, IWarehouseCalculationService calc, IClock clock)
        => (_db, _calc, _clock) = (db, calc, clock);

    /// <summary>
    /// Rejects an unknown warehouse before anything is written. A new statement has no items or
    /// payments, so RemainingAmount is set equal to the computed net and status starts as Olusturuldu,
    /// without calling RecomputeStatementAsync.
    /// </summary>
    public async Task<Result<Guid>> CreateStatementAsync(WarehouseStatementInput input, CancellationToken ct = default)
    {
        if (!await _db.Warehouses.AnyAsync(w => w.Id == input.WarehouseId, ct))
            return Result.Basarisiz<Guid>(Error.Bulunamadi("Depo bulunamadı."));

        var net = _calc.NetPayable(input.TotalPurchase, input.ReturnAmount, input.Discount, input.Offset);
        var statement = new WarehouseStatement
        {
            WarehouseId = input.WarehouseId, Year = input.Year, Month = input.Month, StatementDate = input.StatementDate,
            TotalPurchase = input.TotalPurchase, ReturnAmount = input.ReturnAmount, Discount = input.Discount, Offset = input.Offset,
            NetPayable = net, RemainingAmount = net, Status = WarehouseStatus.Olusturuldu, Note = input.Note
        };
        await _db.WarehouseStatements.AddAsync(statement, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(statement.Id);
    }

    /// <summary>
    /// Only header fields change here. PaidAmount, RemainingAmount and Status are left to the
    /// recompute, which uses the new NetPayable. For example, a net of 1000 with 400 already paid
    /// through items gives a remaining amount of 600.
    /// </summary>
    public async Task<Result> UpdateStatementAsync(Guid statementId, WarehouseStatementInput input, CancellationToken ct = default)
    {
        var statement = await _db.WarehouseStatements.FirstOrDefaultAsync(s => s.Id == statementId, ct);
        if (statement is null) return Result.Basarisiz(Error.Bulunamadi("Ekstre bulunamadı."));

        statement.Year = input.Year; statement.Month = input.Month; statement.StatementDate = input.StatementDate;
        statement.TotalPurchase = input.TotalPurchase; statement.ReturnAmount = input.ReturnAmount;
        statement.Discount = input.Discount; statement.Offset = input.Offset;
        statement.NetPayable = _calc.NetPayable(input.TotalPurchase, input.ReturnAmount, input.Discount, input.Offset);
        statement.Note = input.Note;
        await _db.SaveChangesAsync(ct);
        await RecomputeStatementAsync(statementId, ct);
        return Result.Basarili();
    }

    /// <summary>
    /// Amount validation runs before the lookup. Every derived field is rebuilt from the new input
    /// rather than patched, so due dates and totals always match the stored terms.
    /// </summary>
    public async Task<Result> UpdateItemAsync(Guid itemId, WarehouseItemInput input, CancellationToken ct = default)
    {
        if (input.ItemAmount <= 0)
            return Result.Basarisiz(Error.Dogrulama("Kalem tutarı 0'dan büyük olmalıdır."));
        var item = await _db.WarehouseStatementItems.FirstOrDefaultAsync(i => i.Id == itemId, ct);
        if (item is null) return Result.Basarisiz(Error.Bulunamadi("Kalem bulunamadı."));
        var statement = await _db.WarehouseStatements.FirstOrDefaultAsync(s => s.Id == item.StatementId, ct);
        // The base date falls back from the statement's date to the item's previous BaseDate and
        // then to the local current date. That last step uses DateTime.Now, not the injected
        // clock.
        var statementDate = statement?.StatementDate ?? item.BaseDate ?? DateOnly.FromDateTime(DateTime.Now);
        var baseDate = _calc.ResolveBaseDate(input.VadeStartBasis, statementDate, input.ManualBaseDate);
        var calcDue = _calc.CalculateDueDate(baseDate, input.TermType, input.CustomTermDays);
        item.InvoiceNo = input.InvoiceNo; item.Description = input.Description;
        // A quantity of zero or less is stored as 1, the same rule used when adding items and
        // returns.
        item.Quantity = input.Quantity <= 0 ? 1 : input.Quantity; item.ItemAmount = input.ItemAmount;
        item.TermType = input.TermType; item.CustomTermDays = input.CustomTermDays;
        item.VadeStartBasis = input.VadeStartBasis; item.ManualBaseDate = input.ManualBaseDate;
        item.BaseDate = baseDate; item.CalculatedDueDate = calcDue;
        item.UserDefinedDueDate = input.UserDefinedDueDate;
        item.FinalDueDate = _calc.ResolveFinalDueDate(calcDue, input.UserDefinedDueDate);
        // The end date is copied straight from input and never passes through the calculation
        // service.
        item.FinalDueDateEnd = input.UserDefinedDueDateEnd;
        // PaidAmount is summed again from stored payments, so lowering ItemAmount keeps the totals
        // consistent. For example, cutting 500 to 300 with 350 paid gives a remaining amount of
        // -50, and status becomes TamamiOdendi because 350 >= 300.
        var payments = await _db.WarehousePayments.Where(p => p.ItemId == itemId).ToListAsync(ct);
        item.PaidAmount = payments.Sum(p => p.Amount);
        item.RemainingAmount = item.ItemAmount - item.PaidAmount;
        item.Status = DeriveItemStatus(item.PaidAmount, item.ItemAmount, item.FinalDueDate);
        await _db.SaveChangesAsync(ct);
        await RecomputeStatementAsync(item.StatementId, ct);
        return Result.Basarili();
    }

    /// <summary>
    /// Soft-deletes the statement together with its items, those items' payments and its returns.
    /// All of them get one shared timestamp and are written in a single SaveChangesAsync. No
    /// recompute runs because the statement itself is flagged.
    /// </summary>
    public async Task<Result> DeleteStatementAsync(Guid statementId, CancellationToken ct = default)
    {
        var statement = await _db.WarehouseStatements.FirstOrDefaultAsync(s => s.Id == statementId, ct);
        if (statement is null) return Result.Basarisiz(Error.Bulunamadi("Ekstre bulunamadı."));
        var now = DateTime.Now;
        statement.IsDeleted = true; statement.DeletedAt = now;
        var items = await _db.WarehouseStatementItems.Where(i => i.StatementId == statementId).ToListAsync(ct);
        var itemIds = items.Select(i => i.Id).ToList();
        // Payments carry no statement id, so they are found through the ids of the statement's
        // items.
        var payments = await _db.WarehousePayments.Where(p => itemIds.Contains(p.ItemId)).ToListAsync(ct);
        var returns = await _db.WarehouseReturns.Where(r => r.StatementId == statementId).ToListAsync(ct);
        // The Concat<BaseEntity> upcast lets the three entity lists share one loop. This works
        // because all three derive from BaseEntity.
        foreach (BaseEntity e in items.Concat<BaseEntity>(payments).Concat(returns))
        { e.IsDeleted = true; e.DeletedAt = now; }
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    /// <summary>
    /// After flagging the item, the statement totals and status are derived again.
    /// </summary>
    public async Task<Result> DeleteItemAsync(Guid itemId, CancellationToken ct = default)
    {
        var item = await _db.WarehouseStatementItems.FirstOrDefaultAsync(i => i.Id == itemId, ct);
        if (item is null) return Result.Basarisiz(Error.Bulunamadi("Kalem bulunamadı."));
        item.IsDeleted = true; item.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        await RecomputeStatementAsync(item.StatementId, ct);
        return Result.Basarili();
    }

    /// <summary>
    /// Returns an untracked snapshot with warehouse, items and returns loaded, or null if the
    /// statement does not exist. Changes made to the result are not saved by a later
    /// SaveChangesAsync.
    /// </summary>
    public Task<WarehouseStatement?> GetStatementAsync(Guid statementId, CancellationToken ct = default)
        => _db.WarehouseStatements.AsNoTracking()
            .Include(s => s.Warehouse).Include(s => s.Items).Include(s => s.Returns)
            .FirstOrDefaultAsync(s => s.Id == statementId, ct);

    /// <summary>
    /// The statement's existence is checked before the amount. A return never changes statement or
    /// item totals. Its amount shows up only through PendingReturnAmountAsync and
    /// GetDuePaymentsAsync, and only when Handling is EkstredenDusecek.
    /// </summary>
    public async Task<Result<Guid>> AddReturnAsync(Guid statementId, WarehouseReturnInput input, CancellationToken ct = default)
    {
        if (!await _db.WarehouseStatements.AnyAsync(s => s.Id == statementId, ct))
            return Result.Basarisiz<Guid>(Error.Bulunamadi("Ekstre bulunamadı."));
        if (input.Amount <= 0) return Result.Basarisiz<Guid>(Error.Dogrulama("İade tutarı 0'dan büyük olmalıdır."));

        var entity = new WarehouseReturn
        {
            StatementId = statementId, InvoiceNo = input.InvoiceNo, Description = input.Description,
            Quantity = input.Quantity <= 0 ? 1 : input.Quantity, Amount = input.Amount,
            ReturnDate = input.ReturnDate, Handling = input.Handling, Note = input.Note
        };
        await _db.WarehouseReturns.AddAsync(entity, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(entity.Id);
    }

    public async Task<Result> DeleteReturnAsync(Guid returnId, CancellationToken ct = default)
    {
        var ret = await _db.WarehouseReturns.FirstOrDefaultAsync(r => r.Id == returnId, ct);
        if (ret is null) return Result.Basarisiz(Error.Bulunamadi("İade kaydı bulunamadı."));
        ret.IsDeleted = true; ret.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    /// <summary>
    /// The cast to decimal? makes SumAsync yield null when no rows match, and ?? turns that into 0.
    /// </summary>
    public async Task<decimal> PendingReturnAmountAsync(Guid statementId, CancellationToken ct = default)
        => await _db.WarehouseReturns
            .Where(r => r.StatementId == statementId && r.Handling == ReturnHandling.EkstredenDusecek)
            .SumAsync(r => (decimal?)r.Amount, ct) ?? 0m;

    /// <summary>
    /// Both filters are optional. Results come newest first, by year and then by month.
    /// </summary>
    public async Task<IReadOnlyList<WarehouseStatement>> ListStatementsAsync(Guid? warehouseId, int? year, CancellationToken ct = default)
    {
        var query = _db.WarehouseStatements.AsNoTracking().Include(s => s.Warehouse).AsQueryable();
        if (warehouseId is not null) query = query.Where(s => s.WarehouseId == warehouseId);
        if (year is not null) query = query.Where(s => s.Year == year);
        return await query.OrderByDescending(s => s.Year).ThenByDescending(s => s.Month).ToListAsync(ct);
    }

    /// <summary>
    /// Due dates are derived from the statement's own StatementDate. Because a new item has nothing
    /// paid, DeriveItemStatus can only return Gecikti or OdemeBekleniyor here, depending on
    /// whether the final due date is already past.
    /// </summary>
    public async Task<Result<Guid>> AddItemAsync(Guid statementId, WarehouseItemInput input, CancellationToken ct = default)
    {
        var statement = await _db.WarehouseStatements.FirstOrDefaultAsync(s => s.Id == statementId, ct);
        if (statement is null) return Result.Basarisiz<Guid>(Error.Bulunamadi("Ekstre bulunamadı."));
        if (input.ItemAmount <= 0) return Result.Basarisiz<Guid>(Error.Dogrulama("Kalem tutarı 0'dan büyük olmalıdır."));

        var baseDate = _calc.ResolveBaseDate(input.VadeStartBasis, statement.StatementDate, input.ManualBaseDate);
        var calcDue = _calc.CalculateDueDate(baseDate, input.TermType, input.CustomTermDays);
        var finalDue = _calc.ResolveFinalDueDate(calcDue, input.UserDefinedDueDate);

        var item = new WarehouseStatementItem
        {
            StatementId = statementId, InvoiceNo = input.InvoiceNo, Description = input.Description,
            Quantity = input.Quantity <= 0 ? 1 : input.Quantity, ItemAmount = input.ItemAmount,
            TermType = input.TermType, CustomTermDays = input.CustomTermDays,
            VadeStartBasis = input.VadeStartBasis, ManualBaseDate = input.ManualBaseDate,
            BaseDate = baseDate, CalculatedDueDate = calcDue, UserDefinedDueDate = input.UserDefinedDueDate,
            FinalDueDate = finalDue, FinalDueDateEnd = input.UserDefinedDueDateEnd,
            PaidAmount = 0, RemainingAmount = input.ItemAmount,
            Status = DeriveItemStatus(0, input.ItemAmount, finalDue)
        };
        await _db.WarehouseStatementItems.AddAsync(item, ct);
        await _db.SaveChangesAsync(ct);
        await RecomputeStatementAsync(statementId, ct);
        return Result.Basarili(item.Id);
    }

    /// <summary>
    /// The payment is saved before the item totals are rebuilt, so the following query includes it.
    /// For example, an item of 1000 with 300 already paid plus a new 200 gives 500 paid, 500
    /// remaining and status KismiOdendi.
    /// </summary>
    public async Task<Result> AddItemPaymentAsync(Guid itemId, WarehousePaymentInput payment, CancellationToken ct = default)
    {
        if (payment.Amount <= 0) return Result.Basarisiz(Error.Dogrulama("Ödeme tutarı 0'dan büyük olmalıdır."));
        var item = await _db.WarehouseStatementItems.FirstOrDefaultAsync(i => i.Id == itemId, ct);
        if (item is null) return Result.Basarisiz(Error.Bulunamadi("Kalem bulunamadı."));

        await _db.WarehousePayments.AddAsync(new WarehousePayment { ItemId = itemId, Amount = payment.Amount, PaymentDate = payment.PaymentDate, Note = payment.Note }, ct);
        await _db.SaveChangesAsync(ct);

        var allPayments = await _db.WarehousePayments.Where(p => p.ItemId == itemId).ToListAsync(ct);
        item.PaidAmount = allPayments.Sum(p => p.Amount);
        item.RemainingAmount = item.ItemAmount - item.PaidAmount;
        item.Status = DeriveItemStatus(item.PaidAmount, item.ItemAmount, item.FinalDueDate);
        await _db.SaveChangesAsync(ct);
        await RecomputeStatementAsync(item.StatementId, ct);
        return Result.Basarili();
    }

    /// <summary>
    /// The result is positive while the item amounts do not yet cover the net, for example net 1000
    /// minus items 800 gives 200. A missing statement also returns 0, the same value as a balanced
    /// one.
    /// </summary>
    public async Task<decimal> ItemsVsNetDifferenceAsync(Guid statementId, CancellationToken ct = default)
    {
        var statement = await _db.WarehouseStatements.FirstOrDefaultAsync(s => s.Id == statementId, ct);
        if (statement is null) return 0;
        var itemsSum = await _db.WarehouseStatementItems.Where(i => i.StatementId == statementId).SumAsync(i => i.ItemAmount, ct);
        return statement.NetPayable - itemsSum;
    }

    /// <summary>
    /// The horizon is today plus days. There is no lower bound, so overdue items are always
    /// included, and a negative days value moves the horizon into the past.
    /// </summary>
    public async Task<IReadOnlyList<DuePayment>> GetDuePaymentsAsync(int days, CancellationToken ct = default)
    {
        var limit = _clock.Today.AddDays(days);
        var items = await _db.WarehouseStatementItems
            .Include(x => x.Statement).ThenInclude(s => s.Warehouse)
            .Where(x => x.RemainingAmount > 0 && x.FinalDueDate != null && x.FinalDueDate <= limit && x.Statement != null)
            .OrderBy(x => x.FinalDueDate)
            .ToListAsync(ct);

        // Pending returns are fetched in one grouped query, limited to the statements that
        // actually appear among the due items.
        var statementIds = items.Select(x => x.StatementId).Distinct().ToList();
        var pendingReturns = await _db.WarehouseReturns
            .Where(r => statementIds.Contains(r.StatementId) && r.Handling == ReturnHandling.EkstredenDusecek)
            .GroupBy(r => r.StatementId)
            .Select(g => new { StatementId = g.Key, Total = g.Sum(r => r.Amount) })
            .ToDictionaryAsync(x => x.StatementId, x => x.Total, ct);

        // Items whose warehouse did not load are dropped, so the null-forgiving accesses below do
        // not fail.
        return items.Where(x => x.Statement?.Warehouse is not null).Select(x =>
        {
            // The reference prefers the invoice number, then the description, then "-".
            var refText = !string.IsNullOrWhiteSpace(x.InvoiceNo) ? $"Fatura {x.InvoiceNo}" : (x.Description ?? "-");
            var monthText = $"{MonthNames[Math.Clamp(x.Statement!.Month - 1, 0, 11)]} {x.Statement.Year}";
            return new DuePayment(
                x.Statement.Warehouse.Name,
                refText,
                x.RemainingAmount,
                x.FinalDueDate!.Value,
                monthText,
                pendingReturns.TryGetValue(x.StatementId, out var pr) ? pr : 0m);
        }).ToList();
    }

    /// <summary>
    /// The statement's paid amount is the sum of item PaidAmount values, not a sum over payments.
    /// Remaining is measured against NetPayable, not against the item total, so items that do not
    /// add up to the net still leave the difference outstanding.
    /// </summary>
    private async Task RecomputeStatementAsync(Guid statementId, CancellationToken ct)
    {
        var statement = await _db.WarehouseStatements.FirstOrDefaultAsync(s => s.Id == statementId, ct);
        if (statement is null) return;
        var items = await _db.WarehouseStatementItems.Where(i => i.StatementId == statementId).ToListAsync(ct);
        statement.PaidAmount = items.Sum(i => i.PaidAmount);
        statement.RemainingAmount = statement.NetPayable - statement.PaidAmount;
        statement.Status = DeriveStatementStatus(statement, items);
        await _db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// The order of checks matters. Full payment wins over overdue, and a partially paid overdue
    /// item reports KismiOdendi. The amount &gt; 0 guard stops a zero amount with nothing paid from
    /// counting as closed.
    /// </summary>
    private WarehouseStatus DeriveItemStatus(decimal paid, decimal amount, DateOnly? finalDue)
    {
        if (amount > 0 && paid >= amount) return WarehouseStatus.TamamiOdendi;
        if (paid > 0) return WarehouseStatus.KismiOdendi;
        if (finalDue is { } d && d < _clock.Today) return WarehouseStatus.Gecikti;
        return WarehouseStatus.OdemeBekleniyor;
    }

    /// <summary>
    /// Uses the same precedence as items, but against NetPayable. Gecikti needs an item that
    /// is past due and still has a remaining amount above zero. Olusturuldu is returned only when
    /// nothing is paid and the statement has no items at all.
    /// </summary>
    private WarehouseStatus DeriveStatementStatus(WarehouseStatement statement, List<WarehouseStatementItem> items)
    {
        if (statement.NetPayable > 0 && statement.PaidAmount >= statement.NetPayable) return WarehouseStatus.TamamiOdendi;
        if (statement.PaidAmount > 0) return WarehouseStatus.KismiOdendi;
        if (items.Any(i => i.FinalDueDate is { } d && d < _clock.Today && i.RemainingAmount > 0)) return WarehouseStatus.Gecikti;
        if (items.Count > 0) return WarehouseStatus.OdemeBekleniyor;
        return WarehouseStatus.Olusturuldu;
    }
}
