/*
 * Declares the warehouse statement workflow in three layers: statements, items under a statement,
 * and returns under a statement, with payments recorded per item. Items and returns are added by
 * statement id but changed or deleted by their own id. Two decimal queries give a pending return
 * amount and an items-versus-net difference for one statement. GetDuePaymentsAsync lists due
 * payments for a day count.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Warehouses;

public interface IWarehouseStatementService
{
    // Ekstre
    Task<Result<Guid>> CreateStatementAsync(WarehouseStatementInput input, CancellationToken ct = default);
    Task<Result> UpdateStatementAsync(Guid statementId, WarehouseStatementInput input, CancellationToken ct = default);
    Task<Result> DeleteStatementAsync(Guid statementId, CancellationToken ct = default);
    Task<WarehouseStatement?> GetStatementAsync(Guid statementId, CancellationToken ct = default);
    /// <summary>
    /// Both filters are nullable, so either can be omitted with null.
    /// </summary>
    Task<IReadOnlyList<WarehouseStatement>> ListStatementsAsync(Guid? warehouseId, int? year, CancellationToken ct = default);

    // Kalem
    Task<Result<Guid>> AddItemAsync(Guid statementId, WarehouseItemInput input, CancellationToken ct = default);
    Task<Result> UpdateItemAsync(Guid itemId, WarehouseItemInput input, CancellationToken ct = default);
    Task<Result> DeleteItemAsync(Guid itemId, CancellationToken ct = default);
    /// <summary>
    /// Payments attach to one item id, not to the statement.
    /// </summary>
    Task<Result> AddItemPaymentAsync(Guid itemId, WarehousePaymentInput payment, CancellationToken ct = default);

    // İade
    Task<Result<Guid>> AddReturnAsync(Guid statementId, WarehouseReturnInput input, CancellationToken ct = default);
    /// <summary>
    /// Deletion goes by the return's own id, not its statement.
    /// </summary>
    Task<Result> DeleteReturnAsync(Guid returnId, CancellationToken ct = default);
    Task<decimal> PendingReturnAmountAsync(Guid statementId, CancellationToken ct = default);

    // Uyarı
    Task<decimal> ItemsVsNetDifferenceAsync(Guid statementId, CancellationToken ct = default);
    /// <summary>
    /// This takes no statement id, only a day count.
    /// </summary>
    Task<IReadOnlyList<DuePayment>> GetDuePaymentsAsync(int days, CancellationToken ct = default);
}
