/*
 * Wraps IUserService for the user administration screen. Each operation returns null on success or
 * the service's error message for display, and reloads Items so the list matches the service.
 */
using System.Collections.ObjectModel;
using EczaneAjandam.Application.Users;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public class UsersViewModel : ViewModelBase
{
    private readonly IUserService _users;
    public ObservableCollection<ApplicationUser> Items { get; } = [];

    public UsersViewModel(IUserService users) => _users = users;

    public async Task LoadAsync()
    {
        var items = await _users.ListAsync();
        Items.Clear();
        foreach (var i in items)
            Items.Add(i);
    }

    public async Task<string?> CreateAsync(UserInput input, string password)
    {
        var result = await _users.CreateAsync(input, password);
        if (result.IsSuccess) await LoadAsync();
        return result.IsSuccess ? null : result.Error.Message;
    }

    /// <summary>
    /// Permissions are saved first. A blank password leaves the password unchanged. If the password
    /// change then fails, the permission update has already been applied and Items is not reloaded.
    /// </summary>
    public async Task<string?> UpdateAsync(Guid id, UserInput input, string? password)
    {
        var r = await _users.UpdatePermissionsAsync(id, input);
        if (r.IsFailure)
            return r.Error.Message;
        if (!string.IsNullOrWhiteSpace(password))
        {
            var r2 = await _users.ChangePasswordAsync(id, password);
            if (r2.IsFailure) return r2.Error.Message;
        }
        await LoadAsync();
        return null;
    }

    public async Task<string?> DeleteAsync(Guid id)
    {
        var result = await _users.DeleteAsync(id);
        // Items is reloaded whatever the outcome, before the error is reported.
        await LoadAsync();
        return result.IsSuccess ? null : result.Error.Message;
    }
}
