/*
 * Shows the data source's users in a Gtk tree view and runs the user-management actions on the
 * selected rows: add, duplicate, edit, batch edit, delete, rename, password, license, MFA, SQL
 * login and reports. The constructor binds the builder widgets, then stacks a filter model over
 * the list store and a sort model over the filter. The tree view, its selection and its iters
 * therefore work in the sorted layer. RefreshUsers rebuilds the store from the security data
 * source and restores the earlier selection. Each selection change runs SetControlStates, which
 * sets button sensitivity and visibility and then snapshots them into the canPress flags that most
 * handlers check before acting.
 */
using Client.Helpers;
using Client.Windows;
using Client.Windows.Management.User;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Business.DataSources.SecuritySubDataSource;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.SmartGroup.Criteria;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;
using ServerUserType = Daldevel.RemoteDesktopManager.ServerUserType;
using SaveDataRowResult = Daldevel.RemoteDesktopManager.SaveDataRowResult;
using SaveUserElement = Daldevel.RemoteDesktopManager.SaveUserElement;
using UserType = Daldevel.RemoteDesktopManager.UserType;
using SecurityRoleDataSourceRight = Daldevel.RemoteDesktopManager.SecurityRoleDataSourceRight;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Management.User
{
    /// <summary>
    /// User-management page whose rows are built by RefreshUsers and whose buttons are driven by
    /// SetControlStates and the event handlers below.
    /// </summary>
    public class UsersView : SecurityManagementView
    {
        /// <summary>
        /// Column indices into storeUsers; they must match the argument order of AppendValues in
        /// RefreshUsers. Index 2 is the login name, 10 and 11 are the boolean settings and vault
        /// flags, and 12 holds the UserEntity itself.
        /// </summary>
        private const int MODEL_LOGIN_COLUMN_ID = 2;
        private const int MODEL_HAS_SPECIFIC_SETTINGS_COLUMN_ID = 10;
        private const int MODEL_HAS_USER_VAULT_COLUMN_ID = 11;
        private const int MODEL_ITEM_COLUMN_ID = 12;

        #region #Builder

        /// <summary>
        /// Widget fields stay null until builder.Autoconnect runs in the constructor, so no member
        /// may touch them before that call.
        /// </summary>
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly Button butAddUser;
        [Builder.Object] private readonly Button butDuplicateUser;
        [Builder.Object] private readonly Button butEditUser;
        [Builder.Object] private readonly Button butBatchEditUser;
        [Builder.Object] private readonly Button butDeleteUser;
        [Builder.Object] private readonly Button butRenameLogin;
        [Builder.Object] private readonly Button butChangePassword;
        [Builder.Object] private readonly Button butCopyEmailToLoginEmail;
        [Builder.Object] private readonly Button butFixSqlLogin;
        [Builder.Object] private readonly Button butUserActivityReport;
        [Builder.Object] private readonly Button butSQLPermissions;
        [Builder.Object] private readonly Button butRefreshUser;
        [Builder.Object] private readonly Button butRemoveMFA;
        [Builder.Object] private readonly Button butAssignLicense;
        [Builder.Object] private readonly TreeView tvUserList;
        /// <summary>
        /// Its child model is storeUsers; SelectUser reads the store through iters converted down
        /// from this filter.
        /// </summary>
        [Builder.Object] private readonly TreeModelFilter filteredModel;
        [Builder.Object] private readonly ListStore storeUsers;
        [Builder.Object] private readonly Menu menuUsers;

        #endregion

        /// <summary>
        /// Sorted layer over filteredModel. Because it is the tree view's model, every selection
        /// path and iter used in this class belongs to it and not to the store.
        /// </summary>
        private readonly TreeModelSort sortedModel;
        /// <summary>
        /// Backing field for CurrentLoggedUser, filled lazily on first read.
        /// </summary>
        private UserEntity currentLoggedUser;

        /// <summary>
        /// Public entry point; it creates a fresh builder and hands it to the private constructor
        /// that does the wiring.
        /// </summary>
        public UsersView(BaseConnectionDataSource dataSource) : this(dataSource,
            Helpers.BuilderHelper.CreateBuilder())
        {

	}

        /// <summary>
        /// Maps each user flagged IsPrimaryLinkedAccountID to the user whose ID equals its
        /// LinkedAccountID. It is cleared and rebuilt on every full reload in RefreshUsers and is
        /// read only to fill the parent-name column.
        /// </summary>
        private readonly Dictionary<UserEntity, UserEntity> linkedAccounts = new Dictionary<UserEntity, UserEntity>();

        /// <summary>
        /// Snapshot of the engine's licenses taken once in the constructor. It drives the license
        /// icon, the Assign License button and the license lookup, and RefreshUsers does not reload
        /// it.
        /// </summary>
        private readonly SortableBindingList<DataSourceLicense> licenseCache = new SortableBindingList<DataSourceLicense>();

        /// <summary>
        /// Order matters here: widgets are bound before translation, DataSource is set before
        /// anything reads it, and the models are stacked before the first RefreshUsers fills and
        /// selects rows.
        /// </summary>
        private UsersView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("UsersView"))
        {
            // Binds the Builder.Object fields and connects the signal handlers named in the
            // builder definition to the On… methods below.
            builder.Autoconnect(this);
            this.Translate();
            this.menuUsers.Translate();
            // Adds export entries to the context menu that OnUsersButtonRelease shows.
            TreeViewExportHelper.AddTreeViewExportMenus(this.menuUsers, this.tvUserList);
            this.DataSource = dataSource;

            // Rows whose hidden column holds no UserEntity are hidden. Other rows are shown when
            // IsMatchingFilter accepts the current search text, which is re-evaluated each time
            // FilterUsers calls Refilter.
            this.filteredModel.VisibleFunc = (model, iter) =>
            {
                var filter = this.txtSearch.Text;
                var user = model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as UserEntity;
                if (user == null)
                {
                    return false;
                }

                return user.IsMatchingFilter(filter);
            };
            this.sortedModel = new TreeModelSort(this.filteredModel);
            this.tvUserList.Model = this.sortedModel;
            // The literal 2 is the login-name column (MODEL_LOGIN_COLUMN_ID), so the list starts
            // sorted by login, A to Z.
            sortedModel.SetSortColumnId(2, SortType.Ascending);

            // Custom comparer for the boolean settings column. It compares user2 against user1
            // with bool.CompareTo, where false sorts before true. Example: user1 true and user2
            // false gives false.CompareTo(true) = -1, so flagged users come first in ascending
            // order. A null user1 counts as false, and a null user2 returns -1.
            sortedModel.SetSortFunc(MODEL_HAS_SPECIFIC_SETTINGS_COLUMN_ID, (model, iter1, iter2) =>
            {
                var user1 = model.GetValue(iter1, MODEL_ITEM_COLUMN_ID) as UserEntity;
                var user2 = model.GetValue(iter2, MODEL_ITEM_COLUMN_ID) as UserEntity;
                if (user2 == null)
                {
                    return -1;
                }

                return user2.UserAccount.HasSpecificSettings.CompareTo(user1?.UserAccount.HasSpecificSettings ?? false);
            });

            // Same comparison as the settings column, applied to HasPrivateVault, so users with a
            // private vault come first in ascending order.
            sortedModel.SetSortFunc(MODEL_HAS_USER_VAULT_COLUMN_ID, (model, iter1, iter2) =>
            {
                var user1 = model.GetValue(iter1, MODEL_ITEM_COLUMN_ID) as UserEntity;
                var user2 = model.GetValue(iter2, MODEL_ITEM_COLUMN_ID) as UserEntity;
                if (user2 == null)
                {
                    return -1;
                }

                return user2.UserAccount.HasPrivateVault.CompareTo(user1?.UserAccount.HasPrivateVault ?? false);
            });

            this.licenseCache.AddRange(this.DataSource.Engine.Licenses);

            // With nothing selected yet, RefreshUsers selects the first row itself. The extra
            // SelectFirstUser call still runs when RefreshUsers returns early for lack of user
            // access.
            this.RefreshUsers(true);
            this.SelectFirstUser();
        }

        /// <summary>
        /// Last array loaded from Security.GetUsers; it stays null until a reload happens with user
        /// access.
        /// </summary>
        public UserEntity[] Users { get; private set; }

        /// <summary>
        /// True only for one selected user whose server type is known (not assumed) and is either
        /// Internal or a database user without integrated security. Users authenticated elsewhere
        /// keep their login name.
        /// </summary>
        private bool CanRenameCurrentUser
        {
            get
            {
                UserEntity user = this.CurrentUser;
                return user != null && !user.UserSecurity.IsServerUserTypeAssumed &&
                       (user.UserSecurity.ServerUserType == ServerUserType.Internal ||
                       (user.UserSecurity.ServerUserType == ServerUserType.DatabaseUser &&
                        !user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity));
            }
        }

        /// <summary>
        /// First entry of CurrentUsers, in the order GetSelectedRows returns the paths; null when
        /// nothing resolves.
        /// </summary>
        private UserEntity CurrentUser
        {
            get
            {
                var users = this.CurrentUsers;
                return users.IsEmpty() ? null : users[0];
            }
        }

        /// <summary>
        /// Maps the selected paths of the sorted model to their entities. Paths that fail to
        /// resolve, or rows without an entity, are skipped, so the array can be shorter than the
        /// selected row count.
        /// </summary>
        private UserEntity[] CurrentUsers
        {
            get
            {
                var paths = this.tvUserList.Selection.GetSelectedRows();
                if (paths.IsEmpty())
                {
                    return new UserEntity[0];
                }

                var entities = new List<UserEntity>();
                foreach (var path in paths)
                {
                    if (this.tvUserList.Model.GetIter(out var iter, path))
                    {
                        var entity = this.tvUserList.Model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as UserEntity;
                        if (entity != null)
                        {
                            entities.Add(entity);
                        }
                    }
                }

                return entities.ToArray();
            }
        }

        /// <summary>
        /// Cached once non-null and never reset within this view. If Context.User.UserEntity is
        /// null, the next read tries again.
        /// </summary>
        private UserEntity CurrentLoggedUser
        {
            get
            {
                if (this.currentLoggedUser == null)
                {
                    this.currentLoggedUser = this.DataSource.Context.User.UserEntity;
                }

                return this.currentLoggedUser;
            }
        }

        /// <summary>
        /// True when at least one selected user passes CanFixSqlLogin. It controls only the
        /// button's visibility, and OnFixSqlLogin filters the selection again with the same test.
        /// </summary>
        private bool FixSqlLoginVisible
        {
            get
            {
                var users = this.CurrentUsers;
                if (users.IsNullOrEmpty())
                {
                    return false;
                }

                return users.Any(this.CanFixSqlLogin);
            }
        }

        /// <summary>
        /// Requires the role's User right and that user management is not served by the web UI.
        /// When false, RefreshUsers leaves the list as it is.
        /// </summary>
        private bool HasUserAccess => this.DataSource.Engine.Role.HasAccess(SecurityRoleDataSourceRight.User) &&
                                      !DataSourceManager.IsWebUISupported(Daldevel.RemoteDesktopManager.SecurityManagementOpenMode.User);

        /// <summary>
        /// Refuses when the user limit is reached or the subscription has expired. Otherwise it
        /// builds a new user from the first user template, or from a copy of userToDuplicate, then
        /// runs the edit dialog and save.
        /// </summary>
        private void AddUser(UserEntity userToDuplicate = null)
        {
            if (this.DataSource.Security.IsMaximumUserReached)
            {
                UIManager.ShowMessage(MsgResources.YouHaveReachedTheMaximumUserCount);
                return;
            }

            if (this.DataSource.IsExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            var user = UserEntity.Create();
            if (userToDuplicate == null)
            {
                var template = this.DataSource.Security.GetUserTemplates().FirstOrDefault() ?? new UserInfoTemplate();
                this.DataSource.Context.User.ApplyTemplate(user, template);
            }
            else
            {
                // The entity created above is replaced here, so a duplicate gets no template
                // applied.
                user = DuplicateUser(userToDuplicate);
            }

            // Each failed save shows an error through ProcessSaveUser and reopens a new dialog on
            // the same user object, so the values already entered stay. Cancelling returns at once
            // and skips the final refresh.
            var saveDataRowResult = SaveDataRowResult.Failed;
            while (saveDataRowResult == SaveDataRowResult.Failed)
            {
                var window = new UserInfoWindow(user, true, this.DataSource);
                try
                {
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    // Licenses are auto-assigned before every save attempt, including retries.
                    this.DataSource.Context.User.AutoAssignLicensesToUser(user);
                    // Unlike editing, this passes false as the second argument along with the
                    // dialog's password and SQL-login choices.
                    saveDataRowResult = this.DataSource.Context.User.SaveUser(user, false, window.Password, new SaveUserInfoAdvancedCustomData(window.CreateSQLServerLogin, window.IntegratedSecurity), SaveUserElement.All);
                    this.ProcessSaveUser(user, saveDataRowResult);
                }
                finally
                {
                    // The dialog is disposed on every iteration, whether the save succeeded,
                    // failed or was cancelled.
                    window.Dispose();
                }
            }

            this.RefreshUsers(true);
        }

        /// <summary>
        /// Builds a CustomSecurity (a clone of the template's, or a new one) and raises permissions
        /// by user type. Power sets add, delete and edit on the user and CanMove on the custom
        /// security, Administrator sets the admin flag, and Normal changes nothing.
        /// </summary>
        private void ApplyTemplate(ref UserEntity user, UserInfoTemplate template)
        {
            var security = new CustomSecurity();
            if (template.CustomSecurity != null)
            {
                security = template.CustomSecurity.Clone();
            }

            switch (template.UserType)
            {
                case UserType.Power:
                {
                    user.UserSecurity.CanAdd = true;
                    user.UserSecurity.CanDelete = true;
                    user.UserSecurity.CanEdit = true;
                    security.CanMove = true;
                    break;
                }
                case UserType.Administrator:
                {
                    user.UserSecurity.IsAdministrator = true;
                    break;
                }
                case UserType.Normal:
                    break;
            }

            // Serialized after the switch so the CanMove change made for Power users is part of
            // the stored XML.
            user.UserSecurity.CustomSecurity = security.ToXml();
            user.UserSecurity.HasUserVaultAccess = template.HasUserVaultAccess;

            if (template.UserDefaultVaultIDs != null)
            {
                var vaultIds = new List<RepositoryEntity>();
                foreach (var defaultVaultID in template.UserDefaultVaultIDs)
                {
                    // Each template vault ID is matched against the loaded repositories. An
                    // unknown ID adds nothing, and a repeated ID adds the repository again.
                    vaultIds.AddRange(this.DataSource.Context.Repositories.Where(r => r.ID == defaultVaultID));
                }
                user.UserSecurity.SaveRepositories(vaultIds.ToArray());
            }
        }

        /// <summary>
        /// A user qualifies only when known (not assumed) to be a DatabaseUser or Azure user and a
        /// logged-in user is available.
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

            if (user.UserSecurity.ServerUserType != ServerUserType.DatabaseUser &&
                user.UserSecurity.ServerUserType != ServerUserType.Azure)
            {
                return false;
            }

            var loggedUser = this.CurrentLoggedUser;
            if (loggedUser == null)
            {
                return false;
            }

            // A logged-in user who is a contained database user may fix only contained users; any
            // other logged-in user may fix any qualifying user. Example: logged contained and
            // target not contained gives false || false = false.
            return !loggedUser.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser ||
                   user.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser;
        }

        /// <summary>
        /// Copies roles, role groups, permission flags, authentication and user type, custom
        /// security, access flags and repositories. The login name and account details are not
        /// copied and keep whatever UserEntity.Create gives them.
        /// </summary>
        private UserEntity DuplicateUser(UserEntity userToDuplicate)
        {
            var user = UserEntity.Create();
            user.Roles = userToDuplicate.Roles;
            user.RoleGroups = userToDuplicate.RoleGroups;
            // User security
            user.UserSecurity.IsAdministrator = userToDuplicate.UserSecurity.IsAdministrator;
            user.UserSecurity.CanAdd = userToDuplicate.UserSecurity.CanAdd;
            user.UserSecurity.CanDelete = userToDuplicate.UserSecurity.CanDelete;
            user.UserSecurity.CanEdit = userToDuplicate.UserSecurity.CanEdit;
            user.UserSecurity.AuthenticationType = userToDuplicate.UserSecurity.AuthenticationType;
            user.UserSecurity.UserType = userToDuplicate.UserSecurity.UserType;
            user.UserSecurity.CustomSecurity = userToDuplicate.UserSecurity.CustomSecurity;
            user.UserSecurity.HasAccessCli = userToDuplicate.UserSecurity.HasAccessCli;
            user.UserSecurity.HasAccessLauncher = userToDuplicate.UserSecurity.HasAccessLauncher;
            user.UserSecurity.HasAccessRDM = userToDuplicate.UserSecurity.HasAccessRDM;
            user.UserSecurity.HasAccessWeb = userToDuplicate.UserSecurity.HasAccessWeb;
            user.UserSecurity.HasAccessWebLogin = userToDuplicate.UserSecurity.HasAccessWebLogin;
            user.UserSecurity.Repositories = userToDuplicate.UserSecurity.Repositories;
            return user;
        }

        /// <summary>
        /// After refiltering, the selected row may be hidden and so deselected. In that case the
        /// first visible row is selected, which keeps the buttons tied to a row.
        /// </summary>
        private void FilterUsers()
        {
            this.filteredModel.Refilter();

            if (!this.IsUserSelected())
            {
                this.SelectFirstUser();
            }
        }

        private bool IsUserSelected()
        {
            return this.tvUserList.Selection.CountSelectedRows() > 0;
        }

        /// <summary>
        /// Only Failed, Added and Edited are handled. Any other result passes silently, without a
        /// message or a log entry.
        /// </summary>
        private void ProcessSaveUser(UserEntity user, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Failed:
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
                    break;
                }
                case SaveDataRowResult.Added:
                {
                    LogManager.LogUserAdded(user);
                    break;
                }
                case SaveDataRowResult.Edited:
                {
                    LogManager.LogUserEdited(user);
                    break;
                }
            }
        }

        /// <summary>
        /// forceRefresh true resets the connection cache and reloads. Both false reloads without
        /// resetting. forceRefresh false with useCache true skips the reload and only reselects and
        /// raises OnRefreshNeeded.
        /// </summary>
        public void RefreshUsers(bool forceRefresh, bool useCache = false)
        {
            if (!this.HasUserAccess)
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            // Read before the store is cleared, because clearing drops the selection.
            var currentUser = this.CurrentUser;
            
            if (forceRefresh || !useCache)
            {
                this.storeUsers.Clear();
                // Must be cleared before IntializeLinkedUsers, because Dictionary.Add throws on a
                // key that is already present.
                this.linkedAccounts.Clear();
                this.Users = this.DataSource.Security.GetUsers();
                this.IntializeLinkedUsers(this.Users);
                foreach (var user in this.Users)
                {
                    // A primary linked account finds its target directly. Failing that, the
                    // fallback finds a pair whose value is this user and takes its key. Example:
                    // if A is primary and links to P, A's row shows P's name and P's row shows A's
                    // name.
                    this.linkedAccounts.TryGetValue(user, out var parentUser);
                    if (parentUser == null)
                    {
                        parentUser = this.linkedAccounts.FirstOrDefault(
                            pair => pair.Key == user || pair.Value == user).Key;
                    }
                    // Unlinked users get an empty parent name rather than null.
                    var parentUserName = parentUser == null ? string.Empty : parentUser.UserSecurity.Name;
                    // The license icon appears only when the user is licensed for this product
                    // according to licenseCache; otherwise the cell's pixbuf is null.
                    storeUsers.AppendValues(user.SmallImage.ToPixbuf(),
                        LicenseManager.IsUserlicensed(user, ApplicationManager.Descriptor.Product,
                            this.licenseCache) ? (SvgNames.RegisterVersion.GetSvgSmallImage()).ToPixbuf() : null,
                        user.UserSecurity.Name,
                        user.UserAccount.FullName,
                        user.UserAccount.Email,
                        user.UserSecurity.ServerUserTypeString,
                        user.UserSecurity.UserTypeString,
                        user.GetRepositoryNames(),
                        user.GetUserRoleNames(),
                        user.UserProfile.Department,
                        user.UserAccount.HasSpecificSettings,
                        user.UserAccount.HasPrivateVault,
                        user, // Hidden column
                        parentUserName);
                }
            }


            // The reload created new entity objects, so the earlier user is found again by ID
            // rather than by reference.
            if (currentUser != null)
            {
                this.SelectUser(currentUser);
            }
            else
            {
                this.SelectFirstUser();
            }

            this.OnRefreshNeeded();
        }

        /// <summary>
        /// Adds an entry only when the linked ID matches a loaded user. Links to users missing from
        /// the array are skipped.
        /// </summary>
        private void IntializeLinkedUsers(UserEntity[] users)
        {
            foreach (var user in users.Where(u => u.UserSecurity.IsPrimaryLinkedAccountID))
            {
                var parentUser = users.FirstOrDefault(u => u.ID == user.UserSecurity.LinkedAccountID);
                if (parentUser != null)
                {
                    this.linkedAccounts.Add(user, parentUser);
                }
            }
        }

        /// <summary>
        /// Walks only the rows the filter shows, stopping at the first user with a matching ID by
        /// returning true. If the target is filtered out, nothing is selected.
        /// </summary>
        private void SelectUser(UserEntity userToSelect)
        {
            if (userToSelect == null)
            {
                return;
            }

            this.filteredModel.Foreach((model, path, iter) =>
            {
                // Store-level iter, used to read the entity from storeUsers.
                Gtk.TreeIter filteredIter = filteredModel.ConvertIterToChildIter(iter);
                Gtk.TreeIter sortedIter = new Gtk.TreeIter();
                // The sorted model's child is filteredModel, so the filter iter converts straight
                // to the sorted iter that the selection needs.
                this.sortedModel.ConvertChildIterToIter(out sortedIter, iter);

                var user = this.storeUsers.GetValue(filteredIter, MODEL_ITEM_COLUMN_ID) as UserEntity;
                if (user == null)
                {
                    return false;
                }

                if (user.ID == userToSelect.ID)
                {
                    this.tvUserList.Selection.SelectIter(sortedIter);
                    this.tvUserList.ScrollToCell(sortedModel.GetPath(sortedIter), null, true, 0, 0);
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// The first row of the sorted model, which is the top of the list as displayed.
        /// </summary>
        private void SelectFirstUser()
        {
            if (this.tvUserList.Model.GetIterFirst(out var iter))
            {
                this.tvUserList.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Recomputes every button from the current selection. Admin users can be acted on only by
        /// an administrator, and delete also excludes the logged-in user's own account.
        /// </summary>
        private void SetControlStates()
        {
            var selectedUser = this.CurrentUser;
            var nbSelected = this.CurrentUsers.Length;

            this.butDeleteUser.Sensitive = selectedUser != null && nbSelected == 1 &&
                                           (this.DataSource.Engine.Context.IsAdministrator ||
                                            !selectedUser.UserSecurity.IsAdministrator) &&
                                           selectedUser.UserSecurity.ID != this.DataSource.Context.User.UserID;
            this.butEditUser.Sensitive = selectedUser != null && nbSelected == 1 &&
                                         (this.DataSource.Engine.Context.IsAdministrator ||
                                          !selectedUser.UserSecurity.IsAdministrator);

            // All() over an empty selection is true. With nothing selected the batch button is
            // sensitive but hidden, so its canPress flag stays false.
            var canEditAll = this.CurrentUsers.All(c => this.DataSource.Engine.Context.IsAdministrator || !c.UserSecurity.IsAdministrator);
            this.butBatchEditUser.Visible = nbSelected > 1;
            this.butBatchEditUser.Sensitive = canEditAll;

            // Needs rename support in the data source, exactly one selected row and
            // CanRenameCurrentUser, plus the same admin rule.
            this.butRenameLogin.Sensitive = this.DataSource.Security.IsUserRenameSupported && nbSelected == 1 &&
                                            this.CanRenameCurrentUser &&
                                            (this.DataSource.Engine.Context.IsAdministrator ||
                                             (selectedUser != null && !selectedUser.UserSecurity.IsAdministrator));
            butCopyEmailToLoginEmail.Visible = this.DataSource.Security.IsLoginEmailSupported;
            // Applies only to users whose server type is Email.
            this.butCopyEmailToLoginEmail.Sensitive = nbSelected == 1 && selectedUser != null &&
                                                      selectedUser.UserSecurity.ServerUserType ==
                                                      ServerUserType.Email &&
                                                      (this.DataSource.Engine.Context.IsAdministrator ||
                                                       !selectedUser.UserSecurity.IsAdministrator);
            // Visibility depends only on the first selected user not being Internal, not on how
            // many rows are selected.
            this.butSQLPermissions.Visible = this.DataSource.Security.IsSQLPermissionsForUserSupported &&
                                             selectedUser != null && selectedUser.UserSecurity.ServerUserType !=
                                             ServerUserType.Internal;
            this.butChangePassword.Visible = this.DataSource.Context.IsChangePasswordAllowed;
            // Same rule as CanRenameCurrentUser, and in addition the database login named "sa"
            // (any case) is excluded.
            this.butChangePassword.Sensitive = selectedUser != null && nbSelected == 1 &&
                                               !selectedUser.UserSecurity.IsServerUserTypeAssumed &&
                                               (selectedUser.UserSecurity.ServerUserType ==
                                                ServerUserType.Internal //Internal
                                                ||
                                                (selectedUser.UserSecurity.ServerUserType ==
                                                 ServerUserType.DatabaseUser &&
                                                 !selectedUser.UserSecurity.GetCustomSecurityObject().IntegratedSecurity
                                                 && !selectedUser.UserSecurity.Name.Equals("sa",
                                                     StringComparison.OrdinalIgnoreCase))
                                               )
                                               && (this.DataSource.Engine.Context.IsAdministrator ||
                                                   !selectedUser.UserSecurity.IsAdministrator);

            // The chained assignment gives all three buttons the same single-selection state.
            this.butRemoveMFA.Sensitive =
                this.butDuplicateUser.Sensitive = this.butUserActivityReport.Sensitive = nbSelected == 1 && selectedUser != null;

            this.butAssignLicense.Sensitive = nbSelected == 1 && selectedUser != null && !LicenseManager.IsUserlicensed(selectedUser, ApplicationManager.Descriptor.Product, this.licenseCache);

            // Only visibility is set here; the button's sensitivity is left as it is.
            this.butFixSqlLogin.Visible = this.FixSqlLoginVisible;

            // Must run last, so the snapshot sees every Sensitive and Visible change made above.
            this.SetTrueStatesValues();
        }

        #region Save true states

        /// <summary>
        /// Snapshots of Sensitive &amp;&amp; Visible per button, and all start false. Handlers test
        /// these instead of the widgets, so paths such as row activation respect the button state
        /// from the last SetControlStates.
        /// </summary>
        bool canPressAddUser;
        bool canPressDuplicateUser;
        bool canPressEditUser;
        bool canPressBatchEditUser;
        bool canPressDeleteUser;
        bool canPressRenameLogin;
        bool canPressChangePassword;
        bool canPressCopyEmailToLoginEmail;
        bool canPressFixSqlLogin;
        bool canPressUserActivityReport;
        bool canPressSQLPermissions;
        bool canPressRefreshUser;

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

        #endregion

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
                // Duplicates the first selected user.
                this.AddUser(this.CurrentUser);
            }
        }

        private void OnEditUser(object sender, EventArgs args)
        {
            if (this.canPressEditUser)
            {
                var user = this.CurrentUser;
                if (user == null)
                {
                    return;
                }

                // The dialog edits a clone, so cancelling leaves the listed entity unchanged.
                // Cancel also skips the refresh below.
                user = (UserEntity)user.Clone();
                var window = new UserInfoWindow(user, false, this.DataSource);
                try
                {
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    // Passes true with a null password, unlike the add path, which supplies the
                    // dialog's password.
                    SaveDataRowResult saveDataRowResult = this.DataSource.Context.User.SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(window.CreateSQLServerLogin, window.IntegratedSecurity), SaveUserElement.All);
                    this.ProcessSaveUser(user, saveDataRowResult);
                }
                finally
                {
                    window.Dispose();
                }

                this.RefreshUsers(true);
            }
        }

        private void OnBatchEditUsers(object sender, EventArgs args)
        {
            if (this.canPressBatchEditUser)
            {
                var users = this.CurrentUsers;
                if (users.Length == 0)
                {
                    return;
                }
                var window = new UserInfoBatchEditWindow(users, this.DataSource);
                try
                {
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    using (new UserSaveFailedCommandsDisabler())
                    {
                        window.ChangedUsers.ForEach(userInfo =>
                   {
                       // The admin rule is checked again per changed user. A non-administrator's
                       // changes to admin users are skipped without a message.
                       if (this.DataSource.Engine.Context.IsAdministrator || !userInfo.UserSecurity.IsAdministrator)
                       {
                           // Batch saves always pass false for both the SQL-login and
                           // integrated-security options.
                           SaveDataRowResult saveDataRowResult = this.DataSource.Context.User.SaveUser(userInfo, true, null, new SaveUserInfoAdvancedCustomData(false, false), SaveUserElement.All);
                           this.ProcessSaveUser(userInfo, saveDataRowResult);
                       }
                   });
                    }
                }
                finally
                {
                    window.Dispose();
                }

                this.RefreshUsers(true);
            }
        }

        private void OnDeleteUser(object sender, EventArgs args)
        {
            if (this.canPressDeleteUser)
            {
                if (this.CurrentUser == null)
                {
                    return;
                }

                // Deletion goes through the offboarding flow, and the list reloads afterwards
                // whatever that flow did.
                OffBoardingManager.StartOffboarding(this.DataSource.Engine, this.CurrentUser);

                this.RefreshUsers(true);
            }
        }

        private void OnRenameLogin(object sender, EventArgs args)
        {
            if (this.canPressRenameLogin)
            {
                var user = this.CurrentUser;
                var oldName = user.UserSecurity.Name;
                var window = new NewNameWindow
                {
                    HeaderTitle = UIResources.gbRenameUser,
                    HeaderImage = (ImageResources.RibbonRenameLarge).ToPixbuf(),
                    Label = UIResources.lblNewName + ":",
                    OldName = oldName
                };
                try
                {
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    // The name is written to the listed entity first and restored if
                    // UpdateUserName reports failure in Item1 of its result.
                    user.UserSecurity.Name = window.NewName;
                    if (!(this.DataSource.Security.UpdateUserName(user).Item1))
                    {
                        user.UserSecurity.Name = oldName;
                        UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredUnableToUpdateTheUserName);
                    }
                }
                finally
                {
                    window.Dispose();
                }

                this.RefreshUsers(true);
            }
        }

        private void OnChangePassword(object sender, EventArgs args)
        {
            if (this.canPressChangePassword)
            {
                // The dialog is told whether the target is an Internal user.
                var window = new ResetPasswordWindow(this.CurrentUser.UserSecurity.ServerUserType == ServerUserType.Internal)
                {
                    HeaderTitle = UIResources.gbResetPassword,
                    HeaderImage = ImageResources.RibbonChangePasswordLarge,
                };
                try
                {
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    // A failed reset shows an error, but the list reloads either way.
                    if (!this.DataSource.Security.ResetPassword(this.CurrentUser, window.NewPassword))
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToChangeTheUserPassword);
                    }
                }
                finally
                {
                    window.Dispose();
                }

                this.RefreshUsers(true);
            }
        }

        private void OnCopyEmailToLogin(object sender, EventArgs args)
        {
            if (this.canPressCopyEmailToLoginEmail)
            {
                var user = this.CurrentUser;
                if (user == null)
                {
                    return;
                }

                // Copies the account email into the login email on the listed entity and saves it
                // through Security.SaveUser.
                user.UserSecurity.LoginEmail = user.UserAccount.Email;
                SaveDataRowResult saveDataRowResult = this.DataSource.Security.SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(false, false), SaveUserElement.All);
                this.ProcessSaveUser(user, saveDataRowResult);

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

                var users = this.CurrentUsers;
                if (users.IsNullOrEmpty())
                {
                    return;
                }

                // Only users passing CanFixSqlLogin are fixed. Example: with three selected and
                // two qualifying, the progress indicator shows; with one qualifying, it does not.
                users = users.Where(this.CanFixSqlLogin).ToArray();

                if (users.Length > 1)
                {
                    UIManager.ShowWaitProgress("Fixing SQL logins...");
                }

                try
                {
                    foreach (var user in users)
                    {
                        this.DataSource.Security.FixSqlLogin(user, false);
                    }
                }
                finally
                {
                    // Hidden in finally, so an exception during a fix does not leave it on screen.
                    // In that case the Done message below is not shown.
                    if (users.Length > 1)
                    {
                        UIManager.HideWaitProgress();
                    }
                }

                UIManager.ShowMessage(MsgResources.Done);
            }
        }

        private void OnUserActivityReport(object sender, EventArgs args)
        {
            if (this.canPressUserActivityReport)
            {
                // Runs the activity report for the first selected user's login name and full name.
                new UserActivityReportDescriptor { LoggedUserName = this.CurrentUser.UserSecurity.Name, FullName = this.CurrentUser.UserAccount.FullName }.Execute();
            }
        }

        private void OnSqlPermissionReport(object sender, EventArgs args)
        {
            if (this.canPressSQLPermissions)
            {
                new SQLPermissionReportDescriptor { UserName = this.CurrentUser.UserSecurity.Name, FullName = this.CurrentUser.UserAccount.FullName }.Execute();
            }
        }

        private void OnRefreshUser(object sender, EventArgs args)
        {
            if (this.canPressRefreshUser)
            {
                this.RefreshUsers(true);
                // FilterUsers reapplies the search text to the reloaded rows and selects the first
                // row if the selection was lost.
                this.FilterUsers();
            }
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Double-clicking a row goes through the edit handler, so the same canPressEditUser
            // check applies.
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

        /// <summary>
        /// Unlike most handlers, this one checks no canPress flag. It needs a selected user and a
        /// Yes answer, then reports success or failure of ResetMFA.
        /// </summary>
        private void OnRemoveMFA(object sender, EventArgs args)
        {
            if (this.CurrentUser == null)
            {
                return;
            }

            if (UIManager.ShowYesNoWarningMessage(string.Format(MsgResources.AreYouSureYouWantToRemoveMFAFromUserX, this.CurrentUser)) != DialogResult.Yes)
            {
                return;
            }

            UIManager.ShowMessage(this.DataSource.Security.ResetMFA(this.CurrentUser) ? string.Format(MsgResources.MFAForUserXHasBeenRemoved, this.CurrentUser) : string.Format(MsgResources.AnErrorOccurredWhileRemovingXsMFA, this.CurrentUser));
        }

        private void OnAssignLicense(object sender, EventArgs args)
        {
            // Takes the next free license for this product from licenseCache.
            var available = LicenseManager.GetNextLicenseAvailable(ApplicationManager.Descriptor.Product, this.licenseCache);
            if (available == null)
            {
                UIManager.ShowMessage(MsgResources.NoLicenseFound);
                return;
            }

            // Uses ConnectionManager.DataSource rather than this view's DataSource, and reloads
            // the list only when the assignment succeeds.
            if (LicenseManager.AssignLicense(this.CurrentUser, available, ConnectionManager.DataSource))
            {
                this.RefreshUsers(true);
            }
        }

        /// <summary>
        /// Opens the context menu only on a secondary-button (button 3) release and only while a
        /// user is selected.
        /// </summary>
        private void OnUsersButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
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
    }
}
