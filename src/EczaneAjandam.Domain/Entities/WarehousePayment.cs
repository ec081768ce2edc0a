/*
 * One payment against a single statement item rather than the whole statement, with an amount, a
 * date and a note.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class WarehousePayment : BaseEntity
{
    public Guid ItemId { get; set; }
    public WarehouseStatementItem Item { get; set; } = null!;
    public decimal Amount { get; set; }
    public DateOnly PaymentDate { get; set; }
    public string? Note { get; set; }
}
