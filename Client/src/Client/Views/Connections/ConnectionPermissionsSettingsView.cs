/*
 * Shows and edits a connection's security-role override and its per-right permission editors, plus
 * data-source-level role permissions when the connection is the root. The constructor's order
 * matters: it fills the override combo, computes access and the executable-entry flag, builds
 * every editor in LoadViews, caches which controls can be used in SetTrueStatesValues, then sets
 * sensitivity in SetControlStates. Changing the combo refreshes access and the custom-mode flag,
 * and the batch-grant dialog switches the combo to Custom before it applies rights to roles. On
 * save, override and editor values are written only when the combo could be used, and the password
 * and sensitive-data rights are gated by the same reveal checks used for display.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Client.Utils;
using Client.Windows;
using Gtk;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;

namespace Client.Views.Connections
{
    public class ConnectionPermissionsSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Carries the result of the batch-grant dialog; both arrays stay null when the dialog is
        /// not confirmed, which makes ApplyBatchPermissionEdit return early.
        /// </summary>
        private class BatchPermissionEdit
        {
            public SecurityRoleRight[] Rights { get; set; }
            public string[] Roles { get; set; }
        }

        [Builder.Object] private ComboBox cbSecurityRole;
        [Builder.Object] private Button butBatchGrantPermission;
        [Builder.Object] private Frame frameRoot;
        [Builder.Object] private Frame frameInheritedPermissions;
        [Builder.Object] private Box generalBox;
        [Builder.Object] private Box securityBox;
        [Builder.Object] private Box attachmentsBox;
        [Builder.Object] private Box handbookBox;
        [Builder.Object] private Box moreBox;
        [Builder.Object] private Box rootBox;
        [Builder.Object] private Notebook notebookRole;
        [Builder.Object] private ListStore securityRoleStore;
        
        private readonly bool isNew;
        private readonly bool isRoot;
        private readonly bool isGroup;
        private readonly ConnectionType connectionType;
        private readonly ConnectionEditMethod connectionEditMethod;
        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Holds one editor per connection-level right in the order LoadViews builds them, tab by
        /// tab; hidden editors are still listed and still saved.
        /// </summary>
        private readonly List<PermissionsEditorView> permissionEditors = new List<PermissionsEditorView>();
        private readonly List<PermissionsDataSourceEditorView> dataSourcePermissionEditors = new List<PermissionsDataSourceEditorView>();
        /// <summary>
        /// Kept apart from the other editors so SetControlStates can re-evaluate their sensitivity
        /// against the reveal-password and sensitive-data checks.
        /// </summary>
        private PermissionsEditorView viewSensitiveView;
        private PermissionsEditorView viewPasswordView;
        /// <summary>
        /// The canPress flags cache whether a control was both sensitive and visible once the views
        /// were built, so that save and event logic ignore controls the user could not reach.
        /// </summary>
        private bool canPressSecurityRole;
        private bool canPressSecurityGroup;
        private bool canPressRoot;
        private bool canPressBatchGrantPermission;
        private bool canPressViewPassword;
        private bool canPressViewSensitive;
        /// <summary>
        /// True only when the user can edit security and the combo is on Custom; it is recomputed
        /// only in OnSecurityRoleChanged and is false until that first runs.
        /// </summary>
        private bool canEditPermission;
        private bool hasAccess;
        private bool isCustom;
        private bool isExecutableDataEntry;

        /// <summary>
        /// True for admins or vault owners, when the data source's security allows revealing this
        /// connection's password, or for an entry with no creator that was opened by an edit method
        /// other than New.
        /// </summary>
        private bool LoadedConnectionHasViewPassword => Engine.IsAdminOrVaultOwner ||
                                                        dataSource.Engine.Security.AllowRevealPassword(Connection, false) ||
                                                        (isNew && connectionEditMethod != ConnectionEditMethod.New);

        /// <summary>
        /// Same rule as LoadedConnectionHasViewPassword, but based on the role's ViewSensitiveData
        /// access instead of the reveal-password check.
        /// </summary>
        private bool LoadedConnectionHasViewSensitive =>
            Engine.IsAdminOrVaultOwner ||
            Engine.Role.HasAccess(Connection, SecurityRoleRight.ViewSensitiveData) ||
            (isNew && connectionEditMethod != ConnectionEditMethod.New);

        /// <summary>
        /// Treats Default as inherited as well, so both Inherit and Default return true.
        /// </summary>
        private bool IsInheritedOverride
        {
            get
            {
                SecurityRoleOverride currentOverride = GetCurrentOverride();

                return currentOverride == SecurityRoleOverride.Inherit ||
                       currentOverride == SecurityRoleOverride.Default;
            }
        }

        #region constructor
		public ConnectionPermissionsSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMethod connectionEditMethod, bool isNew) : base(engine, connection)
        {
            this.connectionType = Connection.ConnectionType;
            this.connectionEditMethod = connectionEditMethod;
            this.dataSource = Engine.DataSource;
            this.isRoot = Connection.ConnectionType == ConnectionType.Root;
            this.isGroup = Connection.ConnectionType == ConnectionType.Group;
            // Whether the entry is new comes from an empty CreatedBy, and it must be set before
            // LoadSettings, because the LoadedConnectionHas checks read it.
            this.isNew = string.IsNullOrEmpty(connection.CreatedBy);

            // Fills the combo first, since GetCurrentOverride and every later step read its active
            // row.
            LoadSettings(connection);
            hasAccess = Engine.Role.CanEditSecurity(connection);
            isExecutableDataEntry = (Connection != null && (Connection.DataEntry.HasType(DataEntryConnectionType.Executable)
                || Connection.DataEntry.HasType(DataEntryConnectionType.OfflineDataEntry)
                || Connection.DataEntry.HasType(DataEntryConnectionType.TeleportOffline)));

            // Hides the permission tabs when the stored override applies recursively, because no
            // per-right values are edited in that mode.
            notebookRole.Visible = GetCurrentOverride() != SecurityRoleOverride.InheritRecursively &&
                                   !(GetCurrentOverride() == SecurityRoleOverride.IgnoreRecursively);
            cbSecurityRole.Sensitive = hasAccess;
            butBatchGrantPermission.Sensitive = hasAccess;

            LoadViews();
            // Runs after LoadViews, because frameRoot.Visible is only decided there.
            SetTrueStatesValues();
            SetControlStates();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// To save the information in the local object to save to parameter
        /// </summary>
        /// <param name="connectionToSave"></param>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The override and the per-right values are written only when the combo was usable at
            // load, so a read-only view leaves the target's security untouched.
            if (canPressSecurityRole)
            {
                connectionToSave.Security.RoleOverride = GetCurrentOverride();

                foreach(var permissionEditor in permissionEditors)
                {
                    // The password and sensitive-data rights are saved only when custom editing is
                    // allowed and the user may see that data; every other right is always saved.
                    if (((permissionEditor.RoleRight != SecurityRoleRight.ChangePassword) || (canEditPermission && LoadedConnectionHasViewPassword)) 
                        && ((permissionEditor.RoleRight != SecurityRoleRight.ViewSensitiveData) || (canEditPermission && LoadedConnectionHasViewSensitive)))
                    {
                        permissionEditor.SavePermissionFromControls(connectionToSave);
                    }
                }
            }

            if (canPressRoot)
            {
                // Stops at the first data-source editor whose Save fails and returns false, so the
                // editors after it are not saved.
                foreach (var editor in dataSourcePermissionEditors)
                {
                    if (!editor.Save())
                        return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Reset the current configuration
        /// </summary>
        public void Reset()
        {
            // Empties only the editor list, so later saves and batch edits find no
            // connection-level editors; the widgets stay in their boxes.
            permissionEditors.Clear();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Batch grants only make sense for a custom override, so the combo is first moved to the
        /// Custom row, and then each requested right is pushed to its editor for the chosen roles.
        /// </summary>
        private void ApplyBatchPermissionEdit(BatchPermissionEdit batch)
        {
            if (batch == null || batch.Rights.IsNullOrEmpty() || batch.Roles.IsNullOrEmpty())
            {
                return;
            }

            if (GetCurrentOverride() != SecurityRoleOverride.Custom)
            {
                // Scans the store's override column (column 1) row by row until it finds Custom;
                // if no row holds Custom, the selection is left as it is.
                if (securityRoleStore.GetIterFirst(out var iter))
                {
                    do
                    {
                        if ((SecurityRoleOverride) securityRoleStore.GetValue(iter, 1) ==
                            SecurityRoleOverride.Custom)
                        {
                            cbSecurityRole.SetActiveIter(iter);
                            break;
                        }
                    } while (securityRoleStore.IterNext(ref iter));
                }
            }

            foreach (var right in batch.Rights)
            {
                var editor = FindPermissionEditor(right);

                // Uses the same gate as SaveInConnection: with Rights {ChangePassword, Modify},
                // Modify is always applied, while ChangePassword is applied only if
                // canEditPermission and LoadedConnectionHasViewPassword are both true.
                if (((right != SecurityRoleRight.ChangePassword) || (canEditPermission && LoadedConnectionHasViewPassword))
                    && ((right != SecurityRoleRight.ViewSensitiveData) || (canEditPermission && LoadedConnectionHasViewSensitive)))
                {
                    // A right that has no editor in permissionEditors is skipped silently.
                    editor?.BatchEdit(batch.Roles);
                }
            }
        }

        private void LoadSettings(Connection connection)
        {
            // Ignore and Default are always offered, and InheritRecursively is added for the root
            // or when the stored override is not already recursive and the user lacks at least one
            // of the two reveal permissions.
            var overrides = new List<SecurityRoleOverride>(2) { SecurityRoleOverride.Ignore, SecurityRoleOverride.Default };

            bool allowIgnore = connection != null && connection.Security.RoleOverride != SecurityRoleOverride.InheritRecursively && (!LoadedConnectionHasViewPassword || !LoadedConnectionHasViewSensitive);
            if (isRoot || allowIgnore)
            {
                overrides.Add(SecurityRoleOverride.InheritRecursively);
            }

            // The predicate picks the connection's stored override as the active row.
            cbSecurityRole.PopulateLocalized(value => value == connection.Security.RoleOverride, overrides.ToArray());

            // The root gets the plain Inherit enum text when the data source does not support
            // system-settings permissions; everywhere else the first row is labelled with the
            // inherited-resource text.
            var currentTitle = !(ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false) && isRoot
                ? LocalizationManager.GetEnumText(SecurityRoleOverride.Inherit)
                : UIResources.lblInherited;

            // Column 0 holds the display text and column 1 the override value, so only the caption
            // of the first row changes.
            cbSecurityRole.Model.GetIterFirst(out var iter);
            cbSecurityRole.Model.SetValue(iter, 0, currentTitle);
        }

        private PermissionsEditorView FindPermissionEditor(SecurityRoleRight right)
        {
            foreach (var editor in permissionEditors)
            {
                if (editor.RoleRight == right)
                    return editor;
            }

            return null;
        }

        /// <summary>
        /// Reads the override value from column 1 of the combo's active row.
        /// </summary>
        private SecurityRoleOverride GetCurrentOverride()
        {
            cbSecurityRole.GetActiveIter(out var iter);
            return (SecurityRoleOverride)cbSecurityRole.Model.GetValue(iter, 1);
        }

        private void OnSecurityRoleChanged(object sender, EventArgs args)
        {
            // Access is re-queried on every change, and edit rights for the password and
            // sensitive-data editors follow from the new mode through SetControlStates.
            hasAccess = dataSource.Engine.Role.CanEditSecurity(Connection);
            isCustom = GetCurrentOverride() == SecurityRoleOverride.Custom;
            canEditPermission = hasAccess && isCustom;
            SetControlStates();
        }
        
        /// <summary>
        /// Builds one PermissionsEditorView per right, sorts them into the general, security,
        /// attachments, handbook and more boxes, and records each in permissionEditors so
        /// FindPermissionEditor and SaveInConnection can reach them by RoleRight.
        /// </summary>
        private void LoadViews()
        {
            PermissionsEditorView permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.Create;
            permissionView.AllowNever = true;
            generalBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            // Delete is shown only for groups and the root.
            permissionView.Visible = (isGroup || isRoot);
            permissionView.RoleRight = SecurityRoleRight.Delete;
            permissionView.AllowNever = true;
            generalBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.Modify;
            permissionView.AllowNever = true;
            generalBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.Duplicate;
            permissionView.AllowNever = true;
            generalBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.MarkAsFavorite;
            permissionView.AllowNever = true;
            generalBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            //Password
            viewPasswordView = new PermissionsEditorView();
            // canEditPermission is still false during construction, so the password and
            // sensitive-data editors start insensitive until the combo changes.
            viewPasswordView.Sensitive = canEditPermission && LoadedConnectionHasViewPassword;
            canPressViewPassword = viewPasswordView.Sensitive;
            viewPasswordView.RoleRight = SecurityRoleRight.ChangePassword;
            viewPasswordView.AllowNever = true;
            generalBox.Add(viewPasswordView);
            permissionEditors.Add(viewPasswordView);

            //Sensitive data
            viewSensitiveView = new PermissionsEditorView();
            viewSensitiveView.Sensitive = canEditPermission && LoadedConnectionHasViewSensitive;
            canPressViewSensitive = viewSensitiveView.Sensitive;
            viewSensitiveView.RoleRight = SecurityRoleRight.ViewSensitiveData;
            viewSensitiveView.AllowNever = true;
            generalBox.Add(viewSensitiveView);
            permissionEditors.Add(viewSensitiveView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            // Switching to execution is hidden for macro groups and PowerShell, and for terminal
            // emulators unless the data entry is executable or offline.
            permissionView.Visible = Connection.ConnectionType != ConnectionType.MacroGroup
                && Connection.ConnectionType != ConnectionType.PowerShell
                && (Connection.ConnectionType != ConnectionType.VirtualTerminalEmulator || isExecutableDataEntry);
            permissionView.RoleRight = SecurityRoleRight.AllowSwitchToExecution;
            permissionView.AllowNever = true;
            generalBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            // Second tab
            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.ModifySecurity;
            permissionView.AllowNever = true;
            securityBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.DuplicateSecurity;
            permissionView.AllowNever = true;
            securityBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.Invite;
            permissionView.AllowNever = true;
            securityBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.SendCredentialsSecurely;
            permissionView.AllowNever = true;
            securityBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.CheckoutLockout;
            permissionView.AllowNever = true;
            securityBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            //Attachment
            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.DownloadAttachment;
            permissionView.AllowNever = true;
            attachmentsBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.AddAttachment;
            permissionView.AllowNever = true;
            attachmentsBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            // Third tab
            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.OpenTab;
            permissionView.AllowNever = true;
            handbookBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.EditFromTab;
            permissionView.AllowNever = true;
            handbookBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.PrintFromTab;
            permissionView.AllowNever = true;
            handbookBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            // Fourth tab
            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            // Opening in a browser or host is hidden for every web-based type and for macro
            // groups; OpenHost below uses the same rule.
            permissionView.Visible = connectionType != ConnectionType.WebBrowser && connectionType != ConnectionType.WebBrowserEngine
              && connectionType != ConnectionType.WebSite && connectionType != ConnectionType.Webpage
              && connectionType != ConnectionType.WebPageEngine && connectionType != ConnectionType.MacroGroup;
            permissionView.RoleRight = SecurityRoleRight.OpenBrowser;
            permissionView.AllowNever = true;
            moreBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.Visible = connectionType != ConnectionType.WebBrowser && connectionType != ConnectionType.WebBrowserEngine
              && connectionType != ConnectionType.WebSite && connectionType != ConnectionType.Webpage
              && connectionType != ConnectionType.WebPageEngine && connectionType != ConnectionType.MacroGroup;
            permissionView.RoleRight = SecurityRoleRight.OpenHost;
            permissionView.AllowNever = true;
            moreBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            permissionView = new PermissionsEditorView();
            permissionView.Sensitive = hasAccess;
            permissionView.RoleRight = SecurityRoleRight.OpenOfflineDataEntry;
            permissionView.AllowNever = true;
            moreBox.Add(permissionView);
            permissionEditors.Add(permissionView);

            // Root datasource permissions
            frameRoot.Visible = isRoot && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported;

            if (frameRoot.Visible)
            {
                var editor = new PermissionsDataSourceEditorView(Engine, Connection, SecurityRoleDataSourceRight.RoleManager);
                rootBox.Add(editor);
                dataSourcePermissionEditors.Add(editor);

                editor = new PermissionsDataSourceEditorView(Engine, Connection, SecurityRoleDataSourceRight.AdminSettings);
                rootBox.Add(editor);
                dataSourcePermissionEditors.Add(editor);
            }

            // Values are loaded only after all editors exist, so each one reads its right from the
            // connection with the same new-entry flag.
            foreach (var editor in permissionEditors)
            {
                editor.LoadPermission(Connection, isNew);
            }
        }

        /// <summary>
        /// Applies the current override to the tabs: Inherit and Ignore show them read-only, Custom
        /// makes them editable, and the recursive modes hide them. Default matches no branch, so
        /// the boxes keep their previous state.
        /// </summary>
        private void SetControlStates()
        {
            if (canPressSecurityRole)
            {
                if (GetCurrentOverride() == SecurityRoleOverride.Inherit || GetCurrentOverride() == SecurityRoleOverride.Ignore)
                {
                    notebookRole.Visible = true;
                    generalBox.Sensitive = false;
                    securityBox.Sensitive = false;
                    attachmentsBox.Sensitive = false;
                    handbookBox.Sensitive = false;
                    moreBox.Sensitive = false;
                }
                else if (GetCurrentOverride() == SecurityRoleOverride.Custom)
                {
                    notebookRole.Visible = true;
                    generalBox.Sensitive = true;
                    securityBox.Sensitive = true;
                    attachmentsBox.Sensitive = true;
                    handbookBox.Sensitive = true;
                    moreBox.Sensitive = true;
                }
                else if (GetCurrentOverride() == SecurityRoleOverride.IgnoreRecursively ||
                         GetCurrentOverride() == SecurityRoleOverride.InheritRecursively)
                {
                    notebookRole.Visible = false;
                }
            }

            // These two editors are re-gated on every call because canEditPermission changes with
            // the combo.
            if (viewPasswordView != null && viewSensitiveView != null)
            {
                viewPasswordView.Sensitive = canEditPermission && LoadedConnectionHasViewPassword;
                viewSensitiveView.Sensitive = canEditPermission && LoadedConnectionHasViewSensitive;
            }
        }

        private void SetTrueStatesValues()
        {
            // A control counts as usable only if it is both sensitive and visible at this moment;
            // later visibility changes do not update these flags.
            canPressSecurityRole = cbSecurityRole.Sensitive && cbSecurityRole.Visible;
            canPressRoot = frameRoot.Sensitive && frameRoot.Visible;
            canPressBatchGrantPermission = butBatchGrantPermission.Sensitive && butBatchGrantPermission.Visible;
        }

        private void OnBatchGrantPermission(object sender, EventArgs args)
        {
            if (canPressBatchGrantPermission)
            {
                var batch = new BatchPermissionEdit();

                using (var win = new BatchGrantPermissionWindow(Engine.DataSource, LoadedConnectionHasViewPassword,
                    LoadedConnectionHasViewSensitive))
                {
                    // When the dialog is cancelled, batch keeps null arrays, so
                    // ApplyBatchPermissionEdit does nothing.
                    if (win.Run() == (int)ResponseType.Ok)
                    {
                        batch.Rights = win.Rights;
                        batch.Roles = win.Roles;
                    }
                }

                ApplyBatchPermissionEdit(batch);
            }
        }
        #endregion Event Handlers
    }
}
