/*
 * A named invoice group with an optional default term in months and a sort position.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class SgkInvoiceGroup : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public int? DefaultTermMonths { get; set; }
    public int SortOrder { get; set; }
}
