/*
 * Shared base for most entities: a Guid key, an active flag, and the audit and soft-delete fields
 * required by both interfaces it implements.
 */
namespace EczaneAjandam.Domain.Common;

public abstract class BaseEntity : IAuditableEntity, ISoftDelete
{
    /// <summary>
    /// Each new instance gets a fresh random key unless one is assigned.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public bool IsActive { get; set; } = true;

    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public string? UpdatedBy { get; set; }

    public bool IsDeleted { get; set; }
    public DateTime? DeletedAt { get; set; }
    public string? DeletedBy { get; set; }
}
