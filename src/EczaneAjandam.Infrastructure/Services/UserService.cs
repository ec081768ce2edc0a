/*
 * Manages staff accounts on the shared database context, and each mutating method saves
 * immediately. Passwords are stored only as a hash plus a fresh salt from PasswordHasher, and
 * authentication verifies against that pair. The first administrator can be created only while no
 * user rows are returned. Afterwards, users are added, edited and soft-deleted with the rule that
 * the last administrator stays. Admin status always implies every area permission.
 */
using EczaneAjandam.Application.Users;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using EczaneAjandam.Infrastructure.Security;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

/// <inheritdoc />
public sealed class UserService : IUserService
{
    private readonly AppDbContext _db;

    public UserService(AppDbContext db) => _db = db;

    public Task<bool> AnyUserAsync(CancellationToken ct = default) =>
        _db.ApplicationUsers.AnyAsync(ct);

    /// <summary>
    /// Administrators come first, then users sorted by display name.
    /// </summary>
    public async Task<IReadOnlyList<ApplicationUser>> ListAsync(CancellationToken ct = default) =>
        await _db.ApplicationUsers.AsNoTracking()
            .OrderByDescending(u => u.IsAdmin).ThenBy(u => u.DisplayName)
            .ToListAsync(ct);

    public async Task<ApplicationUser?> GetSingleAsync(CancellationToken ct = default)
    {
        // Eczanede genelde tek kullanıcı var; tam bir tane varsa otomatik seç.
        var tümü = await _db.ApplicationUsers.Take(2).ToListAsync(ct);
        return tümü.Count == 1 ? tümü[0] : null;
    }

    public async Task<ApplicationUser?> AuthenticateAsync(Guid userId, string password, CancellationToken ct = default)
    {
        var user = await _db.ApplicationUsers.FirstOrDefaultAsync(u => u.Id == userId, ct);
        // An unknown id, or a user with no stored hash or salt, can never log in.
        if (user is null || user.PasswordHash is null || user.PasswordSalt is null) return null;
        return PasswordHasher.Verify(password, user.PasswordHash, user.PasswordSalt) ? user : null;
    }

    public async Task<Result<Guid>> CreateFirstAdminAsync(string displayName, string password, CancellationToken ct = default)
    {
        // This keeps the setup path from running again once any user exists.
        if (await _db.ApplicationUsers.AnyAsync(ct))
            return Result.Basarisiz<Guid>(Error.Genel("Kurulum zaten tamamlanmış. Şifrenizle giriş yapabilirsiniz."));

        // Blank, whitespace-only or shorter passwords are rejected: "abc" fails and "abcd" passes.
        if (string.IsNullOrWhiteSpace(password) || password.Length < 4)
            return Result.Basarisiz<Guid>(Error.Dogrulama("Şifre en az 4 karakter olmalıdır."));

        var (hash, salt) = PasswordHasher.Hash(password);
        // All flags are set directly here instead of through ApplyPermissions. A blank name falls
        // back to "Eczacı".
        var admin = new ApplicationUser
        {
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? "Eczacı" : displayName.Trim(),
            Role = "Yönetici",
            PasswordHash = hash,
            PasswordSalt = salt,
            IsAdmin = true,
            CanPatients = true,
            CanSgk = true,
            CanWarehouse = true,
            CanReports = true,
        };
        await _db.ApplicationUsers.AddAsync(admin, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(admin.Id);
    }

    public async Task<Result<Guid>> CreateAsync(UserInput input, string password, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(input.DisplayName))
            return Result.Basarisiz<Guid>(Error.Dogrulama("Kullanıcı adı zorunludur."));
        if (string.IsNullOrWhiteSpace(password) || password.Length < 4)
            return Result.Basarisiz<Guid>(Error.Dogrulama("Şifre en az 4 karakter olmalıdır."));

        var (hash, salt) = PasswordHasher.Hash(password);
        var user = new ApplicationUser
        {
            DisplayName = input.DisplayName.Trim(),
            Role = input.IsAdmin ? "Yönetici" : "Çalışan",
            PasswordHash = hash,
            PasswordSalt = salt,
        };
        // Permissions are applied after the role is set, so admin overrides take effect before the
        // save.
        ApplyPermissions(user, input);
        await _db.ApplicationUsers.AddAsync(user, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(user.Id);
    }

    public async Task<Result> UpdatePermissionsAsync(Guid id, UserInput input, CancellationToken ct = default)
    {
        var user = await _db.ApplicationUsers.FirstOrDefaultAsync(u => u.Id == id, ct);
        if (user is null) return Result.Basarisiz(Error.Bulunamadi("Kullanıcı bulunamadı."));
        // The last administrator keeps the admin flag, as it is kept on delete.
        if (user.IsAdmin && !input.IsAdmin && await _db.ApplicationUsers.CountAsync(u => u.IsAdmin, ct) <= 1)
            return Result.Basarisiz(Error.Genel("Son yöneticinin yönetici yetkisi kaldırılamaz."));
        // A blank name keeps the existing one, while the role and flags are always overwritten.
        user.DisplayName = string.IsNullOrWhiteSpace(input.DisplayName) ? user.DisplayName : input.DisplayName.Trim();
        user.Role = input.IsAdmin ? "Yönetici" : "Çalışan";
        ApplyPermissions(user, input);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> ChangePasswordAsync(Guid id, string newPassword, CancellationToken ct = default)
    {
        // Validation runs before the lookup, so a short password returns a validation error even
        // for an unknown id.
        if (string.IsNullOrWhiteSpace(newPassword) || newPassword.Length < 4)
            return Result.Basarisiz(Error.Dogrulama("Şifre en az 4 karakter olmalıdır."));
        var user = await _db.ApplicationUsers.FirstOrDefaultAsync(u => u.Id == id, ct);
        if (user is null) return Result.Basarisiz(Error.Bulunamadi("Kullanıcı bulunamadı."));
        // A new salt is generated on every change, so the same password never reuses the old hash.
        var (hash, salt) = PasswordHasher.Hash(newPassword);
        user.PasswordHash = hash;
        user.PasswordSalt = salt;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var user = await _db.ApplicationUsers.FirstOrDefaultAsync(u => u.Id == id, ct);
        if (user is null) return Result.Basarisiz(Error.Bulunamadi("Kullanıcı bulunamadı."));
        // An administrator can be removed only if at least one other remains. With two admins the
        // count is 2 and deletion proceeds; with one it is refused.
        if (user.IsAdmin && await _db.ApplicationUsers.CountAsync(u => u.IsAdmin, ct) <= 1)
            return Result.Basarisiz(Error.Genel("Son yönetici silinemez."));
        // The row is soft-deleted with a local timestamp rather than removed.
        user.IsDeleted = true;
        user.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    private static void ApplyPermissions(ApplicationUser user, UserInput input)
    {
        user.IsAdmin = input.IsAdmin;
        // With IsAdmin true, each flag is forced on regardless of input, for example a false
        // CanSgk becomes true. For non-admins, the flags are taken exactly as given.
        user.CanPatients = input.IsAdmin || input.CanPatients;
        user.CanSgk = input.IsAdmin || input.CanSgk;
        user.CanWarehouse = input.IsAdmin || input.CanWarehouse;
        user.CanReports = input.IsAdmin || input.CanReports;
    }
}
