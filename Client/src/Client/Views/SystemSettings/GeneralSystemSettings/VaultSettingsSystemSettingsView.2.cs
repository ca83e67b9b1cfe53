/*
 * Edits the vault-level security role override, nineteen per-right permission editors and the list
 * of vault templates in a data source's settings. The constructor creates one
 * PermissionsEditorView per right, places it on a tab box and keeps it in permissionEditors.
 * LoadSettings then fills everything from the edit copy of the settings, and SetControlStates
 * applies visibility and sensitivity. Templates are held as Connection objects in a tree store
 * that the view shows through a sorted model, so iters taken from the tree view are converted to
 * store iters before rows are read or removed. Adding, editing and deleting go through the
 * connection editor or a confirmation and change only the store. Save writes the combo, every
 * editor and all template rows back to the settings.
 */
namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    using Client.Helpers;
    using Client.Views.Connections;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Daldevel;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Gtk;
    using Res = Daldevel.RemoteDesktopManager.Properties.Resources;
    using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public partial class VaultSettingsSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// The override combo's enum value is read from column 1 of its model.
        /// </summary>
        private const Int32 COMBOBOX_COLUMN_VALUE = 1;

        /// <summary>
        /// Store columns: 0 holds the template name, which is also the sort key, 1 its description,
        /// and 2 the Connection object that Save and the handlers read.
        /// </summary>
        private const Int32 MODEL_NAME_COLUMN_ID = 0;
        private const Int32 MODEL_DESCRIPTION_COLUMN_ID = 1;
        private const Int32 MODEL_ITEM_COLUMN_ID = 2;

        [Builder.Object] private readonly Gtk.Frame framePermissions;
        [Builder.Object] private readonly Gtk.Frame frameTemplates;
        [Builder.Object] private readonly Gtk.Box generalBox;
        [Builder.Object] private readonly Gtk.Box securityBox;
        [Builder.Object] private readonly Gtk.Box attachmentsBox;
        [Builder.Object] private readonly Gtk.Box handbookBox;
        [Builder.Object] private readonly Gtk.Box moreBox;
        [Builder.Object] private readonly Gtk.Box rootBox;
        [Builder.Object] private readonly Gtk.Notebook notebookRole;
        [Builder.Object] private readonly Gtk.Button butAddTemplate;
        [Builder.Object] private readonly Gtk.Button butEditTemplate;
        [Builder.Object] private readonly Gtk.Button butDeleteTemplate;
        [Builder.Object] private readonly Gtk.ComboBox cbSecurityRoleOverride;
        [Builder.Object] private readonly Gtk.TreeView tvVaultTemplates;
        /// <summary>
        /// storeVaultTemplates holds the rows and sortStoreVaultTemplates is the sorted model the
        /// tree view shows; their iters and paths differ and are mapped with ConvertIterToChildIter
        /// and ConvertChildIterToIter.
        /// </summary>
        [Builder.Object] private readonly Gtk.TreeStore storeVaultTemplates;
        [Builder.Object] private readonly Gtk.TreeModelSort sortStoreVaultTemplates;

        public VaultSettingsSystemSettingsView(BaseConnectionDataSource dataSource) :
            this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Each editor is bound to one SecurityRoleRight; Load, Save and SetControlStates reach the
        /// editors only through this list, so an editor added to a box but not to the list would
        /// never be loaded, saved or enabled.
        /// </summary>
        private readonly List<PermissionsEditorView> permissionEditors = new List<PermissionsEditorView>();

        private VaultSettingsSystemSettingsView(BaseConnectionDataSource dataSource,
            Builder builder) : base(builder.GetRawOwnedObject("VaultSettingsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            PermissionsEditorView permissionsEditor;

            // Every editor is created with AllowNever set; the rights are spread over the general,
            // security, attachments, handbook and more boxes.
            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.AddConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.AddFolder,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.RenameConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.DuplicateConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.ExternalCopyConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.ExportConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.MoveConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.DeleteConnection,
                AllowNever = true,
            };
            generalBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.ViewCredentials,
                AllowNever = true,
            };
            securityBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.EditCredentials,
                AllowNever = true,
            };
            securityBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.CopyPassword,
                AllowNever = true,
            };
            securityBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.ViewAttachments,
                AllowNever = true,
            };
            attachmentsBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.EditAttachments,
                AllowNever = true,
            };
            attachmentsBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.ViewDocumentation,
                AllowNever = true,
            };
            handbookBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.EditDocumentation,
                AllowNever = true,
            };
            handbookBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.SendDocumentation,
                AllowNever = true,
            };
            handbookBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.ViewLog,
                AllowNever = true,
            };
            moreBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.DeleteLog,
                AllowNever = true,
            };
            moreBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            permissionsEditor = new PermissionsEditorView() {
                RoleRight = SecurityRoleRight.RunConnection,
                AllowNever = true,
            };
            moreBox.Add(permissionsEditor);
            this.permissionEditors.Add(permissionsEditor);

            // Rows are shown sorted by template name in ascending order, whatever order they are
            // appended in.
            this.sortStoreVaultTemplates.SetSortColumnId(MODEL_NAME_COLUMN_ID, Gtk.SortType.Ascending);

            // LoadSettings must follow the editor creation above, since it loads each editor in
            // the list.
            LoadSettings(dataSource);
            SetControlStates();
        }

        private SecurityRoleOverride CurrentOverrideMode
        {
            get
            {
                if (this.cbSecurityRoleOverride.GetActiveIter(out Gtk.TreeIter iter))
                {
                    return (SecurityRoleOverride)this.cbSecurityRoleOverride.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // With no active row the mode falls back to Inherit, which shows the role tabs
                // with the editors insensitive.
                return SecurityRoleOverride.Inherit;
            }
        }

        private Connection[] SelectedTemplates
        {
            get
            {
                // Rebuilt from the current selection on every read, so an empty selection gives an
                // empty array, not null.
                var templateList = new List<Connection>();

                this.tvVaultTemplates.Selection.SelectedForeach((treeModel, path, treeIter) =>
                {
                    // Selection iters belong to the sorted model; reading the store needs the
                    // matching child iter.
                    var iter = this.sortStoreVaultTemplates.ConvertIterToChildIter(treeIter);

                    // Rows whose third column is not a Connection are skipped.
                    if (!(this.storeVaultTemplates.GetValue(iter,MODEL_ITEM_COLUMN_ID) is Connection template))
                    {
                        return;
                    }

                    templateList.Add(template);
                    });

                return templateList.ToArray();
            }
        }

        public override Boolean Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.VaultSecurityRoleOverride = this.CurrentOverrideMode;

            // Each editor writes its own right into the settings.
            foreach (var permissionsEditor in this.permissionEditors)
            {
                permissionsEditor?.SavePermissionFromControls(dataSourceSettings);
            }

            var templateList = new List<Connection>();

            // Walks the store in insertion order, not the sorted display order; returning false
            // keeps Foreach going over every row.
            this.storeVaultTemplates.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is Connection connection))
                {
                    return false;
                }

                templateList.Add(connection);

                return false;
            });

            // The collected list replaces the stored templates outright, so deleted rows drop out
            // and added ones appear.
            dataSourceSettings.VaultTemplates = templateList.ToArray();

            return true;
        }

        private void AddTemplate(Connection template, out Gtk.TreeIter iter)
        {
            // For a Group template the description comes from Root, or is empty when Root is null;
            // other types take it from Template. The iter returned belongs to the store, not the
            // sorted model.
            iter = this.storeVaultTemplates.AppendValues(new object[] {
                template.TemplateName,
                template.ConnectionType == ConnectionType.Group ? template.Root?.Description ?? String.Empty : template.Template.Description,
                template});
        }

        /// <summary>
        /// Fills the override modes, the permission editors and the vault's templates from the data
        /// source's edit copy of its settings, which Save later writes back.
        /// </summary>
        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();

            // Offers the four override modes and selects the one stored in the settings.
            global::Client.Utils.WidgetUtils.PopulateLocalizedFromList(this.cbSecurityRoleOverride,
                new[] { SecurityRoleOverride.Disabled, SecurityRoleOverride.Inherit, SecurityRoleOverride.InheritFromTop, SecurityRoleOverride.Enabled },
                settings.VaultSecurityRoleOverride);

            foreach (var permissionsEditor in this.permissionEditors)
            {
                permissionsEditor.LoadPermission(settings, false);
            }

            foreach (var template in settings.VaultTemplates)
            {
                this.AddTemplate(template, out _);
            }
        }

        private void SetControlStates()
        {
            // Both frames depend on ConnectionManager.DataSource rather than the data source
            // passed to the constructor, and stay hidden when it is null.
            this.framePermissions.Visible = ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false;
            this.frameTemplates.Visible = ConnectionManager.DataSource?.IsRootTemplatesSupported ?? false;

            // The role tabs show only for Inherit and Enabled. Inherit shows them with every
            // editor insensitive, while Enabled makes them editable.
            this.notebookRole.Visible = this.CurrentOverrideMode != SecurityRoleOverride.Disabled && this.CurrentOverrideMode != SecurityRoleOverride.InheritFromTop;


            foreach (var permissionsEditor in this.permissionEditors)
            {
                permissionsEditor.Sensitive = this.CurrentOverrideMode == SecurityRoleOverride.Enabled;
            }

            // Edit needs exactly one selected row that holds a template; delete accepts any number
            // of template rows.
            this.butEditTemplate.Sensitive = !ArrayUtils.IsNullOrEmpty(this.SelectedTemplates) && this.tvVaultTemplates.Selection.CountSelectedRows() <= 1;
            this.butDeleteTemplate.Sensitive = !ArrayUtils.IsNullOrEmpty(this.SelectedTemplates);
        }

        private void OnAddTemplate(object sender, EventArgs args)
        {
            // A new template is a Group instance.
            var template = ConnectionManager.CreateConnectionInstance(ConnectionType.Group);

            // The template is added only when the editor returns OK; any other result discards it.
            if (ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = template,
                ConnectionEditMode = ConnectionEditMode.Template,
            }) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.AddTemplate(template, out var iter);

            this.tvVaultTemplates.Selection.UnselectAll();
            // The new row is selected through the sorted model, so its store iter is converted
            // first.
            this.tvVaultTemplates.Selection.SelectIter(this.sortStoreVaultTemplates.ConvertChildIterToIter(iter));

            this.SetControlStates();
        }

        private void OnDeleteTemplate(object sender, EventArgs args)
        {
            if (ArrayUtils.IsNullOrEmpty(this.SelectedTemplates))
            {
                return;
            }

            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedTemplates))
            {
                return;
            }

            var paths = new List<Gtk.TreePath>();

            this.tvVaultTemplates.Selection.SelectedForeach((treeModel, path, treeIter) =>
            {
                // Each path is copied so that it stays usable after the callback returns.
                paths.Add(path.Copy());
            });

            // Rows are removed from last to first so that earlier paths keep pointing at the right
            // rows. With rows 1 and 3 selected, removing row 1 first would shift the old row 3 to
            // 2, while removing row 3 first leaves path 1 correct.
            paths.Reverse();

            foreach (var path in paths)
            {
                // A path that no longer resolves is skipped; removal happens in the store, through
                // the child iter of the sorted row.
                if (this.sortStoreVaultTemplates.GetIter(out Gtk.TreeIter iter, path))
                {
                    Gtk.TreeIter childIter = this.sortStoreVaultTemplates.ConvertIterToChildIter(iter);
                    this.storeVaultTemplates.Remove(ref childIter);
                }
            }

            this.SetControlStates();
        }

        private void OnEditTemplate(object sender, EventArgs args)
        {
            // Editing is limited to a single selected row, matching the edit button's sensitivity.
            if (ArrayUtils.IsNullOrEmpty(this.SelectedTemplates) || this.tvVaultTemplates.Selection.CountSelectedRows() > 1)
            {
                return;
            }

            var editTemplate = this.SelectedTemplates[0];

            if (editTemplate == null)
            {
                return;
            }

            // On any result but OK the row is left as it was; otherwise the row is refreshed below
            // from editTemplate itself.
            if (ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = editTemplate,
                ConnectionEditMode = ConnectionEditMode.Template,
            }) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.storeVaultTemplates.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is Connection template))
                {
                    return false;
                }

                // Rows are matched by ID, compared through their string forms.
                if (template.ID.ToString() != editTemplate.ID.ToString())
                {
                    return false; 
                }

                model.SetValue(iter, MODEL_NAME_COLUMN_ID, editTemplate.TemplateName);
                model.SetValue(iter, MODEL_DESCRIPTION_COLUMN_ID, editTemplate.ConnectionType == ConnectionType.Group ? editTemplate.Root?.Description ?? String.Empty : editTemplate.Template.Description);
                model.SetValue(iter, MODEL_ITEM_COLUMN_ID, editTemplate);

                // Returning true stops the walk once the first matching row has its name,
                // description and object refreshed.
                return true;
            });

            this.SetControlStates();
        }

        private void OnSecurityRoleOverrideChanged(object sender, EventArgs args)
        {
            // Switching the override mode changes which tabs show and whether the editors can be
            // edited.
            this.SetControlStates();
        }

        private void OnVaultTemplatesSelectionChanged(object sender, EventArgs args)
        {
            // Keeps the edit and delete buttons in step with the selection.
            this.SetControlStates();
        }
    }
}
