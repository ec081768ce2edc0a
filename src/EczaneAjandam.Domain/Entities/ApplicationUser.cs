/*
 * A user account holding a display name, role text, a password hash and salt, and per-area
 * permission flags.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class ApplicationUser : BaseEntity
{
    public string DisplayName { get; set; } = string.Empty;
    /// <summary>
    /// New users get the role text "Yönetici" unless it is set.
    /// </summary>
    public string Role { get; set; } = "Yönetici";

    public string? PasswordHash { get; set; }
    public string? PasswordSalt { get; set; }

    public bool IsAdmin { get; set; }
    /// <summary>
    /// Only patient access is granted by default; the admin flag and the other area flags start
    /// false.
    /// </summary>
    public bool CanPatients { get; set; } = true;
    public bool CanSgk { get; set; }
    public bool CanWarehouse { get; set; }
    public bool CanReports { get; set; }
}
