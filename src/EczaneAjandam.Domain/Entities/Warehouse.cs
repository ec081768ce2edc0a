/*
 * A wholesaler record with branch and contact details that owns its monthly statements.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class Warehouse : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string? Branch { get; set; }
    public string? ContactPerson { get; set; }
    public string? Phone { get; set; }
    public string? Note { get; set; }

    /// <summary>
    /// Starts empty, so a new warehouse can take statements right away.
    /// </summary>
    public ICollection<WarehouseStatement> Statements { get; set; } = new List<WarehouseStatement>();
}
