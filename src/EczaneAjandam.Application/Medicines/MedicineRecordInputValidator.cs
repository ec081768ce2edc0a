/*
 * Checks a MedicineRecordInput and collects a Turkish message for each failed rule. Name and
 * dosage must be non-empty, and quantity must be positive.
 */
using FluentValidation;

namespace EczaneAjandam.Application.Medicines;

public sealed class MedicineRecordInputValidator : AbstractValidator<MedicineRecordInput>
{
    public MedicineRecordInputValidator()
    {
        RuleFor(x => x.MedicineName)
            .NotEmpty().WithMessage("İlaç adı zorunludur.");

        RuleFor(x => x.DosageText)
            .NotEmpty().WithMessage("Kullanım dozu zorunludur (ör. 2X1).");

        // An unset date equals its type's default value, so this rejects records with no date
        // filled in.
        RuleFor(x => x.GivenDate)
            .Must(d => d != default).WithMessage("İlacın alındığı tarih zorunludur.");

        RuleFor(x => x.Quantity)
            .GreaterThan(0).WithMessage("Adet 0'dan büyük olmalıdır.");
    }
}
