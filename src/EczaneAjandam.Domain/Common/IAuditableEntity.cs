/*
 * Contract for the creation and last-update timestamps and user names an entity carries.
 */
namespace EczaneAjandam.Domain.Common;

public interface IAuditableEntity
{
    DateTime CreatedAt { get; set; }
    DateTime? UpdatedAt { get; set; }
    string? CreatedBy { get; set; }
    string? UpdatedBy { get; set; }
}
