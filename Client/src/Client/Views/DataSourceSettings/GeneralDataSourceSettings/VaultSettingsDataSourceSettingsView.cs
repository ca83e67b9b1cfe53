/*
 * Edits a data source's vault settings: a security-role override combo, nineteen permission
 * editors spread over five boxes, and a list of vault templates. The templates are kept in
 * `storeVaultTemplates` and shown through the sorted wrapper `sortStoreVaultTemplates`, so view
 * iters and paths must be converted to store iters before the store is read or changed. The
 * constructor builds the editors, then `LoadSettings` fills every control, then `SetControlStates`
 * sets visibility and sensitivity; each event handler ends by calling `SetControlStates` again.
 * The add, edit and delete handlers change only the store, and `Save` copies the override, each
 * editor's permission and every stored template into the settings object.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Builder = Gtk.Builder;
using DialogResult = System.Windows.Forms.DialogResult;
using Daldevel.RemoteDesktopManager;
using Client.Utils;
using Daldevel.Hub.Interoperability.Common;

namespace Client.Views.DataSourceSettings.GeneralDataSourceSettings
{
    /// <summary>
    /// Settings page for vault permissions and templates, rooted in the builder's `MainWidget`.
    /// </summary>
    public class VaultSettingsDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Model column of the override combo that holds the enum value. It is unrelated to
        /// `MODEL_DESCRIPTION_COLUMN_ID`, which has the same number but indexes the template store.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        /// <summary>
        /// Template store layout: column 0 holds the name (also the sort key), column 1 the
        /// description, and column 2 the `Connection` object itself.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 0;
        private const int MODEL_DESCRIPTION_COLUMN_ID = 1;
        private const int MODEL_ITEM_COLUMN_ID = 2;

        [Builder.Object] private readonly Frame framePermissions;
        [Builder.Object] private readonly Frame frameTemplates;
        [Builder.Object] private readonly Box generalBox;
        [Builder.Object] private readonly Box securityBox;
        [Builder.Object] private readonly Box attachmentsBox;
        [Builder.Object] private readonly Box handbookBox;
        [Builder.Object] private readonly Box moreBox;
        [Builder.Object] private readonly Box rootBox;
        [Builder.Object] private readonly Notebook notebookRole;
        [Builder.Object] private readonly Button butAddTemplate;
        [Builder.Object] private readonly Button butEditTemplate;
        [Builder.Object] private readonly Button butDeleteTemplate;
        [Builder.Object] private readonly ComboBox cbSecurityRoleOverride;
        [Builder.Object] private readonly TreeView tvVaultTemplates;
        [Builder.Object] private readonly TreeStore storeVaultTemplates;
        [Builder.Object] private readonly TreeModelSort sortStoreVaultTemplates;

        /// <summary>
        /// Every editor created in the constructor, in creation order; `LoadSettings`, `Save` and
        /// `SetControlStates` all loop over this list, so an editor missing from it is never loaded
        /// or saved.
        /// </summary>
        private readonly List<PermissionsEditorView> permissionEditors = new List<PermissionsEditorView>();

        /////////////////////////////////////////////////////////////////////////////////////

        public VaultSettingsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The order matters: autoconnect fills the widget fields, the editors are created and
        /// packed, and only then are settings loaded, because `LoadSettings` walks
        /// `permissionEditors`.
        /// </summary>
        private VaultSettingsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            //Permission Editors
            var permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.EditConnectionSecurity, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewLogByUser, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewLogByBoth, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewLogOthers, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewReports, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.PurgeData, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ExportData, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ImportData, AllowNever = true
            };

            generalBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            // The next three go into `securityBox`.
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewConnectionSecurity, AllowNever = true
            };

            securityBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.EditConnectionCredentials, AllowNever = true
            };

            securityBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewConnectionCredentials, AllowNever = true
            };

            securityBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            // The next two go into `attachmentsBox`.
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.EditConnectionAttachments, AllowNever = true
            };

            attachmentsBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewConnectionAttachments, AllowNever = true
            };

            attachmentsBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);
            
            // The next three go into `handbookBox`.
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.EditMacro, AllowNever = true
            };

            handbookBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);

            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.UseMacro, AllowNever = true
            };

            handbookBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);
            
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.EditConnectionInternalNote, AllowNever = true
            };

            handbookBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);
            
            // The last three go into `moreBox`.
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewConnectionInternalNote, AllowNever = true
            };

            moreBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);
            
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ViewConnection, AllowNever = true
            };

            moreBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);
            
            permissionEditor = new PermissionsEditorView
            {
                RoleRight = SecurityRoleRight.ShareConnection, AllowNever = true
            };

            moreBox.Add(permissionEditor);
            this.permissionEditors.Add(permissionEditor);
            
            // The tree view shows this sort model ordered by name, so its iters and paths differ
            // from the store's and are converted in each handler.
            this.sortStoreVaultTemplates.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            this.LoadSettings(dataSource);

            this.SetControlStates();
        }

        /// <summary>
        /// Reads the enum from the active row of the combo's model, or returns `Default` when no
        /// row is active.
        /// </summary>
        private SecurityRoleOverride CurrentOverrideMode
        {
            get
            {
                if (this.cbSecurityRoleOverride.GetActiveIter(out var iter))
                {
                    return (SecurityRoleOverride) this.cbSecurityRoleOverride.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return SecurityRoleOverride.Default;
            }
        }

        /// <summary>
        /// Built anew on each access. It walks the view selection, converts each sort iter to a
        /// store iter, and keeps only rows whose item column holds a `Connection`. It returns an
        /// empty array when nothing is selected.
        /// </summary>
        private Connection[] SelectedTemplates
        {
            get
            {
                var templateList = new List<Connection>();
                this.tvVaultTemplates.Selection.SelectedForeach((treeModel, path, treeIter) =>
                {
                    TreeIter convert = this.sortStoreVaultTemplates.ConvertIterToChildIter(treeIter);
                    if (this.storeVaultTemplates.GetValue(convert, MODEL_ITEM_COLUMN_ID) is Connection template)
                    {
                        templateList.Add(template);
                    }
                });

                return templateList.ToArray();
            }
        }
        
        /// <summary>
        /// Always returns true. Templates are gathered by walking the store itself, so they are
        /// saved in insertion order, not in the sorted order shown.
        /// </summary>
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.VaultSecurityRoleOverride = this.CurrentOverrideMode;

            foreach (var editor in this.permissionEditors)
            {
                editor.Save(dataSourceSettings);
            }

            var templateList = new List<Connection>();
            this.storeVaultTemplates.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is Connection template)
                {
                    templateList.Add(template);
                }
                // Returning false tells `Foreach` to keep going, so every row is visited.
                return false;
            });

            dataSourceSettings.VaultTemplates = templateList.ToArray();

            return true;
        }

        /// <summary>
        /// Appends one row laid out as name, description, object. The iter returned refers to the
        /// store, not the sort model.
        /// </summary>
        private void AddTemplate(Connection template, out TreeIter iter)
        {
            iter = this.storeVaultTemplates.AppendValues(template.TemplateName, template.Template.Description,
                template);
        }

        /// <summary>
        /// Reads a fresh settings snapshot and fills the combo, every editor and the template
        /// store.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            // `Share` and `ReadOnly` are left out of this combo, so the user cannot pick them
            // here.
            var exceptValues = new List<SecurityRoleOverride>
            {
                SecurityRoleOverride.Share,
                SecurityRoleOverride.ReadOnly
            };

            this.cbSecurityRoleOverride.PopulateLocalized(value => value == settings.VaultSecurityRoleOverride,
                exceptValues.ToArray());

            foreach (var editor in this.permissionEditors)
            {
                editor.LoadPermission(settings, true);
            }

            // The store is cleared before refilling, so loading again does not duplicate
            // templates.
            this.storeVaultTemplates.Clear();

            foreach (var template in settings.VaultTemplates)
            {
                this.AddTemplate(template, out _);
            }
        }

        /// <summary>
        /// Frame visibility comes from the global `ConnectionManager.DataSource`, not the
        /// constructor argument, and a null data source hides both frames. The editors can be
        /// changed only in `Custom` mode.
        /// </summary>
        private void SetControlStates()
        {
            this.framePermissions.Visible = ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false;
            this.frameTemplates.Visible = ConnectionManager.DataSource?.IsRootTemplatesSupported ?? false;
            this.notebookRole.Visible = CurrentOverrideMode != SecurityRoleOverride.ReadOnly &&
                                        CurrentOverrideMode != SecurityRoleOverride.None;
            foreach (var editor in this.permissionEditors)
            {
                editor.Sensitive = CurrentOverrideMode == SecurityRoleOverride.Custom;
            }

            // Example: one selected template enables Edit and Delete; three selected enable only
            // Delete; none selected disables both.
            this.butEditTemplate.Sensitive = !ArrayUtils.IsNullOrEmpty(this.SelectedTemplates) && this.tvVaultTemplates.Selection.CountSelectedRows() <= 1;
            this.butDeleteTemplate.Sensitive = !ArrayUtils.IsNullOrEmpty(this.SelectedTemplates);
        }

        /// <summary>
        /// Creates a new template connection and opens the full editor. The row is added only when
        /// the dialog returns OK, so a cancelled template is simply dropped.
        /// </summary>
        private void OnAddTemplate(object sender, EventArgs args)
        {
            var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.ConnectionTemplate,false);

            var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = connection,
                ConnectionEditMode = ConnectionEditMode.EditComplete
            });

            if (result != DialogResult.OK)
                return;

            this.AddTemplate(connection, out var iter);
            this.tvVaultTemplates.Selection.UnselectAll();
            // The new row's store iter is converted to the sort model before selecting it, because
            // the selection belongs to the sorted view.
            this.tvVaultTemplates.Selection.SelectIter(this.sortStoreVaultTemplates.ConvertChildIterToIter(iter));
            this.SetControlStates();
        }

        /// <summary>
        /// After a yes/no confirmation, removes every selected row from the store.
        /// </summary>
        private void OnDeleteTemplate(object sender, EventArgs args)
        {
            if (ArrayUtils.IsNullOrEmpty(this.SelectedTemplates))
                return;

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedTemplates) != DialogResult.Yes)
            {
                return;
            }

            var paths = new List<TreePath>();

            this.tvVaultTemplates.Selection.SelectedForeach((treeModel, path, treeIter) =>
            {
                // Each path is copied so it stays valid after the callback returns.
                paths.Add(path.Copy());
            });

            // The selection reports paths top to bottom, so reversing them removes the lowest rows
            // first. Example: with sorted rows 1 and 3 selected, removing row 1 first would shift
            // row 3 up to 2, and the saved path 3 would then point at the wrong row or none.
            paths.Reverse();

            foreach (var path in paths)
            {
                if (this.sortStoreVaultTemplates.GetIter(out var sortIter, path))
                {
                    TreeIter convert = this.sortStoreVaultTemplates.ConvertIterToChildIter(sortIter);
                    // Removing from the child store also removes the row from the sort model
                    // wrapped around it.
                    this.storeVaultTemplates.Remove(ref convert);
                }
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Works only when exactly one template is selected. The same `Connection` instance is
        /// handed to the editor, and after OK its updated name and description are copied into the
        /// matching store row.
        /// </summary>
        private void OnEditTemplate(object sender, EventArgs args)
        {
            if (ArrayUtils.IsNullOrEmpty(this.SelectedTemplates))
                return;

            if (this.tvVaultTemplates.Selection.CountSelectedRows() > 1)
                return;

            var editTemplate = this.SelectedTemplates[0];
            if (editTemplate == null)
                return;

            var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = editTemplate,
                ConnectionEditMode = ConnectionEditMode.EditComplete
            });

            if (result != DialogResult.OK)
                return;

            this.storeVaultTemplates.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is Connection connection))
                    return false;

                // Rows are matched by comparing IDs as strings, and the first match is the one
                // updated.
                if (connection.ID.ToString() != editTemplate.ID.ToString())
                    return false;

                model.SetValue(iter, MODEL_NAME_COLUMN_ID, editTemplate.TemplateName);
                model.SetValue(iter, MODEL_DESCRIPTION_COLUMN_ID, editTemplate.Template.Description);
                model.SetValue(iter, MODEL_ITEM_COLUMN_ID, editTemplate);

                // Returning true stops `Foreach` once the row has been updated.
                return true;
            });

            this.SetControlStates();
        }

        /// <summary>
        /// Changing the override mode changes both the notebook's visibility and the editors'
        /// sensitivity, so all states are recomputed.
        /// </summary>
        private void OnSecurityRoleOverrideChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Edit and Delete depend on the selection, so they are re-evaluated on every selection
        /// change.
        /// </summary>
        private void OnVaultTemplatesSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
