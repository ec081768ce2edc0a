/*
 * Validates patient input. First and last names are always required. A filled-in ID must pass the
 * eleven-digit check. The ID and a phone number become required only when the injected settings
 * ask for them.
 */
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Validation;
using FluentValidation;

namespace EczaneAjandam.Application.Patients;

public sealed class PatientInputValidator : AbstractValidator<PatientInput>
{
    public PatientInputValidator(IReminderSettings settings)
    {
        RuleFor(x => x.FirstName).NotEmpty().WithMessage("Ad zorunludur.");
        RuleFor(x => x.LastName).NotEmpty().WithMessage("Soyad zorunludur.");

        // FluentValidation evaluates this condition on every validation run, so the setting is
        // read then, not when the validator is built.
        When(_ => settings.NationalIdRequired, () =>
        {
            RuleFor(x => x.NationalId).NotEmpty().WithMessage("T.C. kimlik numarası zorunludur.");
        });

        // The format check runs only for a non-blank ID, so a blank ID fails only through the
        // required rule above.
        RuleFor(x => x.NationalId).Must(TurkishIdentity.IsElevenDigits)
            .WithMessage("T.C. kimlik numarası 11 haneli sayı olmalıdır.")
            .When(x => !string.IsNullOrWhiteSpace(x.NationalId));

        When(_ => settings.PhoneRequired, () =>
        {
            // The rule targets the whole input because a phone may come from contacts or
            // relatives.
            RuleFor(x => x).Must(HasAnyPhone)
                .WithMessage("Takip için en az bir telefon numarası girmelisiniz.");
        });
    }

    /// <summary>
    /// A contact with only spaces and a relative with a number still passes, via relatives.
    /// </summary>
    private static bool HasAnyPhone(PatientInput input)
        => input.Contacts.Any(c => !string.IsNullOrWhiteSpace(c.PhoneNumber))
           || input.Relatives.Any(r => !string.IsNullOrWhiteSpace(r.PhoneNumber));
}
