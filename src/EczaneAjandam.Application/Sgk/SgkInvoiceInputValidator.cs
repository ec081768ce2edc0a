/*
 * Checks an invoice entry before it is used. A group must be chosen, the year must be 2000–2100
 * and the month 1–12, both inclusive, and the three money amounts must not be negative. Each
 * failed check has its own message.
 */
using FluentValidation;

namespace EczaneAjandam.Application.Sgk;

public sealed class SgkInvoiceInputValidator : AbstractValidator<SgkInvoiceInput>
{
    public SgkInvoiceInputValidator()
    {
        RuleFor(x => x.GroupId).NotEmpty().WithMessage("Fatura grubu seçiniz.");
        RuleFor(x => x.Year).InclusiveBetween(2000, 2100).WithMessage("Geçerli bir yıl giriniz.");
        // Keeps the month within the range CalculateDueDate needs to build a valid first-of-month
        // date.
        RuleFor(x => x.Month).InclusiveBetween(1, 12).WithMessage("Geçerli bir ay seçiniz.");
        // Zero passes, so an invoice with no amount is accepted.
        RuleFor(x => x.Amount).GreaterThanOrEqualTo(0).WithMessage("Fatura tutarı negatif olamaz.");
        RuleFor(x => x.DeductionAmount).GreaterThanOrEqualTo(0).WithMessage("Kesinti tutarı negatif olamaz.");
        RuleFor(x => x.KatilimPayiAmount).GreaterThanOrEqualTo(0).WithMessage("Katılım payı negatif olamaz.");
    }
}
