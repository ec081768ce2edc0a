/*
 * Declares Sgk due-date math from year, month, term months and payment day, and settling between
 * calculated and user dates.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Sgk;

public interface ISgkCalculationService
{
    DateOnly CalculateDueDate(int year, int month, int termMonths, int paymentDay);
    DateOnly? ResolveFinalDueDate(DateOnly? calculated, DateOnly? userDefined);
}
