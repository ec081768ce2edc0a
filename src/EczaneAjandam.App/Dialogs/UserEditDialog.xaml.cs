/*
 * Edits a user's name, permissions and password. For an existing user it fills the form and keeps
 * that user's id. For a new user the id stays null and the XAML defaults remain. Checking the
 * admin box locks the four permission boxes.
 */
using EczaneAjandam.Application.Users;
using EczaneAjandam.Domain.Entities;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class UserEditDialog : ContentDialog
{
    /// <summary>
    /// Null means the dialog is creating a user, since only the edit path sets it.
    /// </summary>
    public Guid? UserId { get; }

    public UserEditDialog(ApplicationUser? existing = null)
    {
        InitializeComponent();

        if (existing is null)
            return;

        UserId = existing.Id;
        Title = "Kullanıcıyı Düzenle";
        NameBox.Text = existing.DisplayName;
        AdminBox.IsChecked = existing.IsAdmin;
        PatientsBox.IsChecked = existing.CanPatients;
        SgkBox.IsChecked = existing.CanSgk;
        WarehouseBox.IsChecked = existing.CanWarehouse;
        ReportsBox.IsChecked = existing.CanReports;
        // Brings the enabled state in line with the loaded admin flag. A new user skips this, so
        // the XAML defaults hold.
        UpdatePermissionState();
    }

    public UserInput GetInput()
    {
        // Disabled boxes are still read as they are, so an admin's stored permission flags keep
        // whatever was last checked.
        return new UserInput(
            NameBox.Text?.Trim() ?? string.Empty,
            AdminBox.IsChecked == true,
            PatientsBox.IsChecked == true,
            SgkBox.IsChecked == true,
            WarehouseBox.IsChecked == true,
            ReportsBox.IsChecked == true);
    }

    /// <summary>
    /// Kept apart from UserInput and returned as typed, with no trimming.
    /// </summary>
    public string Password => PasswordBox.Password;

    private void OnAdminChanged(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        UpdatePermissionState();
    }

    private void UpdatePermissionState()
    {
        var admin = AdminBox.IsChecked == true;
        PatientsBox.IsEnabled = !admin;
        SgkBox.IsEnabled = !admin;
        WarehouseBox.IsEnabled = !admin;
        ReportsBox.IsEnabled = !admin;
    }
}
