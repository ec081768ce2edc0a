/*
 * Input for a user: display name, admin flag and four separate area permissions.
 */
namespace EczaneAjandam.Application.Users;

public sealed record UserInput(string DisplayName, bool IsAdmin,
    bool CanPatients, bool CanSgk, bool CanWarehouse, bool CanReports);
