/*
 * Immutable invoice-line input whose nullable term days and dates are optional; nothing here ties
 * them to the chosen TermType or VadeStartBasis.
 */
using System;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Warehouses;

public sealed record WarehouseItemInput(
    string InvoiceNo,
    string Description,
    int Quantity,
    decimal ItemAmount,
    TermType TermType,
    int? CustomTermDays,
    VadeStartBasis VadeStartBasis,
    DateOnly? ManualBaseDate,
    DateOnly? UserDefinedDueDate,
    DateOnly? UserDefinedDueDateEnd);
