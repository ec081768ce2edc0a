/*
 * Goods returned under a statement, with an invoice number, amount, quantity, date and a choice of
 * how the return is handled.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class WarehouseReturn : BaseEntity
{
    public Guid StatementId { get; set; }
    public WarehouseStatement Statement { get; set; } = null!;

    public string? InvoiceNo { get; set; }
    public string? Description { get; set; }
    public decimal Amount { get; set; }
    public int Quantity { get; set; } = 1;
    public DateOnly ReturnDate { get; set; }
    /// <summary>
    /// No initializer, so new returns get EkstredenDusecek, the enum's zero value.
    /// </summary>
    public ReturnHandling Handling { get; set; }
    public string? Note { get; set; }
}
