/*
 * Immutable payment record; Note may be null, and Amount is not checked here.
 */
using System;

namespace EczaneAjandam.Application.Warehouses;

public sealed record WarehousePaymentInput(decimal Amount, DateOnly PaymentDate, string? Note);
