/*
 * One payment against an invoice, with an amount, a date and an optional note.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class SgkPayment : BaseEntity
{
    public Guid InvoiceId { get; set; }
    public SgkInvoice Invoice { get; set; } = null!;
    public decimal Amount { get; set; }
    public DateOnly PaymentDate { get; set; }
    public string? Note { get; set; }
}
