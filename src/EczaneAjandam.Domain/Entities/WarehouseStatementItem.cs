/*
 * One invoice line on a statement with its own payment term, due dates, payments and status, so
 * each item is tracked and paid separately. The term comes from TermType or CustomTermDays and
 * counts from a base chosen by VadeStartBasis or ManualBaseDate. The resulting dates are stored
 * fields and are not computed here.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class WarehouseStatementItem : BaseEntity
{
    public Guid StatementId { get; set; }
    public WarehouseStatement Statement { get; set; } = null!;

    public string? InvoiceNo { get; set; }
    public string? Description { get; set; }
    public int Quantity { get; set; } = 1;
    public decimal ItemAmount { get; set; }
    /// <summary>
    /// By default, the term is 90 days counted from the statement date.
    /// </summary>
    public TermType TermType { get; set; } = TermType.Gun90;
    public int? CustomTermDays { get; set; }
    public VadeStartBasis VadeStartBasis { get; set; } = VadeStartBasis.EkstreTarihi;
    public DateOnly? ManualBaseDate { get; set; }

    public DateOnly? BaseDate { get; set; }
    public DateOnly? CalculatedDueDate { get; set; }
    public DateOnly? UserDefinedDueDate { get; set; }
    public DateOnly? FinalDueDate { get; set; }
    public DateOnly? FinalDueDateEnd { get; set; }

    public decimal PaidAmount { get; set; }
    public decimal RemainingAmount { get; set; }
    public WarehouseStatus Status { get; set; } = WarehouseStatus.OdemeBekleniyor;

    public ICollection<WarehousePayment> Payments { get; set; } = new List<WarehousePayment>();
}
