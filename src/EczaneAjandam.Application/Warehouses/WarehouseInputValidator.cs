/*
 * Wholesaler name must be non-empty and 2–200 characters long; the other fields only have length
 * caps.
 */
using FluentValidation;

namespace EczaneAjandam.Application.Warehouses;

public sealed class WarehouseInputValidator : AbstractValidator<WarehouseInput>
{
    public WarehouseInputValidator()
    {
        RuleFor(x => x.Name).NotEmpty().Length(2, 200);
        // FluentValidation length rules pass null, so optional fields may be omitted.
        RuleFor(x => x.Branch).MaximumLength(200);
        RuleFor(x => x.ContactPerson).MaximumLength(200);
        RuleFor(x => x.Phone).MaximumLength(40);
        RuleFor(x => x.Note).MaximumLength(2000);
    }
}
