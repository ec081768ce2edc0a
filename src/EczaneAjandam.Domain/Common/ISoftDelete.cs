/*
 * Contract for flagging an entity as deleted and recording when and by whom.
 */
namespace EczaneAjandam.Domain.Common;

public interface ISoftDelete
{
    bool IsDeleted { get; set; }
    DateTime? DeletedAt { get; set; }
    string? DeletedBy { get; set; }
}
