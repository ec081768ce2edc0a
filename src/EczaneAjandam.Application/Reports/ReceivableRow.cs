/*
 * Immutable report row whose period and due date arrive as preformatted strings.
 */
namespace EczaneAjandam.Application.Reports;

public sealed record ReceivableRow(
    string GroupName,
    string Period,
    decimal ExpectedNet,
    decimal Remaining,
    string DueText);
