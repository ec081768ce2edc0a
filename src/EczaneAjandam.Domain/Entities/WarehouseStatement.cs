/*
 * A monthly statement from one warehouse that holds purchase, return, discount and offset totals,
 * a net payable figure, and its items and returns. The totals, net payable, paid and remaining
 * amounts are stored values; this class does not derive them from Items or Returns.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class WarehouseStatement : BaseEntity
{
    public Guid WarehouseId { get; set; }
    public Warehouse Warehouse { get; set; } = null!;

    public int Year { get; set; }
    public int Month { get; set; }
    public decimal TotalPurchase { get; set; }
    public decimal ReturnAmount { get; set; }
    public decimal Discount { get; set; }
    public decimal Offset { get; set; }
    public decimal NetPayable { get; set; }
    public DateOnly StatementDate { get; set; }
    /// <summary>
    /// No initializer, so a new statement starts as Olusturuldu, the zero value, while new items
    /// start as OdemeBekleniyor.
    /// </summary>
    public WarehouseStatus Status { get; set; }
    public string? Note { get; set; }

    public ICollection<WarehouseStatementItem> Items { get; set; } = new List<WarehouseStatementItem>();
    public ICollection<WarehouseReturn> Returns { get; set; } = new List<WarehouseReturn>();

    public decimal PaidAmount { get; set; }
    public decimal RemainingAmount { get; set; }
}
