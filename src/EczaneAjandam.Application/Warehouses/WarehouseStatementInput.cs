/*
 * Immutable value record of one supplier's figures for a single year and month; nothing here
 * derives totals or checks ranges.
 */
using System;

namespace EczaneAjandam.Application.Warehouses;

public sealed record WarehouseStatementInput(
    Guid WarehouseId,
    int Year,
    int Month,
    DateOnly StatementDate,
    decimal TotalPurchase,
    decimal ReturnAmount,
    decimal Discount,
    decimal Offset,
    string? Note);
