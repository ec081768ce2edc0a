/*
 * Input for an invoice group: a name and an optional default term in months.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Application.Sgk;

public sealed record SgkGroupInput(string Name, int? DefaultTermMonths);
