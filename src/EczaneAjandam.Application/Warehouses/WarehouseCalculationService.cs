/*
 * Computes a wholesaler invoice's net payable amount and its due date. A base date is taken from
 * the statement or a manual date, a term is added to it, and a user-entered date overrides the
 * result. The methods are stateless and chain by feeding each output into the next.
 */
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Warehouses;

public sealed class WarehouseCalculationService : IWarehouseCalculationService
{
    /// <summary>
    /// The result is not clamped at zero, e.g. 1000 − 200 − 50 − 30 = 720.
    /// </summary>
    public decimal NetPayable(decimal total, decimal returnAmount, decimal discount, decimal offset)
        => total - returnAmount - discount - offset;

    /// <summary>
    /// Ozel uses customDays clamped at zero, so null or negative gives 0; Ay3 and unknown
    /// values also give 0 here.
    /// </summary>
    public int TermDays(TermType type, int? customDays) => type switch
    {
        TermType.Gun30 => 30,
        TermType.Gun45 => 45,
        TermType.Gun60 => 60,
        TermType.Gun90 => 90,
        TermType.Ozel => Math.Max(0, customDays ?? 0),
        _ => 0
    };

    public DateOnly ResolveBaseDate(VadeStartBasis basis, DateOnly statementDate, DateOnly? manualDate)
        => basis switch
        {
            VadeStartBasis.EkstreTarihi => statementDate,
            VadeStartBasis.AySonu => new DateOnly(statementDate.Year, statementDate.Month, DateTime.DaysInMonth(statementDate.Year, statementDate.Month)),
            VadeStartBasis.Manuel => manualDate ?? statementDate,
            _ => statementDate
        };

    /// <summary>
    /// AddMonths clamps to the target month's length, so 30 November plus three months becomes the
    /// last day of February.
    /// </summary>
    public DateOnly CalculateDueDate(DateOnly baseDate, TermType type, int? customDays)
        => type == TermType.Ay3 ? baseDate.AddMonths(3) : baseDate.AddDays(TermDays(type, customDays));

    /// <summary>
    /// A user-defined date always wins, and null comes back only when both are null.
    /// </summary>
    public DateOnly? ResolveFinalDueDate(DateOnly? calculated, DateOnly? userDefined)
        => userDefined ?? calculated;
}
