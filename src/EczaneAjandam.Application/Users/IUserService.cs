/*
 * Declares user management: checking whether any user exists, listing, reading a single user, and
 * sign-in by user id and password. It also covers creating the first admin or further users,
 * changing permissions or password, and deletion.
 */
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Users;

public interface IUserService
{
    Task<bool> AnyUserAsync(CancellationToken ct = default);
    Task<IReadOnlyList<ApplicationUser>> ListAsync(CancellationToken ct = default);
    Task<ApplicationUser?> GetSingleAsync(CancellationToken ct = default);
    /// <summary>
    /// Sign-in is keyed by Guid, not by name; a null result means no user was authenticated.
    /// </summary>
    Task<ApplicationUser?> AuthenticateAsync(Guid userId, string password, CancellationToken ct = default);
    Task<Result<Guid>> CreateFirstAdminAsync(string displayName, string password, CancellationToken ct = default);
    Task<Result<Guid>> CreateAsync(UserInput input, string password, CancellationToken ct = default);
    /// <summary>
    /// Only permissions change here; the password goes through ChangePasswordAsync.
    /// </summary>
    Task<Result> UpdatePermissionsAsync(Guid id, UserInput input, CancellationToken ct = default);
    Task<Result> ChangePasswordAsync(Guid id, string newPassword, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
}
