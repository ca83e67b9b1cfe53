/*
 * Lists the data source's users in a GTK tree view and lets the operator add, duplicate, edit,
 * batch-edit, delete, rename, reset passwords, fix SQL logins, remove MFA, assign licenses and
 * open reports. Users are appended to a list store. A filter model driven by the search box wraps
 * the store, and a sort model wraps the filter and is what the tree view shows, so row iterators
 * must be converted between these three layers. Each selection change recomputes button
 * sensitivity and visibility and snapshots them into canPress flags, which the handlers check
 * before acting. Most actions save through the data source and then call RefreshUsers(true), which
 * reloads the store and restores the selection by user ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Windows;
using Client.Windows.Management.User;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using DialogResult = System.Windows.Forms.DialogResult;
using Menu = Gtk.Menu;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Management.User;

public class UsersView : SecurityManagementView
{
    /// <summary>
    /// Column indexes into the list store, matching the order of AppendValues in RefreshUsers: 0
    /// small image, 1 license icon, 2 login, 3 full name, 4 email, 5 server user type, 6 user type,
    /// 7 repositories, 8 roles, 9 department, 10 specific settings flag, 11 private vault flag, 12
    /// the UserEntity itself, 13 linked account name.
    /// </summary>
    private const int MODEL_LOGIN_COLUMN_ID = 2;
    private const int MODEL_HAS_SPECIFIC_SETTINGS_COLUMN_ID = 10;
    private const int MODEL_HAS_USER_VAULT_COLUMN_ID = 11;
    /// <summary>
    /// Filtering, sorting, selection lookup and CurrentUsers all read the entity from this column,
    /// and the filter hides any row that has no UserEntity here.
    /// </summary>
    private const int MODEL_ITEM_COLUMN_ID = 12;

    #region Builder

    /// <summary>
    /// Assigned by builder.Autoconnect through the attribute, so these widgets stay null until the
    /// first step of the private constructor has run.
    /// </summary>
    [Object] private readonly Entry txtSearch = null;
    [Object] private readonly Button butAddUser = null;
    [Object] private readonly Button butDuplicateUser = null;
    [Object] private readonly Button butEditUser = null;
    [Object] private readonly Button butBatchEditUser = null;
    [Object] private readonly Button butDeleteUser = null;
    [Object] private readonly Button butRenameLogin = null;
    [Object] private readonly Button butChangePassword = null;
    [Object] private readonly Button butCopyEmailToLoginEmail = null;
    [Object] private readonly Button butFixSqlLogin = null;
    [Object] private readonly Button butUserActivityReport = null;
    [Object] private readonly Button butSQLPermissions = null;
    [Object] private readonly Button butRefreshUser = null;
    [Object] private readonly Button butRemoveMFA = null;
    [Object] private readonly Button butAssignLicense = null;
    [Object] private readonly TreeView tvUserList = null;
    [Object] private readonly TreeModelFilter filteredModel = null;
    [Object] private readonly ListStore storeUsers = null;
    [Object] private readonly Menu menuUsers = null;
    
    #endregion
    
    /// <summary>
    /// Sort layer on top of filteredModel. The tree view shows this model, so paths and iterators
    /// taken from the view belong to it and not to storeUsers.
    /// </summary>
    private readonly TreeModelSort sortedModel;
    private UserEntity currentLoggedUser;

    /// <summary>
    /// Maps each user flagged as a primary linked account to the user whose ID equals its
    /// LinkedAccountID. It is cleared and rebuilt on every store rebuild and is read to fill the
    /// last store column.
    /// </summary>
    private readonly Dictionary<UserEntity, UserEntity> linkedAccounts = new();
    /// <summary>
    /// Loaded once in the constructor from the engine's licenses. It is reused for the licensed
    /// icon, the Assign License button state and picking the next free license, and refreshes do
    /// not reload it.
    /// </summary>
    private readonly SortableBindingList<DataSourceLicense> licenseCache = new();

    /// <summary>
    /// Each flag holds Sensitive &amp;&amp; Visible for one button, as set by SetTrueStatesValues.
    /// Handlers check them so that a row activation obeys the same rules as the button. They start
    /// false, so guarded handlers do nothing until SetControlStates has run.
    /// </summary>
    private bool canPressAddUser;
    private bool canPressDuplicateUser;
    private bool canPressEditUser;
    private bool canPressBatchEditUser;
    private bool canPressDeleteUser;
    private bool canPressRenameLogin;
    private bool canPressChangePassword;
    private bool canPressCopyEmailToLoginEmail;
    private bool canPressFixSqlLogin;
    private bool canPressUserActivityReport;
    private bool canPressSQLPermissions;
    private bool canPressRefreshUser;

    /// <summary>
    /// Creates its own builder and passes it to the private constructor, which needs it both for
    /// the base widget and for Autoconnect.
    /// </summary>
    public UsersView(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Order matters here. Builder fields must be connected before anything uses them, and the
    /// filter, sort model and view model must exist before RefreshUsers fills the store and selects
    /// a row.
    /// </summary>
    private UsersView(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(UsersView)))
    {
        builder.Autoconnect(this);
        
        this.Translate();
        
        this.menuUsers.Translate();
        
        this.menuUsers.AddTreeViewExportMenus(this.tvUserList);

        // The search text is read each time a row is evaluated, so typing has no effect until
        // FilterUsers calls Refilter.
        this.filteredModel.VisibleFunc = (model, iter) =>
        {
            string filterValue = this.txtSearch.Text;

            if (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is not UserEntity user)
            {
                return false;
            }

            return user.IsMatchingFilter(filterValue);
        };

        // Built in code over the filter, giving the chain storeUsers, filteredModel, sortedModel,
        // tvUserList.
        this.sortedModel = new TreeModelSort(this.filteredModel);
        this.tvUserList.Model = this.sortedModel;
        this.sortedModel.SetSortColumnId(MODEL_LOGIN_COLUMN_ID, SortType.Ascending);
        // Boolean columns get comparers that read the entity. bool.CompareTo orders false before
        // true, so an ascending sort lists users without specific settings first. If either row
        // lacks a UserEntity the result is -1, which treats the first row as smaller.
        this.sortedModel.SetSortFunc(MODEL_HAS_SPECIFIC_SETTINGS_COLUMN_ID, (model, iter1, iter2) =>
        {
            if (model.GetValue(iter1, MODEL_ITEM_COLUMN_ID) is not UserEntity user1 || model.GetValue(iter2, MODEL_ITEM_COLUMN_ID) is not UserEntity user2)
            {
                return -1;
            }
            
            return user1.UserAccount.HasSpecificSettings.CompareTo(user2.UserAccount.HasSpecificSettings);
        });
        // Same scheme for the private-vault flag in column 11.
        this.sortedModel.SetSortFunc(MODEL_HAS_USER_VAULT_COLUMN_ID, (model, iter1, iter2) =>
        {
            if (model.GetValue(iter1, MODEL_ITEM_COLUMN_ID) is not UserEntity user1 || model.GetValue(iter2, MODEL_ITEM_COLUMN_ID) is not UserEntity user2)
            {
                return -1;
            }
            
            return user1.UserAccount.HasPrivateVault.CompareTo(user2.UserAccount.HasPrivateVault);
        });

        this.licenseCache.AddRange(DataSource.Engine.Licenses);
        
        this.RefreshUsers(true);
        this.SelectFirstUser();
    }

    #region Properties

    /// <summary>
    /// Last array returned by GetUsers, replaced on each rebuild. It stays null if HasUserAccess is
    /// false at construction.
    /// </summary>
    public UserEntity[] Users { get; private set; }

    /// <summary>
    /// True only for a current user whose server type is known rather than assumed, and is either
    /// User or SqlAuthentication without integrated security. With no selection the property
    /// pattern fails on null and the result is false.
    /// </summary>
    private bool CanRenameCurrentUser => 
        CurrentUser is { UserSecurity.IsServerUserTypeAssumed: false } &&
        (CurrentUser.UserSecurity.ServerUserType == ServerUserType.User || 
         CurrentUser.UserSecurity.ServerUserType == ServerUserType.SqlAuthentication &&
         !CurrentUser.UserSecurity.GetCustomSecurityObject().IntegratedSecurity);

    /// <summary>
    /// First element of CurrentUsers, or null with no selection. With several rows selected, the
    /// other rows are ignored by every caller of this property.
    /// </summary>
    private UserEntity CurrentUser
    {
        get
        {
            UserEntity[] users = this.CurrentUsers;

            return users.IsEmpty() ? null : users[0];
        }
    }

    /// <summary>
    /// Each selected path is resolved against the view's model, which is the sort model, and column
    /// 12 is read. Unresolvable paths and rows without an entity are skipped, so the array can be
    /// shorter than the selection count. With no selection it returns an empty array rather than
    /// null.
    /// </summary>
    private UserEntity[] CurrentUsers
    {
        get
        {
            var paths = this.tvUserList.Selection.GetSelectedRows();

            if (paths.IsEmpty())
            {
                return Array.Empty<UserEntity>();
            }

            List<UserEntity> users = new();

            foreach (var path in paths)
            {
                if (!this.tvUserList.Model.GetIter(out var iter, path))
                {
                    continue;
                }
                
                if (this.tvUserList.Model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is not UserEntity user)
                {
                    continue;
                }

                users.Add(user);
            }

            return users.ToArray();
        }
    }

    private UserEntity CurrentLoggedUser
    {
        get
        {
            // BRAROVAN-5389: We need to cache the current logged user because in Web access,
            // the connections are reloaded each time.
            // When we reload the connection, the logged user is recreated. The issue is that
            // when we save the user's info, their Guid is modified. This GUID is needed to
            // update the last connection date.
            this.currentLoggedUser ??= DataSource.Context.User.UserEntity;

            return this.currentLoggedUser;
        }
    }

    /// <summary>
    /// The Fix SQL Login button shows when at least one selected user passes CanFixSqlLogin.
    /// OnFixSqlLogin repeats the filter per user.
    /// </summary>
    private bool FixSqlLoginVisible
    {
        get
        {
            UserEntity[] users = this.CurrentUsers;

            if (users.IsNullOrEmpty())
            {
                return false;
            }

            return users.Any(this.CanFixSqlLogin);
        }
    }

    /// <summary>
    /// Requires the role right for user security and that the admin web UI is not supported. When
    /// false, RefreshUsers returns before touching the store, so the list stays empty.
    /// </summary>
    private bool HasUserAccess => DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.SecurityAccessUsers) &&
                                  !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Admin);

    #endregion

    #region Methods

    

    /// <summary>
    /// Stops early at the user limit or an expired subscription. It then prepares a new entity,
    /// either from the first user template (or an empty template) or as a duplicate, and runs the
    /// dialog and save loop.
    /// </summary>
    private void AddUser(UserEntity userToDuplicate = null)
    {
        if (DataSource.Security.IsMaximumUserReached)
        {
            UIManager.ShowMessage(MsgResources.YouHaveReachedTheMaximumUserCount);
            return;
        }

        if (DataSource.IsExpired)
        {
            UIManager.ShowExpiredSubscriptionMessage();
            return;
        }

        UserEntity user = UserEntity.Create();
        if (userToDuplicate == null)
        {
            UserInfoTemplate template = DataSource.Security.GetUserTemplates().FirstOrDefault() ?? new UserInfoTemplate();
            DataSource.Context.User.ApplyTemplate(user, template);
        }
        else
        {
            user = this.DuplicateUser(userToDuplicate);
        }

        // The loop reopens the dialog on the same entity after each failed save, so the input is
        // kept for correction. For example, Fail shows an error and the dialog opens again,
        // Success or NoAccess ends the loop, and Cancel returns without refreshing the list.
        var result = SaveDataRowResult.Fail;

        while (result == SaveDataRowResult.Fail)
        {
            using var userInfoWindow = new UserInfoWindow(user, true, this.DataSource);

            if (userInfoWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }
            
            // Licenses are assigned automatically before every save attempt, retries included.
            DataSource.Context.User.AutoAssignLicensesToUser(user);

            result = DataSource.Context.User.SaveUser(user, false, userInfoWindow.Password,
                new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(userInfoWindow.CreateSQLServerLogin, userInfoWindow.IntegratedSecurity, false), SaveUserElement.All);
            this.ProcessSaveUser(user, result);
        }

        this.RefreshUsers(true);
    }

    /// <summary>
    /// Sets permissions from the template's user type. Normal grants add, delete and edit plus
    /// CanMove in custom security, Administrator sets the admin flag, and Limited adds nothing.
    /// Custom security is cloned first, so setting CanMove leaves the template's object unchanged.
    /// Default vault IDs are matched against the context's repositories, and IDs with no match
    /// contribute nothing.
    /// </summary>
    private void ApplyTemplate(ref UserEntity user, UserInfoTemplate template)
    {
        CustomSecurity csTemplate = new CustomSecurity();
        if (template.CustomSecurity != null)
        {
            csTemplate = template.CustomSecurity.Clone();
        }

        switch (template.UserType)
        {
            case UserType.Normal:
                user.UserSecurity.CanAdd = true;
                user.UserSecurity.CanDelete = true;
                user.UserSecurity.CanEdit = true;
                
                csTemplate.CanMove = true;
                break;

            case UserType.Administrator:
                user.UserSecurity.IsAdministrator = true;
                break;

            case UserType.Limited:
                break;
        }

        user.UserSecurity.CustomSecurity = csTemplate.ToXml();
        user.UserSecurity.HasUserVaultAccess = template.HasUserVaultAccess;

        if (template.UserDefaultVaultIDs != null)
        {
            List<RepositoryEntity> listRepo = new List<RepositoryEntity>();
            foreach (var defaultVaultID in template.UserDefaultVaultIDs)
            {
                listRepo.AddRange(DataSource.Context.Repositories.Where(r => r.ID == defaultVaultID));
            }

            user.UserSecurity.SaveRepositories(listRepo.ToArray());
        }
    }

    /// <summary>
    /// Only SQL or SQL Azure MFA users whose server type is known qualify, and a missing logged
    /// user gives false. In the final check, a logged user who is not a contained database user can
    /// fix any such login, while a contained logged user can fix only contained users. For example,
    /// a contained logged user and a non-contained target give false.
    /// </summary>
    private bool CanFixSqlLogin(UserEntity user)
    {
        if (user == null)
        {
            return false;
        }
            
        if (user.UserSecurity.IsServerUserTypeAssumed)
        {
            return false;
        }

        if (user.UserSecurity.ServerUserType != ServerUserType.SqlAuthentication &&
            user.UserSecurity.ServerUserType != ServerUserType.SqlAzureMfaAuthentication)
        {
            return false;
        }

        UserEntity currentUser = this.CurrentLoggedUser;
        if (currentUser == null)
        {
            return false;
        }
            
        return !currentUser.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser ||
               user.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser;
    }

    /// <summary>
    /// Copies roles, role groups, permission and access flags, authentication and user types,
    /// custom security and repositories onto a fresh entity. Fields not listed, such as the login
    /// name and account details, keep whatever UserEntity.Create gives them.
    /// </summary>
    private UserEntity DuplicateUser(UserEntity userToDuplicate)
    {
        var newUser = UserEntity.Create();

        newUser.Roles = userToDuplicate.Roles;
        newUser.RoleGroups = userToDuplicate.RoleGroups;
        newUser.UserSecurity.IsAdministrator = userToDuplicate.UserSecurity.IsAdministrator;
        newUser.UserSecurity.CanAdd = userToDuplicate.UserSecurity.CanAdd;
        newUser.UserSecurity.CanDelete = userToDuplicate.UserSecurity.CanDelete;
        newUser.UserSecurity.CanEdit = userToDuplicate.UserSecurity.CanEdit;
        newUser.UserSecurity.AuthenticationType = userToDuplicate.UserSecurity.AuthenticationType;
        
        newUser.UserSecurity.UserType = userToDuplicate.UserSecurity.UserType;
        newUser.UserSecurity.CustomSecurity = userToDuplicate.UserSecurity.CustomSecurity;
        newUser.UserSecurity.HasAccessCli = userToDuplicate.UserSecurity.HasAccessCli;
        newUser.UserSecurity.HasAccessLauncher = userToDuplicate.UserSecurity.HasAccessLauncher;
        newUser.UserSecurity.HasAccessRDM = userToDuplicate.UserSecurity.HasAccessRDM;
        newUser.UserSecurity.HasAccessWeb = userToDuplicate.UserSecurity.HasAccessWeb;
        newUser.UserSecurity.HasAccessWebLogin = userToDuplicate.UserSecurity.HasAccessWebLogin;
        newUser.UserSecurity.Repositories = userToDuplicate.UserSecurity.Repositories;

        return newUser;
    }

    /// <summary>
    /// If the refilter hid the selected row, the selection becomes empty and the first visible
    /// sorted row is chosen instead.
    /// </summary>
    private void FilterUsers()
    {
        this.filteredModel.Refilter();

        if (!this.IsUserSelected())
        {
            SelectFirstUser();
        }
    }

    private bool IsUserSelected()
    {
        return this.tvUserList.Selection.CountSelectedRows() > 0;
    }

    /// <summary>
    /// Create the notification UI signal
    /// </summary>
    /// <param name="user">Instance</param>
    /// <param name="saveDataRowResult">Indicate if the save succeed</param>
    private void ProcessSaveUser(UserEntity user, SaveDataRowResult saveDataRowResult)
    {
        // Fail and NoAccess show the same error. Only Success is logged, through LogUserAdded,
        // whichever caller did the save.
        switch (saveDataRowResult)
        {
            case SaveDataRowResult.Fail:
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
                break;
            case SaveDataRowResult.Success:
                LogManager.LogUserAdded(this.Engine, user);
                break;
            case SaveDataRowResult.NoAccess:
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
                break;
        }
    }

    /// <summary>
    /// forceRefresh resets the connection cache and rebuilds the store. With forceRefresh false,
    /// the store is rebuilt unless useCache is true, so (false, false) reloads from GetUsers
    /// without resetting the cache, and (false, true) keeps the rows and only restores the
    /// selection.
    /// </summary>
    public void RefreshUsers(bool forceRefresh, bool useCache = false)
    {
        if (!this.HasUserAccess)
        {
            return;
        }

        if (forceRefresh)
        {
            ConnectionManager.ResetCache(this.Engine.Context);
        }

        // Read before Clear empties the selection, then restored through SelectUser, which matches
        // by ID rather than by reference.
        var selectedUser = this.CurrentUser;

        if (forceRefresh || !useCache)
        {
            this.storeUsers.Clear();
            this.linkedAccounts.Clear();
            this.Users = DataSource.Security.GetUsers();
            IntializeLinkedUsers(this.Users);
            
            foreach (UserEntity user in this.Users)
            {
                // A primary linked user finds its counterpart by key. Any other user is searched
                // among the values, and if found, the primary key user is shown, so both sides of
                // a link show each other's name. With no match, FirstOrDefault yields a default
                // pair whose Key is null, giving an empty string.
                this.linkedAccounts.TryGetValue(user, out UserEntity parentUser);
                parentUser ??= this.linkedAccounts.FirstOrDefault(pair => pair.Key == user || pair.Value == user).Key;
                string parentUserName = parentUser == null ? String.Empty : parentUser.UserSecurity.Name;

                // Values must follow the store's column order. Column 1 gets the
                // registered-version icon only for users licensed for this product, and null
                // otherwise.
                this.storeUsers.AppendValues(user.SmallImage.ToPixbuf(),
                    LicenseManager.IsUserlicensed(user, ApplicationManager.Descriptor.Product, this.licenseCache)
                        ? ImageResources.GetSvgSmallImage(SvgNames.RegisterVersion, ImagePaletteType.Colored).ToPixbuf()
                        : null,
                    user.UserSecurity.Name,
                    user.UserAccount.FullName,
                    user.UserAccount.Email,
                    user.UserSecurity.ServerUserTypeString,
                    user.UserSecurity.UserTypeString,
                    user.GetRepositoryNames(this.Engine),
                    user.GetUserRoleNames(),
                    user.UserProfile.Department,
                    user.UserAccount.HasSpecificSettings,
                    user.UserAccount.HasPrivateVault,
                    user,
                    parentUserName);
            }
        }

        if (selectedUser != null)
        {
            SelectUser(selectedUser);
        }
        else
        {
            SelectFirstUser();
        }

        // Raised on every path past the access check, the cached path included.
        this.OnRefreshNeeded();
    }

    /// <summary>
    /// Find which are the linked accounts from a list of user
    /// </summary>
    private void IntializeLinkedUsers(UserEntity[] users)
    {
        // Only users flagged as primary become keys. A user whose LinkedAccountID matches no user
        // in the array is not added.
        foreach (var user in users
                     .Where(u => u.UserSecurity.IsPrimaryLinkedAccountID))
        {
            var parentAccount = users
                .FirstOrDefault(u => u.ID == user.UserSecurity.LinkedAccountID);
            if (parentAccount != null)
            {
                this.linkedAccounts.Add(user, parentAccount);
            }
        }
    }

    private void SelectUser(UserEntity userToSelect)
    {
        if (userToSelect == null)
        {
            return;
        }

        // Walks the filtered model, so a user hidden by the search is not found and nothing gets
        // selected. Each filter iterator is converted down to the store to read the entity and up
        // to the sort model to select and scroll. Returning true stops Foreach at the first ID
        // match.
        this.filteredModel.Foreach((model, path, iter) =>
        {
            TreeIter childIter = this.filteredModel.ConvertIterToChildIter(iter);
            this.sortedModel.ConvertChildIterToIter(out var sortedIter, iter);
            UserEntity user = (UserEntity)this.storeUsers.GetValue(childIter, MODEL_ITEM_COLUMN_ID);

            if (user == null)
            {
                return false;
            }

            if (user.ID == userToSelect.ID)
            {
                this.tvUserList.Selection.SelectIter(sortedIter);
                this.tvUserList.ScrollToCell(this.sortedModel.GetPath(sortedIter), null, true, 0, 0);
                return true;
            }

            return false;
        });
    }

    private void SelectFirstUser()
    {
        // The view's model is the sort model, so this picks the first row in sorted, filtered
        // order. When no rows are visible nothing is selected.
        if (this.tvUserList.Model.GetIterFirst(out var iter))
        {
            this.tvUserList.Selection.SelectIter(iter);
        }
    }

    private void SetControlStates()
    {
        var user = this.CurrentUser;
        var userCount = this.CurrentUsers.Length;

        // Most buttons share two rules: exactly one row is selected, and an operator who is not an
        // administrator cannot act on an administrator. Delete also excludes the logged-in account
        // itself.
        this.butDeleteUser.Sensitive = user != null && userCount == 1 && (DataSource.Engine.Context.IsAdministrator || !user.UserSecurity.IsAdministrator) &&
                        user.UserSecurity.ID != DataSource.Context.User.UserID;
        this.butEditUser.Sensitive = user != null && userCount == 1 && (DataSource.Engine.Context.IsAdministrator || !user.UserSecurity.IsAdministrator);

        // All returns true on an empty selection, but the button is only visible when more than
        // one row is selected.
        var batchEdit = this.CurrentUsers.All(c => DataSource.Engine.Context.IsAdministrator || !c.UserSecurity.IsAdministrator);
        this.butBatchEditUser.Visible = userCount > 1;
        this.butBatchEditUser.Sensitive = batchEdit; 

        this.butRenameLogin.Sensitive = DataSource.Security.IsUserRenameSupported && userCount == 1 && this.CanRenameCurrentUser &&
                                        (DataSource.Engine.Context.IsAdministrator || (user != null && !user.UserSecurity.IsAdministrator));

        this.butCopyEmailToLoginEmail.Visible = DataSource.Security.IsLoginEmailSupported;
        this.butCopyEmailToLoginEmail.Sensitive = userCount == 1
                                                  && user != null
                                                  && user.UserSecurity.ServerUserType == ServerUserType.WindowsAuthentication &&
                                                  (DataSource.Engine.Context.IsAdministrator || !user.UserSecurity.IsAdministrator);

        // Not gated on the selection count, so with several rows the first selected user decides.
        this.butSQLPermissions.Visible = DataSource.Security.IsSQLPermissionsForUserSupported && (user != null && user.UserSecurity.ServerUserType != ServerUserType.User);

        this.butChangePassword.Visible = DataSource.Context.IsChangePasswordAllowed;
        // Same conditions as CanRenameCurrentUser, plus the login name may not be "sa" in any
        // letter case.
        this.butChangePassword.Sensitive = user != null
                                           && userCount == 1
                                           && !user.UserSecurity.IsServerUserTypeAssumed
                                           && (user.UserSecurity.ServerUserType == ServerUserType.User ||
                                               user.UserSecurity.ServerUserType == ServerUserType.SqlAuthentication &&
                                               !user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity &&
                                               !user.UserSecurity.Name.Equals("sa", StringComparison.OrdinalIgnoreCase))
                                           && (DataSource.Engine.Context.IsAdministrator || !user.UserSecurity.IsAdministrator);

        // The chained assignment gives all three buttons the same single-selection value.
        this.butRemoveMFA.Sensitive = this.butDuplicateUser.Sensitive = this.butUserActivityReport.Sensitive = userCount == 1 && user != null;

        this.butAssignLicense.Sensitive = userCount == 1 && user != null && !LicenseManager.IsUserlicensed(user, ApplicationManager.Descriptor.Product, this.licenseCache);

        this.butFixSqlLogin.Visible = this.FixSqlLoginVisible;
        
        // Must run last so the flags copy the states set just above. Add and Refresh are not
        // changed in this method, so their flags copy whatever state those widgets already have.
        this.SetTrueStatesValues();
    }
    
    private void SetTrueStatesValues()
    {
        this.canPressAddUser = this.butAddUser.Sensitive && this.butAddUser.Visible;
        this.canPressDuplicateUser = this.butDuplicateUser.Sensitive && this.butDuplicateUser.Visible;
        this.canPressEditUser = this.butEditUser.Sensitive && this.butEditUser.Visible;
        this.canPressBatchEditUser = this.butBatchEditUser.Sensitive && this.butBatchEditUser.Visible;
        this.canPressDeleteUser = this.butDeleteUser.Sensitive && this.butDeleteUser.Visible;
        this.canPressRenameLogin = this.butRenameLogin.Sensitive && this.butRenameLogin.Visible;
        this.canPressChangePassword = this.butChangePassword.Sensitive && this.butChangePassword.Visible;
        this.canPressCopyEmailToLoginEmail = this.butCopyEmailToLoginEmail.Sensitive && this.butCopyEmailToLoginEmail.Visible;
        this.canPressFixSqlLogin = this.butFixSqlLogin.Sensitive && this.butFixSqlLogin.Visible;
        this.canPressUserActivityReport = this.butUserActivityReport.Sensitive && this.butUserActivityReport.Visible;
        this.canPressSQLPermissions = this.butSQLPermissions.Sensitive && this.butSQLPermissions.Visible;
        this.canPressRefreshUser = this.butRefreshUser.Sensitive && this.butRefreshUser.Visible;
    }
    

    #endregion Methods

    #region Events
    
    private void OnAddUser(object sender, EventArgs args)
    {
        if (this.canPressAddUser)
        {
            this.AddUser();    
        }
    }

    private void OnDuplicateUser(object sender, EventArgs args)
    {
        if (this.canPressDuplicateUser)
        {
            this.AddUser(this.CurrentUser);    
        }
    }

    /// <summary>
    /// Edits a clone, so cancelling leaves the listed entity unchanged. After Ok the store is
    /// reloaded whatever the save result was.
    /// </summary>
    private void OnEditUser(object sender, EventArgs args)
    {
        if (this.canPressEditUser)
        {
            UserEntity userInfo = this.CurrentUser;
            if (userInfo == null)
            {
                return;
            }

            userInfo = (UserEntity)userInfo.Clone();

            using var userWindow = new UserInfoWindow(userInfo, false, this.DataSource);
            if (userWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var result = DataSource.Context.User.SaveUser(userInfo, true, null, new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(userWindow.CreateSQLServerLogin, userWindow.IntegratedSecurity, false), SaveUserElement.All);
            this.ProcessSaveUser(userInfo, result);

            this.RefreshUsers(true);
        }
    }

    /// <summary>
    /// The window returns only the users it changed. Each one is saved separately with the admin
    /// rule checked again, so an operator who is not an administrator has changes to administrators
    /// skipped without a message. The list reloads once after all saves.
    /// </summary>
    private void OnBatchEditUsers(object sender, EventArgs args)
    {
        if (this.canPressBatchEditUser)
        {
            var users = this.CurrentUsers;

            if (users.Length == 0)
            {
                return;
            }

            using var usersWindow = new UserInfoBatchEditWindow(users, this.DataSource);
            if (usersWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            using (new UserSaveFailedCommandsDisabler())
            {
                usersWindow.ChangedUsers.ForEach(userInfo =>
                {
                    if (DataSource.Engine.Context.IsAdministrator || !userInfo.UserSecurity.IsAdministrator)
                    {
                        var result = DataSource.Context.User.SaveUser(userInfo, true, null, new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(), SaveUserElement.All);
                        this.ProcessSaveUser(userInfo, result);
                    }
                });
            }

            this.RefreshUsers(true);
        }
    }

    private void OnDeleteUser(object sender, EventArgs args)
    {
        if (this.canPressDeleteUser)
        {
            var userInfo = this.CurrentUser;

            if (userInfo == null)
            {
                return;
            }

            // Offboarding starts in AskAGAIN mode, and the list is reloaded as soon as
            // StartOffboarding returns.
            var parameters = new Core.Objects.UserSyncAction.DeleteParameters()
            {
                OffboardingMode = UserSyncOffboardingMode.AskAGAIN,
            };

            OffBoardingManager.StartOffboarding(DataSource.Engine, this.CurrentUser, parameters);
            this.RefreshUsers(true);
        }
    }

    private void OnRenameLogin(object sender, EventArgs args)
    {
        if (this.canPressRenameLogin)
        {
            UserEntity user = this.CurrentUser;
            string initialName = user.UserSecurity.Name;

            using var renameWindow = new NewNameWindow()
            {
                HeaderTitle = UIResources.gbRenameUser,
                HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.Rename, ImagePaletteType.Colored).ToPixbuf(),
                Label = UIResources.lblNewName + ":",
                OldName = initialName
            };
            if (renameWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // The new name is set on the listed entity before the update. On failure the old name
            // is put back so the entity matches the server.
            user.UserSecurity.Name = renameWindow.NewName;

            var (success, responseCode) = DataSource.Security.UpdateUserName(user);
            if (!success)
            {
                user.UserSecurity.Name = initialName;
                UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredUnableToUpdateTheUserName);
            }

            this.RefreshUsers(true);
        }
    }

    private void OnChangePassword(object sender, EventArgs args)
    {
        if (this.canPressChangePassword)
        {
            // The flag passed to the window is true only when the server user type is User.
            bool isSqlAuthenticationUser = this.CurrentUser.UserSecurity.ServerUserType == ServerUserType.User;

            using var resetPasswordWindow =  new ResetPasswordWindow(isSqlAuthenticationUser)
            {
                HeaderTitle = UIResources.gbResetPassword,
                HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.ChangePassword, ImagePaletteType.Colored).ToPixbuf()
            };
            if (resetPasswordWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }
            // Failure shows an error, but the list is reloaded either way.
            if (!DataSource.Security.ResetPassword(this.CurrentUser, resetPasswordWindow.NewPassword, false))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToChangeTheUserPassword);
            }

            this.RefreshUsers(true);
        }
    }

    private void OnCopyEmailToLogin(object sender, EventArgs args)
    {
        if (this.canPressCopyEmailToLoginEmail)
        {
            UserEntity user = this.CurrentUser;
            if (user == null)
            {
                return;
            }

            // Overwrites the login email with the account email, then saves through
            // Security.SaveUser rather than Context.User.
            user.UserSecurity.LoginEmail = user.UserAccount.Email;
            var result = DataSource.Security.SaveUser(user, true, null, new SecuritySubDataSource.SaveUserInfoAdvancedCustomData(), SaveUserElement.All);
            this.ProcessSaveUser(user, result);
            this.RefreshUsers(true);
        }
    }

    private void OnFixSqlLogin(object sender, EventArgs args)
    {
        if (this.canPressFixSqlLogin)
        {
            if (!DataSource.Security.IsFixSqlLoginSupported)
            {
                return;
            }

            UserEntity[] users = this.CurrentUsers;

            if (users.IsNullOrEmpty())
            {
                return;
            }

            // The button shows when any selected user qualifies, so the selection is narrowed here
            // to those that do.
            users = users.Where(this.CanFixSqlLogin).ToArray();

            bool multipleSelection = users.Length > 1;

            // The wait indicator appears only for more than one user. The finally block hides it
            // even if FixSqlLogin throws.
            if (multipleSelection) 
            {
                UIManager.ShowWaitProgress("Fixing SQL logins...");
            }

            try
            {
                foreach (UserEntity user in users)
                {
                    DataSource.Security.FixSqlLogin(user, ignorePasswordParameter: false);
                }
            }
            finally
            {
                if (multipleSelection)
                {
                    UIManager.HideWaitProgress();
                }
            }

            // Shown even if the narrowed list was empty. The list is not reloaded afterwards.
            UIManager.ShowMessage(MsgResources.Done);
        }
    }

    private void OnUserActivityReport(object sender, EventArgs args)
    {
        if (this.canPressUserActivityReport)
        {
            // The report is built from the first selected user's login and full name.
            var reportDescriptor = new UserActivityReportDescriptor()
            {
                LoggedUserName = CurrentUser.UserSecurity.Name,
                FullName = CurrentUser.UserAccount.FullName
            };

            reportDescriptor.Execute(this.Engine, true);    
        }
    }

    private void OnSqlPermissionReport(object sender, EventArgs args)
    {
        if (this.canPressSQLPermissions)
        {
            var reportDescriptor = new SQLPermissionReportDescriptor()
            {
                UserName = CurrentUser.UserSecurity.Name,
                FullName = CurrentUser.UserAccount.FullName
            };

            reportDescriptor.Execute(this.Engine, true);    
        }
    }
    
    private void OnRefreshUser(object sender, EventArgs args)
    {
        if (this.canPressRefreshUser)
        {
            // Reload first, then reapply the filter, so the current search text holds and a hidden
            // selection falls back to the first row.
            this.RefreshUsers(true);
            this.FilterUsers();
        }
    }

    private void OnRowActivated(object sender, RowActivatedArgs args)
    {
        // Row activation goes through OnEditUser, so it obeys canPressEditUser.
        this.OnEditUser(this.butEditUser, EventArgs.Empty);
    }

    private void OnFilterTextChanged(object sender, EventArgs args)
    {
        this.FilterUsers();
    }

    private void OnSelectionChanged(object sender, EventArgs args)
    {
        this.SetControlStates();
    }

    private void OnRemoveMFA(object sender, EventArgs args)
    {
        // Not gated by a canPress flag. It relies on a selection check and a confirmation, and
        // CurrentUser is read again and formatted with its ToString for each message.
        if (this.CurrentUser == null)
        {
            return;
        }

        if (UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.AreYouSureYouWantToRemoveMFAFromUserX, this.CurrentUser)) != DialogResult.Yes)
        {
            return;
        }

        UIManager.ShowMessage(DataSource.Security.ResetMFA(this.CurrentUser)
            ? string.Format(MsgResources.MFAForUserXHasBeenRemoved, this.CurrentUser)
            : string.Format(MsgResources.AnErrorOccurredWhileRemovingXsMFA, this.CurrentUser));
    }
    
    private void OnAssignLicense(object sender, EventArgs args)
    {
        // The next free license is picked from licenseCache. If AssignLicense returns false,
        // nothing is shown and the list is not reloaded.
        var license = LicenseManager.GetNextLicenseAvailable(
            ApplicationManager.Descriptor.Product,
            this.licenseCache);
        
        if (license == null)
        {
            UIManager.ShowMessage(MsgResources.NoLicenseFound);
            return;
        }
        
        if (LicenseManager.AssignLicense(
                this.CurrentUser,
                license,
                ConnectionManager.DataSource))
        {
            this.RefreshUsers(true);
        }
    }

    private void OnUsersButtonRelease(object sender, ButtonReleaseEventArgs args)
    {
        // Only mouse button 3, the secondary button, opens the context menu, and only when a user
        // is selected.
        if (args.Event.Button != 3)
        {
            return;
        }

        if (this.CurrentUser == null)
        {
            return;
        }

        this.menuUsers.Popup();
    }

    #endregion
}
