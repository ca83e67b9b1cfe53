/*
 * Edits vault-level security and vault templates for the data source. The constructor builds one
 * PermissionsEditorView per security right and places each in one of several notebook boxes. Each
 * editor is also kept in a list so Save can ask every one of them to write its own permission into
 * the settings. Vault templates are held as Connection objects in a tree store that the view shows
 * through a sorting model, so iterators and paths from the view must be converted before the store
 * is touched. Add, edit and delete open the connection editor or a confirmation prompt, change the
 * store, and then call SetControlStates. SetControlStates enables or hides controls based on the
 * data source, the role-override choice and the current selection.
 */
using Client.Helpers;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using System.Collections.Generic;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    public partial class VaultSettingsSystemSettingsView : BaseSystemSettingsView
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Tree store columns: display name, display description, and the Connection object that
        /// Save and the edit handlers read back.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 0;
        private const int MODEL_DESCRIPTION_COLUMN_ID = 1;
        private const int MODEL_ITEM_COLUMN_ID = 2;

        [Builder.ObjectAttribute]
        private readonly Frame framePermissions;
        [Builder.ObjectAttribute]
        private readonly Frame frameTemplates;
        [Builder.ObjectAttribute]
        private readonly Box generalBox;
        [Builder.ObjectAttribute]
        private readonly Box securityBox;
        [Builder.ObjectAttribute]
        private readonly Box attachmentsBox;
        [Builder.ObjectAttribute]
        private readonly Box handbookBox;
        [Builder.ObjectAttribute]
        private readonly Box moreBox;
        [Builder.ObjectAttribute]
        private readonly Box rootBox;
        [Builder.ObjectAttribute]
        private readonly Notebook notebookRole;
        [Builder.ObjectAttribute]
        private readonly Button butAddTemplate;
        [Builder.ObjectAttribute]
        private readonly Button butEditTemplate;
        [Builder.ObjectAttribute]
        private readonly Button butDeleteTemplate;
        [Builder.ObjectAttribute]
        private readonly ComboBox cbSecurityRoleOverride;
        [Builder.ObjectAttribute]
        private readonly TreeView tvVaultTemplates;
        [Builder.ObjectAttribute]
        private readonly TreeStore storeVaultTemplates;
        /// <summary>
        /// A sorted view over storeVaultTemplates. Iterators from tvVaultTemplates belong to this
        /// model and must be converted to child iterators before the store can be read or changed.
        /// </summary>
        [Builder.ObjectAttribute]
        private readonly TreeModelSort sortStoreVaultTemplates;

        public VaultSettingsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Holds every editor built in the constructor, in creation order, so Save and
        /// SetControlStates can treat them together.
        /// </summary>
        private readonly List<PermissionsEditorView> permissionEditors = new List<PermissionsEditorView>();

        private VaultSettingsSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("VaultSettingsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Each editor gets one right and allows the Never option. The eight editors added here
            // to generalBox cover connection entries, groups, folders, placeholders, quick
            // connections, descriptions, favorites and usage.
            var roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionEntry;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionGroup;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionFolder;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionPlaceholder;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.QuickConnection;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionDescription;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionFavorites;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionUsage;
            roleEngineView.AllowNever = true;
            generalBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            // The three editors in securityBox cover template vault, password security and
            // password history.
            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.TemplateVault;
            roleEngineView.AllowNever = true;
            securityBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.PasswordSecurity;
            roleEngineView.AllowNever = true;
            securityBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.PasswordHistory;
            roleEngineView.AllowNever = true;
            securityBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            // attachmentsBox gets the create-vault template and tag management editors.
            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.TemplateCreateVault;
            roleEngineView.AllowNever = true;
            attachmentsBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.TagManagement;
            roleEngineView.AllowNever = true;
            attachmentsBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            // handbookBox gets the tag edit-in-use, connection attachment and attachment database
            // editors.
            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.TagEditInUse;
            roleEngineView.AllowNever = true;
            handbookBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.ConnectionAttachment;
            roleEngineView.AllowNever = true;
            handbookBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.AttachmentDatabase;
            roleEngineView.AllowNever = true;
            handbookBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            // moreBox gets the web browser, password generator and password list editors, making
            // nineteen editors in all.
            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.WebBrowser;
            roleEngineView.AllowNever = true;
            moreBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.PasswordGenerator;
            roleEngineView.AllowNever = true;
            moreBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            roleEngineView = new PermissionsEditorView();
            roleEngineView.RoleRight = (SecurityRoleRight)SecurityRoleRight.PasswordList;
            roleEngineView.AllowNever = true;
            moreBox.Add(roleEngineView);

            permissionEditors.Add(roleEngineView);

            // Rows are shown sorted by name, while the underlying store keeps insertion order.
            sortStoreVaultTemplates.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            LoadSettings(Engine.DataSource);
            SetControlStates();
        }

        /// <summary>
        /// With no active row this returns NoOverride. SetControlStates then keeps the role
        /// notebook visible but disables every permission editor, because only CompatibilityMode
        /// enables them.
        /// </summary>
        private SecurityRoleOverride CurrentOverrideMode
        {
            get
            {
                if (cbSecurityRoleOverride.GetActiveIter(out TreeIter iter))
                {
                    return (SecurityRoleOverride)cbSecurityRoleOverride.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SecurityRoleOverride.NoOverride;
            }
        }

        /// <summary>
        /// Rebuilt from the current selection on every read, so repeated uses in one method each
        /// walk the selection again.
        /// </summary>
        private Connection[] SelectedTemplates
        {
            get
            {
                List<Connection> templateList = new List<Connection>();
                tvVaultTemplates.Selection.SelectedForeach(
                    (ITreeModel treeModel, TreePath path, TreeIter treeIter) =>
                    {
                        // The selection reports iterators of the sorted model; converting them
                        // gives the matching row in the store.
                        TreeIter storeIter = sortStoreVaultTemplates.ConvertIterToChildIter(treeIter);
                        if ((storeVaultTemplates.GetValue(storeIter, MODEL_ITEM_COLUMN_ID) is Connection template))
                        {
                            templateList.Add(template);
                        }
                    });

                return templateList.ToArray();
            }
        }

        /// <summary>
        /// The override mode is saved even when the permission editors are hidden. Each editor then
        /// writes its own right into the settings. Always returns true.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.VaultSecurityRoleOverride = CurrentOverrideMode;
            foreach (PermissionsEditorView permissionsEditor in permissionEditors)
            {
                permissionsEditor.SavePermissionFromControls(dataSourceSettings);
            }

            List<Connection> templateList = new List<Connection>();
            // Walks the unsorted store, so templates are saved in insertion order, not display
            // order. Returning false keeps the walk going over every row, and rows without a
            // Connection are skipped.
            storeVaultTemplates.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is Connection template))
                    return false;

                templateList.Add(template);
                return false;
            });

            dataSourceSettings.VaultTemplates = templateList.ToArray();

            return true;
        }

        /// <summary>
        /// The description comes from Template.Description for other connection types. For
        /// TemplateVault it comes from Root's description, or an empty string when Root is null.
        /// The out iterator points into the store, not the sorted model.
        /// </summary>
        private void AddTemplate(Connection template, out TreeIter iter)
        {
            iter = storeVaultTemplates.AppendValues(template.TemplateName, template.ConnectionType != ConnectionType.TemplateVault ? template.Template.Description : template.Root?.Description ?? string.Empty, template);
        }

        private void SetControlStates()
        {
            // Both frames stay hidden when ConnectionManager has no data source. This uses
            // ConnectionManager.DataSource, not the Engine's data source used by LoadSettings.
            framePermissions.Visible = ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false;
            frameTemplates.Visible = ConnectionManager.DataSource?.IsRootTemplatesSupported ?? false;

            // Owner and TeamOwner hide the whole role notebook. Any other mode shows it, but the
            // editors are enabled only in CompatibilityMode.
            notebookRole.Visible = CurrentOverrideMode != SecurityRoleOverride.Owner &&
                                   CurrentOverrideMode != SecurityRoleOverride.TeamOwner;

            foreach (var editor in permissionEditors)
            {
                editor.Sensitive = (CurrentOverrideMode == SecurityRoleOverride.CompatibilityMode);
            }

            // Edit needs exactly one selected template. Delete accepts one or more selected
            // templates.
            butEditTemplate.Sensitive = !ArrayUtils.IsNullOrEmpty(SelectedTemplates) && tvVaultTemplates.Selection.CountSelectedRows() <= 1;
            butDeleteTemplate.Sensitive = !ArrayUtils.IsNullOrEmpty(SelectedTemplates);
        }

        private void OnAddTemplate(object sender, System.EventArgs args)
        {
            // The new TemplateVault instance is added to the store only if the editor returns OK,
            // so cancelling discards it.
            var session = ConnectionManager.CreateConnectionInstance(Engine, ConnectionType.TemplateVault, false, true);
            ConnectionEditorParameters parameters = new ConnectionEditorParameters()
            {
                Connection = session,
                ConnectionEditMode = ConnectionEditMode.VaultTemplate
            };

            if (ActionManager.ShowConnectionEditor(Engine, parameters) == DialogResult.OK)
            {
                AddTemplate(session, out TreeIter iter);
                tvVaultTemplates.Selection.UnselectAll();
                // The store iterator is converted back to a sorted-model iterator, because the
                // selection belongs to the view's model.
                tvVaultTemplates.Selection.SelectIter(sortStoreVaultTemplates.ConvertChildIterToIter(iter));
                // Refreshes the edit and delete buttons for the new single-row selection.
                SetControlStates();
            }
        }

        private void OnDeleteTemplate(object sender, System.EventArgs args)
        {
            if (ArrayUtils.IsNullOrEmpty(SelectedTemplates))
            {
                return;
            }

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedTemplates))
            {
                List<TreePath> paths = new List<TreePath>();
                // Paths are copied because the path given to the callback is only valid during
                // that call.
                tvVaultTemplates.Selection.SelectedForeach((treeModel, path, treeIter) =>
                {
                    paths.Add(path.Copy());
                });

                // The selection is walked in view order. Removing the last rows first keeps the
                // earlier paths pointing at the right rows while rows disappear.
                paths.Reverse();

                foreach (var path in paths)
                {
                    // Each path is looked up in the sorted model and mapped to the store row,
                    // which is then removed.
                    if (sortStoreVaultTemplates.GetIter(out TreeIter iter, path))
                    {
                        TreeIter treeIter = sortStoreVaultTemplates.ConvertIterToChildIter(iter);
                        storeVaultTemplates.Remove(ref treeIter);
                    }
                }

                SetControlStates();
            }
        }

        private void OnEditTemplate(object sender, System.EventArgs args)
        {
            if (ArrayUtils.IsNullOrEmpty(SelectedTemplates) || tvVaultTemplates.Selection.CountSelectedRows() > 1)
            {
                return;
            }

            // The guard above ensures exactly one selected row, so index 0 is that row's template.
            Connection editTemplate = SelectedTemplates[0];

            if (editTemplate == null)
            {
                return;
            }

            ConnectionEditorParameters parameters = new ConnectionEditorParameters()
            {
                Connection = editTemplate,
                ConnectionEditMode = ConnectionEditMode.VaultTemplate
            };

            if (ActionManager.ShowConnectionEditor(Engine, parameters) == DialogResult.OK)
            {
                // Finds the row by comparing the ID's string form, then refreshes its name,
                // description and object. Returning true stops the walk at the first match;
                // non-matching rows return false to continue.
                storeVaultTemplates.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is Connection template))
                        return false;

                    if (template.ID.ToString() != editTemplate.ID.ToString())
                        return false;

                    model.SetValue(iter, MODEL_NAME_COLUMN_ID, editTemplate.TemplateName);
                    // Uses the same description rule as AddTemplate, so an edited row reads like a
                    // newly added one.
                    model.SetValue(iter, MODEL_DESCRIPTION_COLUMN_ID, editTemplate.ConnectionType != ConnectionType.TemplateVault ? editTemplate.Template.Description : editTemplate.Root?.Description ?? string.Empty);
                    model.SetValue(iter, MODEL_ITEM_COLUMN_ID, editTemplate);
                    return true;
                });

                SetControlStates();
            }
        }

        private void OnSecurityRoleOverrideChanged(object sender, System.EventArgs args)
        {
            // The override mode decides whether the notebook is visible and whether the editors
            // are enabled, so every change re-applies those states.
            SetControlStates();
        }

        private void OnVaultTemplatesSelectionChanged(object sender, System.EventArgs args)
        {
            // Keeps the edit and delete buttons in line with how many rows are selected.
            SetControlStates();
        }
    }
}
