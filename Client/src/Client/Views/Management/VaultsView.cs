/*
 * Lists the data source's vaults in one tree view, filtered by name, and the member users of the
 * selected vault in a second one. Add, edit and delete actions open dialogs, save through the data
 * source's security layer, log the outcome via ProcessSaveRepository and then call LoadVaults,
 * which refreshes the repository list, rebuilds the store, selects the first row and reloads the
 * users. The selected vault is always read back from a hidden column of the vaults store, so every
 * action works on the entity object itself rather than on its displayed text. Right-click menus
 * appear only when a row is selected.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Management;

public class VaultsView : SecurityManagementView
{
    /// <summary>
    /// The vaults store rows are appended as image, name, description, offline flag and the entity,
    /// so index 4 holds the RepositoryEntity read by SelectedVault.
    /// </summary>
    private const int VAULT_VALUE_COLUMN_ID = 4;
    
    // ReSharper disable InconsistentNaming
    [Builder.Object] private readonly ListStore storeVaults;
    [Builder.Object] private readonly ListStore storeVaultUsers;
    [Builder.Object] private readonly TreeView tvVaults;
    [Builder.Object] private readonly TreeView tvVaultUsers;
    [Builder.Object] private readonly Button butAddVault;
    [Builder.Object] private readonly Button butEditVault;
    [Builder.Object] private readonly Button butAssign;
    [Builder.Object] private readonly Button butDeleteVault;
    [Builder.Object] private readonly Entry txtFilter;
    [Builder.Object] private readonly Menu menuVaults;
    [Builder.Object] private readonly Menu menuVaultUsers;

    public VaultsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Autoconnect binds the builder's widgets to the Builder.Object fields and its signals to the
    /// handler methods here, so it must run before the menus and store are used.
    /// </summary>
    private VaultsView(BaseConnectionDataSource dataSource, Builder builder) : base(dataSource, builder.GetRawOwnedObject(nameof(VaultsView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        BuilderHelper.Translate(menuVaults);
        BuilderHelper.Translate(menuVaultUsers);
        TreeViewExportHelper.AddTreeViewExportMenus(menuVaults, tvVaults);
        TreeViewExportHelper.AddTreeViewExportMenus(menuVaultUsers, tvVaultUsers);

        LoadVaults();
    }

    public RepositoryEntity[] Vaults => DataSource.Context.Repositories;

    private RepositoryEntity? SelectedVault => tvVaults.GetSelectedValue<RepositoryEntity>(VAULT_VALUE_COLUMN_ID);

    /// <summary>
    /// Shows an error and returns false on Failure; Create and Modify are logged as added or edited
    /// and return true, and any other result returns true without logging.
    /// </summary>
    public bool ProcessSaveRepository(RepositoryEntity repository, SaveDataRowResult saveDataRowResult)
    {
        switch (saveDataRowResult)
        {
            case SaveDataRowResult.Failure:
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveRepository);
                return false;
            case SaveDataRowResult.Create:
                LogManager.LogRepositoryAdded(repository);
                break;
            case SaveDataRowResult.Modify:
                LogManager.LogRepositoryEdited(repository);
                break;
        }

        return true;
    }

    private void DeleteVault()
    {
        // The default repository can never be deleted, matching the delete button being disabled
        // for it in OnChangedVault.
        if (SelectedVault == null || SelectedVault.ID == RepositoryManager.DefaultRepositoryID)
        {
            return;
        }

        Guid? destinationRepositoryId = null;

        // A vault with content lets the user delete the content or transfer it; only Transfer sets
        // a destination, any other action keeps it null and goes on to delete.
        if (!DataSource.Security.IsRepositoryEmpty(SelectedVault.ID))
        {
            using var window = new DeleteRepositoryConfirmationWindow(SelectedVault, DataSource);
            if (window.Run() != (int) ResponseType.Ok)
            {
                return;
            }

            switch (window.Action)
            {
                case RepositoryDeleteAction.DeleteThem:
                {
                    if (!UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryXAndAllOfItsSessions, SelectedVault.Name)))
                    {
                        return;
                    }

                    break;
                }
                case RepositoryDeleteAction.Transfer:
                {
                    destinationRepositoryId = window.SelectedVault.ID;

                    if (!UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryXAndTransferTheSessionsToY, SelectedVault.Name, window.SelectedVault.Name)))
                    {
                        return;
                    }

                    break;
                }
            }
        }
        else
        {
            if (!UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryX, SelectedVault.Name)))
            {
                return;
            }
        }

        // The deletion is logged only when it succeeds, but the list is reloaded either way.
        if (DataSource.Security.DeleteRepository(SelectedVault.ID, destinationRepositoryId))
        {
            LogManager.LogRepositoryDeleted(SelectedVault);
        }

        LoadVaults();
    }

    private void EditVault()
    {
        if (SelectedVault == null)
        {
            return;
        }

        using var window = new VaultSettingsWindow(SelectedVault, DataSource);
        if (window.Run() != (int) ResponseType.Ok)
        {
            return;
        }

        // For settings saved by a more recent version, the second choice (index 1, continue with
        // possible data loss) forces AllowSave; the first, or closing the prompt, reloads the list
        // and drops the edit.
        if (!SelectedVault.RepositorySettings.IsVersionCompatible)
        {
            var repositoryPrompt = UIManager.ShowGenericCommandLinkPrompt(ImageResources.WarningLarge, MsgResources.UpdatedUsingMoreRecentVersion, new[]
                                                                                       {
                                                                                           MsgResources.DiscardCurrentChanges,
                                                                                           MsgResources.ContinueWithPossibleDataLoss
                                                                                       });
            if (repositoryPrompt.Item2 == 1)
            {
                // Force modify
                SelectedVault.RepositorySettings.AllowSave = true;
            }
            else
            {
                LoadVaults();
                return;
            }
        }

        SaveDataRowResult result = DataSource.Security.SaveRepository(SelectedVault);
        // User role assignments from the dialog are saved only after the vault itself saved
        // successfully.
        if (ProcessSaveRepository(SelectedVault, result))
        {
            window.SaveRepositoryUserRoles();
        }

        LoadVaults();
    }

    private void LoadVaults()
    {
        // The store is cleared and the repositories refreshed before rebuilding, so the list
        // reflects the data source, not earlier edits in memory.
        storeVaults.Clear();

        DataSource.Context.RefreshRepositories(false);

        foreach (RepositoryEntity vault in Vaults)
        {
            // The filter is a case-insensitive substring match on the name; for example a filter
            // of "prod" keeps a vault named "Production", and an empty filter keeps every vault.
            if (String.IsNullOrEmpty(txtFilter.Text) || vault.Name.ToLowerInvariant().Contains(txtFilter.Text.ToLowerInvariant()))
            {
                storeVaults.AppendValues(vault.SmallImage.ToPixbuf(), vault.Name, vault.Description, vault.IsAllowedOffline, vault);
            }
        }

        // The first row is selected when one exists so SelectedVault has a value before LoadUsers
        // runs; with an empty list the users store stays empty.
        if (tvVaults.Model.GetIterFirst(out TreeIter iter))
        {
            tvVaults.Selection.SelectIter(iter);
        }

        OnRefreshNeeded();
        LoadUsers();
    }

    private void LoadUsers()
    {
        storeVaultUsers.Clear();

        if (SelectedVault == null)
        {
            return;
        }

        RepositoryAssignmentEntity[]? users = DataSource.Security.GetRepositoryUsers(SelectedVault.ID);

        foreach (RepositoryAssignmentEntity user in users)
        {
            // Only assignments marked as members are listed; administrators get a check icon in
            // the last column and others get no image.
            if (user.IsMember)
            {
                storeVaultUsers.AppendValues(user.Image.ToPixbuf(), user.Name, user.TypeName, user.IsAdministrator ? ImageResources.StatusCheckSmall.ToPixbuf() : null);
            }
        }
    }

    private void OnChangedVault(object sender, EventArgs args)
    {
        if (SelectedVault == null)
        {
            return;
        }

        // Keeps the delete button disabled while the default repository is selected.
        butDeleteVault.Sensitive = SelectedVault.ID != RepositoryManager.DefaultRepositoryID;

        LoadUsers();
    }

    /// <summary>
    /// Each add handler refuses to start when the data source subscription has expired and
    /// otherwise opens the add flow with its own vault content type.
    /// </summary>
    private void OnAddDefaultVault(object sender, EventArgs args)
    {
        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }
        
        AddVault(VaultContentType.Shared);
    }

    private void OnAddSecretVault(object sender, EventArgs args)
    {
        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }
        
        AddVault(VaultContentType.Secret);
    }
    
    private void OnAddBusinessVault(object sender, EventArgs args)
    {
        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }
        
        AddVault(VaultContentType.Business);
    }
    
    private void OnAddCredentialsVault(object sender, EventArgs args)
    {
        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }
        
        AddVault(VaultContentType.Credential);
    }
    
    /// <summary>
    /// Same flow as AddVault except the new vault keeps its default content type.
    /// </summary>
    private void OnClickedAddVault(object sender, EventArgs args)
    {
        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }
        
        var newVault = new RepositoryEntity
        {
            ID = Guid.NewGuid(),
        };

        using var window = new VaultSettingsWindow(newVault, DataSource, true);
        // A non-administrator who may add repositories and has a user ID is assigned to the new
        // vault, so that user is not left without access to what they created.
        bool engineUser = !DataSource.Engine.Context.IsAdministrator && DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AddRepository) && DataSource.Engine.Context.User.UserID != null;
        if (engineUser)
        {
            window.AssignToRepository((Guid) DataSource.Engine.Context.User.UserID!);
        }

        if (window.Run() != (int) ResponseType.Ok)
        {
            return;
        }

        SaveDataRowResult result = DataSource.Security.SaveRepository(newVault, window.Template);
        if (ProcessSaveRepository(newVault, result))
        {
            window.SaveRepositoryUserRoles();

            if (engineUser)
            {
                // After a successful save the new vault ID is added to the user's repository list
                // when absent, so the current session knows about the vault without reconnecting.
                var userRepositoryInfo = DataSource.Context.UserRepositoryInfos.ToList();
                if (userRepositoryInfo.All(r => newVault.ID != r.ID))
                {
                    userRepositoryInfo.Add(new Repository(newVault.ID));
                    DataSource.Context.UserRepositoryInfos = userRepositoryInfo.ToArray();
                }
            }
        }

        LoadVaults();
    }

    /// <summary>
    /// Creates a vault with a fresh ID and the given content type, lets the user fill in settings,
    /// then saves it with the dialog's template, saves user roles only if that succeeded, and
    /// reloads the list even when the dialog was cancelled or the save failed.
    /// </summary>
    private void AddVault(VaultContentType vaultContentType)
    {
        var newVault = new RepositoryEntity
        {
            ID = Guid.NewGuid(),
            RepositorySettings =
            {
                VaultContentType = vaultContentType
            }
        };

        using var window = new VaultSettingsWindow(newVault, DataSource, true);
        bool engineUser = !DataSource.Engine.Context.IsAdministrator && DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.AddRepository) && DataSource.Engine.Context.User.UserID != null;
        if (engineUser)
        {
            window.AssignToRepository((Guid) DataSource.Engine.Context.User.UserID!);
        }

        if (window.Run() != (int) ResponseType.Ok)
        {
            return;
        }

        SaveDataRowResult result = DataSource.Security.SaveRepository(newVault, window.Template);
        if (ProcessSaveRepository(newVault, result))
        {
            window.SaveRepositoryUserRoles();

            if (engineUser)
            {
                var userRepositoryInfo = DataSource.Context.UserRepositoryInfos.ToList();
                if (userRepositoryInfo.All(r => newVault.ID != r.ID))
                {
                    userRepositoryInfo.Add(new Repository(newVault.ID));
                    DataSource.Context.UserRepositoryInfos = userRepositoryInfo.ToArray();
                }
            }
        }

        LoadVaults();
    }

    private void AssignUsers()
    {
        using var window = new VaultAssignmentWindow(SelectedVault, DataSource);
        window.Run();
    }

    private void OnClickedSecurityProvider(object sender, EventArgs args)
    {
        // Choosing a security provider needs a selected vault and a valid enterprise registration;
        // otherwise nothing opens.
        if (SelectedVault == null || !RegistrationManager.ValidateEnterprise())
        {
            return;
        }

        using var window = new SelectSecurityProviderWindow(DataSource.Engine, SelectedVault);
        window.Run();
    }

    private void OnClickedDeleteVault(object sender, EventArgs args)
    {
        DeleteVault();
    }

    private void OnChangedFilter(object sender, EventArgs args)
    {
        LoadVaults();
    }

    private void OnClickedRefresh(object sender, EventArgs args)
    {
        LoadVaults();
    }

    private void OnClickedEditVault(object sender, EventArgs args)
    {
        EditVault();
    }

    private void OnActivatedVault(object sender, RowActivatedArgs args)
    {
        EditVault();
    }

    private void OnActivatedUser(object sender, RowActivatedArgs args)
    {
        AssignUsers();
    }

    private void OnClickedAssignUsers(object sender, EventArgs args)
    {
        AssignUsers();
    }

    private void OnVaultsButtonRelease(object sender, ButtonReleaseEventArgs args)
    {
        // Only a right-click on a selected row opens the vault menu, so its actions always have a
        // vault to work on.
        if (args.Event.Button != GtkUtils.BUTTON_RIGHT)
        {
            return;
        }

        if (!tvVaults.Selection.GetSelected(out _))
        {
            return;
        }

        menuVaults.Popup();
    }

    private void OnVaultUsersButtonRelease(object sender, ButtonReleaseEventArgs args)
    {
        if (args.Event.Button != GtkUtils.BUTTON_RIGHT)
        {
            return;
        }

        // The users menu opens only for a right-click while at least one user row is selected.
        if (tvVaultUsers.Selection.GetSelectedRows().Length == 0)
        {
            return;
        }

        menuVaultUsers.Popup();
    }
}
