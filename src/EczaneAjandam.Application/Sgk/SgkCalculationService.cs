/*
 * Works out an invoice's due date by moving forward from the first day of its month by the term,
 * then fitting the payment day into that month. A date the user entered takes priority over the
 * computed one.
 */
namespace EczaneAjandam.Application.Sgk;

public sealed class SgkCalculationService : ISgkCalculationService
{
    /// <summary>Fatura ayı + vade → son ödeme tarihi (boş bırakılırsa otomatik).</summary>
    public DateOnly CalculateDueDate(int year, int month, int termMonths, int paymentDay)
    {
        // Starting on day 1 keeps AddMonths from shifting the day, so only the month and year move
        // here.
        var baseDate = new DateOnly(year, month, 1);
        var due = baseDate.AddMonths(termMonths);
        var daysInMonth = DateTime.DaysInMonth(due.Year, due.Month);
        // Example: month 11 with a 3-month term lands in month 2 of the next year; in a 28-day
        // month, payment day 31 becomes 28, and day 0 becomes 1.
        var day = Math.Clamp(paymentDay, 1, daysInMonth);
        return new DateOnly(due.Year, due.Month, day);
    }

    /// <summary>Kullanıcı elle bir tarih verdiyse onu, değilse hesaplanmışı kullan.</summary>
    public DateOnly? ResolveFinalDueDate(DateOnly? calculated, DateOnly? userDefined)
        => userDefined ?? calculated;
}
