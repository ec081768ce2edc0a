/*
 * Records for a monthly finance report: payable rows and a summary whose net is derived from its
 * stored totals.
 */
namespace EczaneAjandam.Application.Reports;

/// <summary>"Ödenecek Para" satırı.</summary>
public sealed record PayableRow(string WarehouseName, string Description, decimal Amount,
    decimal Remaining, string DueText, string Status);

/// <summary>Aylık finans özeti: alacaklar, ödenecekler ve net tutar.</summary>
public sealed record MonthlyFinanceReport(
    int Year,
    int Month,
    string MonthName,
    string PharmacyName,
    IReadOnlyList<ReceivableRow> Receivables,
    IReadOnlyList<PayableRow> Payables,
    decimal TotalReceivable,
    decimal TotalPayable)
{
    /// <summary>
    /// A receivable of 500 and a payable of 800 give a net of -300.
    /// </summary>
    public decimal Net => TotalReceivable - TotalPayable;
}
