/*
 * Record of one warehouse payment still owed, with its remaining amount, due date, period and
 * pending return.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Application.Warehouses;

public sealed record DuePayment(string Warehouse, string Description,
    decimal Remaining, DateOnly Due, string Period, decimal PendingReturn);
