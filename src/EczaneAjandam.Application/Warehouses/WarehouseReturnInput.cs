/*
 * Immutable returned-goods record where only Note may be null; Quantity and Amount are not checked
 * here.
 */
using System;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Warehouses;

public sealed record WarehouseReturnInput(
    string InvoiceNo,
    string Description,
    int Quantity,
    decimal Amount,
    DateOnly ReturnDate,
    ReturnHandling Handling,
    string? Note);
