/*
 * Shows and edits a connection's security-role override and its per-right permissions in a GTK
 * settings page, then saves them back into a connection. The constructor fills the override combo
 * and works out whether the user may edit security. It builds one PermissionsEditorView per
 * SecurityRoleRight, plus data-source right editors for a root with supported security, then
 * records which controls are usable in the canPress flags. Choosing an override recalculates
 * canEditPermission and enables, disables or hides the permission tabs. The batch-grant dialog can
 * switch the override to Custom and apply chosen rights to chosen roles. SaveInConnection writes
 * only the parts whose controls were usable when the flags were recorded, and leaves out the two
 * reveal rights unless the user may edit and see them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Interop;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;

namespace Client.Views.Connections
{
    public class ConnectionPermissionsSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Carries the rights and roles picked in the batch-grant dialog; both stay null when the
        /// dialog is not confirmed, which ApplyBatchPermissionEdit treats as nothing to do.
        /// </summary>
        private class BatchPermissionEdit
        {
            public SecurityRoleRight[] Rights { get; set; }
            public string[] Roles { get; set; }
        }

        [Builder.Object]
        ComboBox cbSecurityRole;

        [Builder.Object]
        Button butBatchGrantPermission;

        [Builder.Object]
        Frame frameRoot;

        [Builder.Object]
        Frame frameInheritedPermissions;

        [Builder.Object]
        Box generalBox;

        [Builder.Object]
        Box securityBox;

        [Builder.Object]
        Box attachmentsBox;

        [Builder.Object]
        Box handbookBox;

        [Builder.Object]
        Box moreBox;

        [Builder.Object]
        Box rootBox;

        [Builder.Object]
        Notebook notebookRole;

        [Builder.Object]
        ListStore securityRoleStore;

        /// <summary>
        /// Holds the editors in the order LoadViews creates them; SaveInConnection and
        /// FindPermissionEditor walk this list, not the widget boxes.
        /// </summary>
        readonly List<PermissionsEditorView> permissionEditors = new List<PermissionsEditorView>();
        /// <summary>
        /// Only filled for a root whose data source has supported security.
        /// </summary>
        readonly List<PermissionsDataSourceEditorView> dataSourcePermissionEditors = new List<PermissionsDataSourceEditorView>();

        readonly bool isNew;
        readonly bool isRoot;
        readonly bool isGroup;
        readonly ConnectionType connectionType;
        readonly ConnectionEditMethod connectionEditMethod;
        readonly BaseConnectionDataSource dataSource;

        /// <summary>
        /// Kept in their own fields because their sensitivity depends on the reveal rights and not
        /// just hasAccess, and SetControlStates re-evaluates it.
        /// </summary>
        PermissionsEditorView viewSensitiveView;
        PermissionsEditorView viewPasswordView;

        /// <summary>
        /// Set once by SetTrueStatesValues from widget sensitivity and visibility at construction;
        /// later changes to those widgets do not update them.
        /// </summary>
        bool canPressSecurityRole;
        bool canPressSecurityGroup;
        bool canPressRoot;
        bool canPressBatchGrantPermission;
        bool canPressViewPassword;
        bool canPressViewSensitive;
        /// <summary>
        /// Only assigned in OnSecurityRoleChanged: true when the user can edit security and the
        /// selected override is Custom.
        /// </summary>
        bool canEditPermission;
        bool hasAccess;
        bool isCustom;
        bool isExecutableDataEntry;

        /// <summary>
        /// True for an admin or vault owner, when the engine's security allows revealing this
        /// connection's password, or for a new entry that is not a duplicate; the reveal-password
        /// right may only be edited or batch-granted when this holds.
        /// </summary>
        bool LoadedConnectionHasViewPassword => Engine.IsAdminOrVaultOwner || dataSource.Engine.Security.AllowRevealPassword(Connection, false) || (isNew && connectionEditMethod != ConnectionEditMethod.Duplicated);
        /// <summary>
        /// Same pattern for the sensitive-data reveal right, checked through the role's HasAccess
        /// instead of the security engine.
        /// </summary>
        bool LoadedConnectionHasViewSensitive => Engine.IsAdminOrVaultOwner || Engine.Role.HasAccess(Connection, SecurityRoleRight.AllowRevealPasswordSensitive) || (isNew && connectionEditMethod != ConnectionEditMethod.Duplicated);

        /// <summary>
        /// Order matters: dataSource and isNew must be assigned before LoadSettings because the
        /// LoadedConnectionHas properties read them. hasAccess must be known before LoadViews sets
        /// editor sensitivity, and SetTrueStatesValues must run after LoadViews so that frameRoot's
        /// visibility is final. isNew comes from an empty CreatedBy on the connection.
        /// </summary>
        public ConnectionPermissionsSettingsView(Connection connection, ConnectionEditMethod connectionEditMethod, bool isNew) : base(connection)
        {
            connectionType = Connection.ConnectionType;
            this.connectionEditMethod = connectionEditMethod;

            dataSource = DataSourceManager.FromConnection(connection);

            isRoot = Connection.ConnectionType == ConnectionType.Root;
            isGroup = Connection.ConnectionType == ConnectionType.Group;
            this.isNew = string.IsNullOrEmpty(connection.CreatedBy);

            LoadSettings(connection);

            hasAccess = EngineCurrencyManager.EngineOrDefault(connection).Role.CanEditSecurity(connection);

            // An External connection gets the backup right editor in LoadViews only when its data
            // entry is one of these executable types.
            isExecutableDataEntry = Connection != null && (Connection.DataEntry.HasType(DataEntryConnectionType.Executable)
                                                           || Connection.DataEntry.HasType(DataEntryConnectionType.ExecutableWithDPISettings)
                                                           || Connection.DataEntry.HasType(DataEntryConnectionType.ExecutableWithAdministratorOptions));

            // Hides the permission tabs when the current override is Never or Inherited;
            // SetControlStates applies the same rule later.
            notebookRole.Visible = GetCurrentOverride() != SecurityRoleOverride.Never && GetCurrentOverride() != SecurityRoleOverride.Inherited;

            // Without access the combo and batch button are disabled, so SetTrueStatesValues
            // clears canPressSecurityRole and canPressBatchGrantPermission and SaveInConnection
            // writes no role data.
            cbSecurityRole.Sensitive = hasAccess;
            butBatchGrantPermission.Sensitive = hasAccess;

            LoadViews();

            SetTrueStatesValues();
            SetControlStates();
        }

        /// <summary>
        /// Returns false as soon as a data-source editor fails to save, which leaves the later
        /// data-source editors unsaved; by then the permission editors have already written into
        /// connectionToSave.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (canPressSecurityRole)
            {
                connectionToSave.Security.RoleOverride = GetCurrentOverride();

                foreach (var editor in permissionEditors)
                {
                    // A reveal right is skipped, leaving whatever connectionToSave already holds,
                    // when the user cannot edit it; this matches the disabled editors in LoadViews
                    // and SetControlStates.
                    if (editor.RoleRight == SecurityRoleRight.AllowRevealPassword && (!canEditPermission || !LoadedConnectionHasViewPassword))
                        continue;
                    if (editor.RoleRight == SecurityRoleRight.AllowRevealPasswordSensitive && (!canEditPermission || !LoadedConnectionHasViewSensitive))
                        continue;

                    editor.SavePermissionFromControls(connectionToSave);
                }
            }

            if (canPressRoot)
            {
                foreach (var editor in dataSourcePermissionEditors)
                {
                    if (!editor.Save())
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only empties the editor list and leaves the widgets in their boxes; afterwards
        /// SaveInConnection saves no permission editors and FindPermissionEditor returns null.
        /// </summary>
        public void Reset()
        {
            permissionEditors.Clear();
        }

        private void ApplyBatchPermissionEdit(BatchPermissionEdit batch)
        {
            if (batch == null)
                return;
            if (ArrayUtils.IsNullOrEmpty(batch.Rights) || ArrayUtils.IsNullOrEmpty(batch.Roles))
                return;

            TreeIter iter;

            // The combo is moved to the store row whose column 1 holds Custom; if no such row
            // exists, the selection stays unchanged.
            if (GetCurrentOverride() != SecurityRoleOverride.Custom && securityRoleStore.GetIterFirst(out iter))
            {
                do
                {
                    if ((SecurityRoleOverride)securityRoleStore.GetValue(iter, 1) == SecurityRoleOverride.Custom)
                    {
                        cbSecurityRole.SetActiveIter(iter);
                        break;
                    }
                } while (securityRoleStore.IterNext(ref iter));
            }

            // Rights with no matching editor are ignored, and the reveal rights follow the same
            // skip rule as SaveInConnection.
            foreach (SecurityRoleRight right in batch.Rights)
            {
                var editor = FindPermissionEditor(right);

                if (right == SecurityRoleRight.AllowRevealPassword && (!canEditPermission || !LoadedConnectionHasViewPassword))
                    continue;
                if (right == SecurityRoleRight.AllowRevealPasswordSensitive && (!canEditPermission || !LoadedConnectionHasViewSensitive))
                    continue;

                editor?.BatchEdit(batch.Roles);
            }
        }

        private void LoadSettings(Connection connection)
        {
            // All and Everyone are never offered in the combo.
            List<SecurityRoleOverride> skipData = new List<SecurityRoleOverride>
            {
                SecurityRoleOverride.All,
                SecurityRoleOverride.Everyone
            };

            // Despite its name, this is true when the connection exists and its override is
            // anything other than Never.
            var connectionHasNever = connection != null && connection.Security.RoleOverride != SecurityRoleOverride.Never;
            var shouldHaveNever = (!LoadedConnectionHasViewPassword || !LoadedConnectionHasViewSensitive);

            // Never is removed for a root, or when the current override is not Never and the user
            // lacks either reveal right. For example, a Custom connection where the user can
            // reveal passwords but not sensitive data offers no Never, while a connection already
            // set to Never keeps it so the current value can be shown.
            if (isRoot || connectionHasNever && shouldHaveNever)
                skipData.Add(SecurityRoleOverride.Never);

            // The predicate marks the row that matches the stored override as active.
            cbSecurityRole.PopulateLocalized(value => value == connection.Security.RoleOverride, skipData.ToArray());

            string inheritedText;

            // The first row is relabelled. A root whose data source lacks system-settings
            // permission support, or that has no data source, shows the Default enum text, and
            // every other case shows the Inherited label. This assumes the model has at least one
            // row, since the GetIterFirst result is not checked.
            if (!(ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false) && isRoot)
                inheritedText = LocalizationManager.GetEnumText(SecurityRoleOverride.Default);
            else
                inheritedText = UIResources.lblInherited;

            TreeIter iter;
            cbSecurityRole.Model.GetIterFirst(out iter);
            cbSecurityRole.Model.SetValue(iter, 0, inheritedText);
        }

        /// <summary>
        /// Linear search that returns the first editor for the right, or null.
        /// </summary>
        PermissionsEditorView FindPermissionEditor(SecurityRoleRight right)
        {
            foreach (var editor in permissionEditors)
            {
                if (editor.RoleRight == right)
                    return editor;
            }

            return null;
        }

        /// <summary>
        /// Column 1 of the combo model holds the SecurityRoleOverride value and column 0 the
        /// display text; a row must be active.
        /// </summary>
        SecurityRoleOverride GetCurrentOverride()
        {
            TreeIter iter;
            cbSecurityRole.GetActiveIter(out iter);
            return (SecurityRoleOverride)cbSecurityRole.Model.GetValue(iter, 1);
        }

        /// <summary>
        /// Recomputes access through the data source's engine on each selection change, so
        /// canEditPermission follows the selected override.
        /// </summary>
        void OnSecurityRoleChanged(object sender, EventArgs args)
        {
            hasAccess = dataSource.Engine.Role.CanEditSecurity(Connection);
            isCustom = GetCurrentOverride() == SecurityRoleOverride.Custom;
            canEditPermission = hasAccess && isCustom;

            SetControlStates();
        }

        /// <summary>
        /// Each editor is added both to its tab box and to permissionEditors, and each one allows
        /// the Never value. All except the two reveal editors start sensitive only when hasAccess
        /// is true.
        /// </summary>
        private void LoadViews()
        {
            PermissionsEditorView view;

            // General
            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.View;
            view.AllowNever = true;
            generalBox.Add(view);
            permissionEditors.Add(view);

            // Shown only for groups and the root.
            view = new PermissionsEditorView { Sensitive = hasAccess, Visible = isGroup || isRoot };
            view.RoleRight = SecurityRoleRight.ViewChildren;
            view.AllowNever = true;
            generalBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.OpenConnection;
            view.AllowNever = true;
            generalBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.Edit;
            view.AllowNever = true;
            generalBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.Execute;
            view.AllowNever = true;
            generalBox.Add(view);
            permissionEditors.Add(view);

            // Sensitivity depends on canEditPermission, which is false unless
            // OnSecurityRoleChanged has already run, so the reveal editors can start disabled
            // until SetControlStates re-evaluates them.
            viewPasswordView = new PermissionsEditorView();
            viewPasswordView.Sensitive = canEditPermission && LoadedConnectionHasViewPassword;
            canPressViewPassword = viewPasswordView.Sensitive;

            viewPasswordView.RoleRight = SecurityRoleRight.AllowRevealPassword;
            viewPasswordView.AllowNever = true;
            generalBox.Add(viewPasswordView);
            permissionEditors.Add(viewPasswordView);

            viewSensitiveView = new PermissionsEditorView();
            viewSensitiveView.Sensitive = canEditPermission && LoadedConnectionHasViewSensitive;
            canPressViewSensitive = viewSensitiveView.Sensitive;
            viewSensitiveView.RoleRight = SecurityRoleRight.AllowRevealPasswordSensitive; 
            viewSensitiveView.AllowNever = true;
            generalBox.Add(viewSensitiveView);
            permissionEditors.Add(viewSensitiveView);

            // The backup right is hidden for terminal administration and newsfeed entries, and for
            // External ones unless their data entry is executable.
            view = new PermissionsEditorView
            {
                Sensitive = hasAccess,
                Visible = Connection.ConnectionType != ConnectionType.TerminalAdministration
                        && Connection.ConnectionType != ConnectionType.Newsfeed
                        && ( Connection.ConnectionType != ConnectionType.External || isExecutableDataEntry)
            };
            view.RoleRight = SecurityRoleRight.EnableBackup;
            view.AllowNever = true;
            generalBox.Add(view);
            permissionEditors.Add(view);

            // Security
            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.EditSecurity;
            view.AllowNever = true;
            securityBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.EditSecurityChildren;
            view.AllowNever = true;
            securityBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.EditSecurityChildrenPermission;
            view.AllowNever = true;
            securityBox.Add(view);
            permissionEditors.Add(view);

            // Attachments

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.DownloadAttachment;
            view.AllowNever = true;
            attachmentsBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.DeleteAttachment;
            view.AllowNever = true;
            attachmentsBox.Add(view);
            permissionEditors.Add(view);

            // Handbook

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.ViewInformation;
            view.AllowNever = true;
            handbookBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.EditInformation;
            view.AllowNever = true;
            handbookBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.EditInformationChildren;
            view.AllowNever = true;
            handbookBox.Add(view);
            permissionEditors.Add(view);

            // More

            view = new PermissionsEditorView 
            { 
                Sensitive = hasAccess, 
                Visible =  
                    connectionType != ConnectionType.AmazonWebServicesS3  && 
                    connectionType != ConnectionType.ArdRemoteManagement  && 
                    connectionType != ConnectionType.DropboxStorage       && 
                    connectionType != ConnectionType.GoogleDriveStorage   && 
                    connectionType != ConnectionType.HyperV               &&
                    connectionType != ConnectionType.TerminalAdministration
            };
            view.RoleRight = SecurityRoleRight.SetOutdated;
            view.AllowNever = true;
            moreBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView
            {
                Sensitive = hasAccess,
                Visible = 
                    connectionType != ConnectionType.AmazonWebServicesS3 && 
                    connectionType != ConnectionType.ArdRemoteManagement && 
                    connectionType != ConnectionType.DropboxStorage && 
                    connectionType != ConnectionType.GoogleDriveStorage && 
                    connectionType != ConnectionType.HyperV &&
                    connectionType != ConnectionType.TerminalAdministration
            };
            view.RoleRight = SecurityRoleRight.AllowDataCollection;
            view.AllowNever = true;
            moreBox.Add(view);
            permissionEditors.Add(view);

            view = new PermissionsEditorView { Sensitive = hasAccess };
            view.RoleRight = SecurityRoleRight.AllowShare;
            view.AllowNever = true;
            moreBox.Add(view);
            permissionEditors.Add(view);

            // The data-source rights frame needs a root connection and a data source whose
            // security is present and supported; its visibility later decides canPressRoot.
            frameRoot.Visible = isRoot && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported;

            if (frameRoot.Visible)
            {
                //Permissions data source

                var dataSourceView = new PermissionsDataSourceEditorView(Connection, SecurityRoleDataSourceRight.CreateNew);
                rootBox.Add(dataSourceView);
                dataSourcePermissionEditors.Add(dataSourceView);

                dataSourceView = new PermissionsDataSourceEditorView(Connection, SecurityRoleDataSourceRight.EditSecurity);
                rootBox.Add(dataSourceView);
                dataSourcePermissionEditors.Add(dataSourceView);
            }

            // Values are loaded only after every editor exists, with isNew passed through.
            foreach (var editor in permissionEditors)
            {
                editor.LoadPermission(Connection, isNew);
            }
        }

        /// <summary>
        /// Default and All keep the tabs visible but disabled, Custom enables them, and Never and
        /// Inherited hide them; none of this happens unless the combo was usable when the flags
        /// were recorded.
        /// </summary>
        private void SetControlStates()
        {
            if (canPressSecurityRole)
            {
                if (GetCurrentOverride() == SecurityRoleOverride.Default || GetCurrentOverride() == SecurityRoleOverride.All)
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
                else if (GetCurrentOverride() == SecurityRoleOverride.Never || GetCurrentOverride() == SecurityRoleOverride.Inherited)
                {
                    notebookRole.Visible = false;
                }
            }

            // Returns early if LoadViews has not yet created the reveal editors.
            if (viewPasswordView == null || viewSensitiveView == null)
                return;

            // Unlike the other editors, the reveal editors need both an editable Custom override
            // and the matching reveal right.
            viewPasswordView.Sensitive = canEditPermission && LoadedConnectionHasViewPassword;
            viewSensitiveView.Sensitive = canEditPermission && LoadedConnectionHasViewSensitive;
        }

        /// <summary>
        /// Must run after LoadViews and after the combo and button sensitivity is set, since it
        /// copies their current state.
        /// </summary>
        private void SetTrueStatesValues()
        {
            canPressSecurityRole = cbSecurityRole.Sensitive && cbSecurityRole.Visible;
            canPressRoot = frameRoot.Sensitive && frameRoot.Visible;
            canPressBatchGrantPermission = butBatchGrantPermission.Sensitive && butBatchGrantPermission.Visible;
        }

        void OnBatchGrantPermission(object sender, EventArgs args)
        {
            if (canPressBatchGrantPermission)
            {
                BatchPermissionEdit batch = new BatchPermissionEdit();

                // The window is told whether each reveal right may be offered. On any response
                // other than Ok the batch keeps null arrays and ApplyBatchPermissionEdit returns
                // without changes. The window is disposed before the batch is applied.
                using (var batchGrantPermissionWindow = new BatchGrantPermissionWindow(dataSource,LoadedConnectionHasViewPassword,LoadedConnectionHasViewSensitive))
                {
                    if (batchGrantPermissionWindow.Run() == (int)Gtk.ResponseType.Ok)
                    {
                        batch.Rights = batchGrantPermissionWindow.Rights;
                        batch.Roles = batchGrantPermissionWindow.Roles;
                    }
                }

                ApplyBatchPermissionEdit(batch);
            }
        }
    }
}
