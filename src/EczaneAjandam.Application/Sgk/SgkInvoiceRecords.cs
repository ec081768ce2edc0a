/*
 * Immutable records that carry the data for creating an invoice, recording a payment and filtering
 * invoice lists; as records, two instances with equal member values compare equal.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Sgk;

public sealed record SgkInvoiceInput(
    Guid GroupId,
    int Year,
    int Month,
    DateOnly? IssueDate,
    string? InvoiceNo,
    decimal Amount,
    decimal DeductionAmount,
    int? TermMonthsOverride,
    DateOnly? UserDefinedDueDate,
    DateOnly? UserDefinedDueDateEnd,
    decimal KatilimPayiAmount,
    DateOnly? KatilimPayiPaymentDate,
    string? Note);

public sealed record SgkPaymentInput(decimal Amount, DateOnly PaymentDate, string? Note);

/// <summary>
/// Every criterion is nullable, so a filter can be built with any subset of them set.
/// </summary>
public sealed record SgkInvoiceFilter(int? Year, int? Month, Guid? GroupId, SgkInvoiceStatus? Status);
