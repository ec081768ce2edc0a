/*
 * Declares warehouse payment math: a net payable amount from four decimals, term days from a
 * TermType, a base date from a VadeStartBasis, and a due date from both.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Warehouses;

public interface IWarehouseCalculationService
{
    decimal NetPayable(decimal total, decimal returnAmount, decimal discount, decimal offset);
    /// <summary>
    /// customDays is nullable, so a TermType alone can fix the term length.
    /// </summary>
    int TermDays(TermType type, int? customDays);
    DateOnly ResolveBaseDate(VadeStartBasis basis, DateOnly statementDate, DateOnly? manualDate);
    DateOnly CalculateDueDate(DateOnly baseDate, TermType type, int? customDays);
    DateOnly? ResolveFinalDueDate(DateOnly? calculated, DateOnly? userDefined);
}
