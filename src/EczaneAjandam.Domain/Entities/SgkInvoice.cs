/*
 * A monthly invoice within a group that tracks the amount, deductions, expected net, due dates,
 * payments and a participation share (KatilimPayi). The due-date candidates and the paid and
 * remaining totals are stored fields. Nothing in this class keeps them in step with Payments or
 * with each other.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class SgkInvoice : BaseEntity
{
    public Guid GroupId { get; set; }
    public SgkInvoiceGroup Group { get; set; } = null!;

    /// <summary>
    /// Year and Month are plain integers, and no range is enforced here.
    /// </summary>
    public int Year { get; set; }
    public int Month { get; set; }

    public DateOnly? IssueDate { get; set; }
    public string? InvoiceNo { get; set; }
    public decimal Amount { get; set; }
    public decimal DeductionAmount { get; set; }
    public decimal ExpectedNet { get; set; }

    public int DefaultTermMonths { get; set; }

    public DateOnly? CalculatedDueDate { get; set; }
    public DateOnly? UserDefinedDueDate { get; set; }
    public DateOnly? FinalDueDate { get; set; }
    /// <summary>
    /// Together with FinalDueDate, this can hold a date range; both are nullable.
    /// </summary>
    public DateOnly? FinalDueDateEnd { get; set; }

    public DateOnly? PaidDate { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal RemainingAmount { get; set; }

    public decimal KatilimPayiAmount { get; set; }
    public DateOnly? KatilimPayiPaymentDate { get; set; }
    public bool KatilimPayiPaid { get; set; }

    public string? Note { get; set; }

    /// <summary>
    /// New invoices start as awaiting payment (OdemeBekleniyor).
    /// </summary>
    public SgkInvoiceStatus Status { get; set; } = SgkInvoiceStatus.OdemeBekleniyor;

    public ICollection<SgkPayment> Payments { get; set; } = new List<SgkPayment>();
}
