/*
 * Declares Sgk invoice management: create, update, delete, fetch and filtered listing, recording
 * payments, setting the Katilim paid flag, and a synchronous due-date preview. PreviewDueDate
 * takes year, month and an optional term-month override. Those are the same inputs that
 * ISgkCalculationService.CalculateDueDate takes, apart from the payment day.
 */
using System.Linq.Expressions;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Sgk;

public interface ISgkInvoiceService
{
    Task<Result<Guid>> CreateAsync(SgkInvoiceInput input, CancellationToken ct = default);
    Task<Result> UpdateAsync(Guid id, SgkInvoiceInput input, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// May return null, so callers must handle an unknown id.
    /// </summary>
    Task<SgkInvoice?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<SgkInvoice>> ListAsync(SgkInvoiceFilter filter, CancellationToken ct = default);
    /// <summary>
    /// Payments attach by invoice id and arrive as an SgkPaymentInput.
    /// </summary>
    Task<Result> AddPaymentAsync(Guid invoiceId, SgkPaymentInput payment, CancellationToken ct = default);

    /// <summary>Faturanın katılım payı ödendi bilgisini ayarlar.</summary>
    Task<Result> SetKatilimPaidAsync(Guid invoiceId, bool paid, CancellationToken ct = default);
    DateOnly PreviewDueDate(int year, int month, int? termMonthsOverride);
}
