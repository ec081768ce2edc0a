/*
 * A catalog row for a medicine with an optional barcode and a normalized name. Unlike the other
 * entities, it has an integer key and does not derive from BaseEntity.
 */
namespace EczaneAjandam.Domain.Entities;

public class MedicineCatalogItem
{
    public int Id { get; set; }
    public string? Barcode { get; set; }
    public string Name { get; set; } = string.Empty;
    public string NormalizedName { get; set; } = string.Empty;
}
