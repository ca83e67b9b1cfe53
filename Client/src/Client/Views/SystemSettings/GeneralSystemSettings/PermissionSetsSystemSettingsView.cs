/*
 * Shows the data source's permission sets as a sortable tree of allow/deny icons and lets the user
 * add, edit and delete them before the settings are saved. At construction the view puts generated
 * default sets and then the stored sets into the permissionSets list, which is the working copy.
 * The tree store is rebuilt from that list, and each row keeps its PermissionSet object in the
 * last column. Selection reads back through the sorting model to reach that object, and the Edit
 * and Delete buttons are disabled for generated defaults. Save writes back only the non-generated
 * sets, so defaults are not stored by this view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Windows.Permissions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
    /// <summary>
    /// Settings page for permission sets; it edits the in-memory permissionSets list and hands it
    /// to the data source settings only when Save is called.
    /// </summary>
    public class PermissionSetsSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Column indexes into storePermissionSets; they must match both the store's column layout
        /// in the builder definition and the argument order of AppendValues in AddPermissionSet, or
        /// icons land under the wrong headings.
        /// </summary>
        private const int TREE_COL_NAME = 0;
        private const int TREE_COL_VIEW = 1;
        private const int TREE_COL_ADD = 2;
        private const int TREE_COL_EDIT = 3;
        private const int TREE_COL_DELETE = 4;
        private const int TREE_COL_MOVE = 5;
        private const int TREE_COL_VIEW_PASSWORD = 6;
        private const int TREE_COL_VIEW_SENSITIVE = 7;
        private const int TREE_COL_EXECUTE = 8;
        private const int TREE_COL_EDIT_PERMISSION = 9;
        private const int TREE_COL_PASSWORD_HISTORY = 10;
        private const int TREE_COL_ENTRY_HISTORY = 11;
        private const int TREE_COL_VIEW_ATTACHMENT = 12;
        private const int TREE_COL_ATTACHMENT = 13;
        private const int TREE_COL_HANDBOOK = 14;
        private const int TREE_COL_EDIT_HANDBOOK = 15;
        private const int TREE_COL_DELETE_HANDBOOK = 16;
        private const int TREE_COL_EDIT_ASSET = 17;
        private const int TREE_COL_REMOTE_TOOLS = 18;
        private const int TREE_COL_INVENTORY = 19;
        /// <summary>
        /// Holds the PermissionSet object itself rather than a displayed value, so selection
        /// lookups, sort functions and row removal can all get back to the model object.
        /// </summary>
        private const int TREE_COL_VALUE = 20;

        /// <summary>
        /// Widgets bound by name through builder.Autoconnect; they stay null until that call runs
        /// in the private constructor.
        /// </summary>
        [Builder.Object]
        private readonly Button butEdit;
        [Builder.Object]
        private readonly Button butAdd;
        [Builder.Object]
        private readonly Button butDelete;
        [Builder.Object]
        private readonly TreeView tvPermissionSets;
        [Builder.Object]
        private readonly TreeStore storePermissionSets;
        [Builder.Object]
        private readonly TreeModelSort sortedPermissionSets;
        [Builder.Object]
        private readonly TreeViewColumn colView;
        [Builder.Object]
        private readonly TreeViewColumn colAdd;
        [Builder.Object]
        private readonly TreeViewColumn colEdit;
        [Builder.Object]
        private readonly TreeViewColumn colDelete;
        [Builder.Object]
        private readonly TreeViewColumn colMove;
        [Builder.Object]
        private readonly TreeViewColumn colViewPassword;
        [Builder.Object]
        private readonly TreeViewColumn colViewSensitive;
        [Builder.Object]
        private readonly TreeViewColumn colConnectExecute;
        [Builder.Object]
        private readonly TreeViewColumn colEditPermission;
        [Builder.Object]
        private readonly TreeViewColumn colPasswordHistory;
        [Builder.Object]
        private readonly TreeViewColumn colEntryHistory;
        [Builder.Object]
        private readonly TreeViewColumn colViewAttachment;
        [Builder.Object]
        private readonly TreeViewColumn colAddEditDeleteAttachment;
        [Builder.Object]
        private readonly TreeViewColumn colViewHandbook;
        [Builder.Object]
        private readonly TreeViewColumn colEditHandbook;
        [Builder.Object]
        private readonly TreeViewColumn colDeleteHandbook;
        [Builder.Object]
        private readonly TreeViewColumn colEditAsset;
        [Builder.Object]
        private readonly TreeViewColumn colRemoteTools;
        [Builder.Object]
        private readonly TreeViewColumn colInventory;

        /// <summary>
        /// Working list of every set shown, generated defaults included; the tree store mirrors it
        /// and Save filters it.
        /// </summary>
        private readonly List<PermissionSet> permissionSets = new List<PermissionSet>();

        /// <summary>
        /// Creates a fresh builder for the UI definition and passes it to the private constructor,
        /// which needs it both for the base widget and for autoconnecting fields.
        /// </summary>
        public PermissionSetsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// The base view takes the builder object named "PermissionSetsSystemSettingsView" as its
        /// root widget.
        /// </summary>
        private PermissionSetsSystemSettingsView(Gtk.Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject("PermissionSetsSystemSettingsView"))
        {
            // Must run before translation and loading, because both read the [Builder.Object]
            // fields that Autoconnect fills in.
            builder.Autoconnect(this);
            this.Translate();
            this.CustomTranslate();

            // Loads from the editable copy of the data source settings, the same kind of object
            // that Save later receives.
            this.LoadConnectionInControls(this.Engine.DataSource.GetEditDataSourceSettings());
        }

        /// <summary>
        /// Replaces the settings' PermissionSets with every set in the working list except
        /// generated defaults, and always reports success. For example, with two generated defaults
        /// plus sets A and B in the list, only A and B are written.
        /// </summary>
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.PermissionSets = permissionSets.Where(p => !PermissionSetManager.IsGeneratedDefaultPermissionSet(p.ID)).ToArray();
            return true;
        }

        /// <summary>
        /// Returns the PermissionSet of the first selected row, or null when nothing is selected or
        /// the path cannot be resolved.
        /// </summary>
        private PermissionSet CurrentPermissionSet
        {
            get
            {
                var treePaths = this.tvPermissionSets.Selection.GetSelectedRows();

                if (treePaths.IsEmpty())
                {
                    return null;
                }

                // With several rows selected, only the first path is used.
                var treePath = treePaths[0];

                if (treePath == null)
                {
                    return null;
                }

                // Selection paths refer to the sorted model, so the iterator must come from
                // sortedPermissionSets and not from the underlying store.
                if (this.sortedPermissionSets.GetIter(out var iter, treePath))
                {
                    return (PermissionSet) this.sortedPermissionSets.GetValue(iter, TREE_COL_VALUE);
                }

                return null;
            }
        }

        /// <summary>
        /// Sets each permission column's heading from the localized text of the matching
        /// SecurityRoleRight value; the name column is not touched here.
        /// </summary>
        private void CustomTranslate()
        {
            this.colView.Title = LocalizationManager.GetEnumText(SecurityRoleRight.View);
            this.colAdd.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Add);
            this.colEdit.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Edit);
            this.colDelete.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Delete);
            this.colMove.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Move);
            this.colViewPassword.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ViewPassword);
            this.colViewSensitive.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ViewSensitive);
            this.colConnectExecute.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Execute);
            this.colEditPermission.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditPermission);
            this.colPasswordHistory.Title = LocalizationManager.GetEnumText(SecurityRoleRight.PasswordHistory);
            this.colEntryHistory.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EntryHistory);
            this.colViewAttachment.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ViewAttachment);
            this.colAddEditDeleteAttachment.Title = LocalizationManager.GetEnumText(SecurityRoleRight.AddEditDeleteAttachment);
            this.colViewHandbook.Title = LocalizationManager.GetEnumText(SecurityRoleRight.ViewHandbook);
            this.colEditHandbook.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditHandbook);
            this.colDeleteHandbook.Title = LocalizationManager.GetEnumText(SecurityRoleRight.DeleteHandbook);
            this.colEditAsset.Title = LocalizationManager.GetEnumText(SecurityRoleRight.EditAsset);
            this.colRemoteTools.Title = LocalizationManager.GetEnumText(SecurityRoleRight.RemoteTools);
            this.colInventory.Title = LocalizationManager.GetEnumText(SecurityRoleRight.Inventory);
        }

        /// <summary>
        /// Fills the working list and the tree once at construction; with null settings it returns
        /// early, leaving the tree empty and the button states unset.
        /// </summary>
        private void LoadConnectionInControls(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            if (dataSourceSettings == null)
            {
                return;
            }

            // Add the generated default permissions
            var generatedPermissionSet = PermissionSetManager.GenerateDefaultPermissionSets(PermissionSetType.AllowAll);
            // Defaults are added first, so in the unsorted list they come before the stored sets.
            permissionSets.AddRange(generatedPermissionSet);


            // Stored sets are added as they are; nothing here removes duplicates of the generated
            // defaults.
            permissionSets.AddRange(dataSourceSettings.PermissionSets);

            // Builds the rows and registers the sorting before the button states are set.
            this.RefreshTreeView();

            this.SetControlStates();
        }

        /// <summary>
        /// Sorts by name ascending by default, and gives each permission column a sort function.
        /// The icons are pixbufs and cannot be compared, so every function reads the PermissionSet
        /// from TREE_COL_VALUE and compares the matching boolean property with CompareBooleans.
        /// </summary>
        private void InitSort()
        {
            // TREE_COL_NAME has no custom function; it uses the model's default comparison of the
            // name string.
            this.sortedPermissionSets.SetSortColumnId(TREE_COL_NAME, SortType.Ascending);

            // Same pattern for each column below: denied (false) sorts before allowed (true) when
            // ascending.
            this.sortedPermissionSets.SetSortFunc(TREE_COL_VIEW, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.View, permissionSet2.View);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_ADD, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Add, permissionSet2.Add);
            });

            // Registers a function for TREE_COL_ADD again, with the same comparison as the one
            // above.
            this.sortedPermissionSets.SetSortFunc(TREE_COL_ADD, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Add, permissionSet2.Add);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_EDIT, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Edit, permissionSet2.Edit);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_DELETE, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Delete, permissionSet2.Delete);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_MOVE, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Move, permissionSet2.Move);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_VIEW_PASSWORD, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.ViewPassword, permissionSet2.ViewPassword);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_VIEW_SENSITIVE, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.ViewSensitiveInformation, permissionSet2.ViewSensitiveInformation);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_EXECUTE, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Execute, permissionSet2.Execute);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_EDIT_PERMISSION, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.EditSecurity, permissionSet2.EditSecurity);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_PASSWORD_HISTORY, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.PasswordHistory, permissionSet2.PasswordHistory);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_ENTRY_HISTORY, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.ConnectionHistory, permissionSet2.ConnectionHistory);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_VIEW_ATTACHMENT, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Attachment, permissionSet2.Attachment);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_ATTACHMENT, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.EditAttachment, permissionSet2.EditAttachment);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_HANDBOOK, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Handbook, permissionSet2.Handbook);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_EDIT_HANDBOOK, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.EditHandbook, permissionSet2.EditHandbook);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_DELETE_HANDBOOK, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.DeleteHandbook, permissionSet2.DeleteHandbook);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_EDIT_ASSET, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                // The edit-asset column sorts by the EditInformation property, the same property
                // AddPermissionSet uses for that column's icon.
                return CompareBooleans(permissionSet1.EditInformation, permissionSet2.EditInformation);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_REMOTE_TOOLS, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.RemoteTools, permissionSet2.RemoteTools);
            });

            this.sortedPermissionSets.SetSortFunc(TREE_COL_INVENTORY, (model, iter1, iter2) =>
            {
                var permissionSet1 = (PermissionSet) model.GetValue(iter1, TREE_COL_VALUE);
                var permissionSet2 = (PermissionSet) model.GetValue(iter2, TREE_COL_VALUE);

                return CompareBooleans(permissionSet1.Inventory, permissionSet2.Inventory);
            });
        }

        /// <summary>
        /// Rebuilds every row from permissionSets. Row icons are built once, when a row is
        /// appended, so changed values only show after a rebuild.
        /// </summary>
        private void RefreshTreeView()
        {
            // Clearing first avoids duplicate rows, since AddPermissionSet appends without
            // checking the store.
            this.storePermissionSets.Clear();

            // Each set is already in permissionSets, so AddPermissionSet only appends a row and
            // does not grow the list while it is being enumerated.
            foreach (var variable in permissionSets)
            {
                AddPermissionSet(variable);
            }

            // Re-registers the sort column and functions after each rebuild.
            this.InitSort();
        }

        /// <summary>
        /// Enables Edit and Delete only for a selected set that is not a generated default. The Add
        /// button is never changed here.
        /// </summary>
        private void SetControlStates()
        {
            if (this.CurrentPermissionSet == null)
            {
                // With no selection, both buttons are disabled so OnEdit and OnDelete are not
                // reached without a current set.
                this.butDelete.Sensitive = this.butEdit.Sensitive = false;
                return;
            }

            // Generated defaults are read-only in this view: both buttons use the same test on the
            // set's ID.
            this.butEdit.Sensitive = !PermissionSetManager.IsGeneratedDefaultPermissionSet(this.CurrentPermissionSet.ID);
            this.butDelete.Sensitive = !PermissionSetManager.IsGeneratedDefaultPermissionSet(this.CurrentPermissionSet.ID);
        }

        /// <summary>
        /// Handler wired through the builder's signal connections; it recomputes the button states
        /// on every selection change.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Opens the edit window in add mode for a new set. Only an OK response adds a row; any
        /// other response discards the new set.
        /// </summary>
        private void OnAdd(object sender, EventArgs args)
        {
            // The new set is constructed from a freshly generated GUID string.
            var permissionSet = new PermissionSet(Guid.NewGuid().ToString());

            // The window receives the current working list along with the new set; the final
            // argument is true here and false in OnEdit.
            var window = new EditPermissionSetWindow(permissionSet, permissionSets, true);

            // When OK
            if (window.Run() == (int) ResponseType.Ok)
            {
                // Uses the window's CurrentPermissionSet, which AddPermissionSet appends to the
                // store and, because it is not yet in the list, to permissionSets.
                this.AddPermissionSet(window.CurrentPermissionSet);
                this.SetControlStates();
            }

            // Destroy window
            window.Dispose();
        }

        /// <summary>
        /// Opens the edit window on the selected set. The button is disabled with no selection or a
        /// generated default, so this normally runs with a user-defined set.
        /// </summary>
        private void OnEdit(object sender, EventArgs args)
        {
            var window = new EditPermissionSetWindow(this.CurrentPermissionSet, permissionSets, false);

            // When OK
            if (window.Run() == (int) ResponseType.Ok)
            {
                // A full rebuild is needed because the row's icons are snapshots taken when it was
                // appended. The rebuild reads permissionSets, so edits only appear through the
                // objects held in that list.
                RefreshTreeView();
            }

            // Destroy window
            window.Dispose();
        }

        /// <summary>
        /// Appends one row holding the name, an allow or deny icon for each of the permission
        /// columns in TREE_COL order, and the set itself; it then adds the set to the working list
        /// unless the list already contains it.
        /// </summary>
        private void AddPermissionSet(PermissionSet permissionSet)
        {
            // Argument order here defines the store columns: index 0 is the name, 1 through 19 are
            // icons, and 20 is the object, matching the TREE_COL constants. A true property gives
            // the success icon and false gives the error icon.
            storePermissionSets.AppendValues(
                permissionSet.Name,
                permissionSet.View ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Add ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Edit ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Delete ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Move ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.ViewPassword ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.ViewSensitiveInformation ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Execute ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.EditSecurity ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.PasswordHistory ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.ConnectionHistory ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Attachment ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.EditAttachment ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Handbook ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.EditHandbook ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.DeleteHandbook ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.EditInformation ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.RemoteTools ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),
                permissionSet.Inventory ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success).ToPixbuf() : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf(),

                permissionSet);
            // During RefreshTreeView every set is already in the list, so only sets coming from
            // OnAdd get added here.
            if (!permissionSets.Contains(permissionSet))
            {
                permissionSets.Add(permissionSet);
            }
        }

        /// <summary>
        /// Removes the set's row from the unsorted store and then removes the set from the working
        /// list; the sorting model follows the store.
        /// </summary>
        private void RemovePermissionSet(PermissionSet permissionSet)
        {
            // Holds the iterator of the matching row once the walk below finds it.
            var toRemove = TreeIter.Zero;
            // Foreach walks every row of the underlying store. The callback returns true to stop
            // at the first match and false to keep going.
            storePermissionSets.Foreach((_, _, iter) => {
                // Matches by reference identity, not Equals, so only the row holding this exact
                // object is chosen; rows whose value is not a PermissionSet are skipped.
                if (!(storePermissionSets.GetValue(iter, TREE_COL_VALUE) is PermissionSet storedPermissionSet) || !ReferenceEquals(storedPermissionSet, permissionSet))
                {
                    return false;
                }

                toRemove = iter;
                return true;
            });

            // Removes the row from the store first, and then the set from the working list.
            storePermissionSets.Remove(ref toRemove);
            permissionSets.Remove(permissionSet);
        }

        /// <summary>
        /// Asks for confirmation with the set's name before removing it; nothing happens when no
        /// set is selected or the user answers no.
        /// </summary>
        private void OnDelete(object sender, EventArgs args)
        {

            if (this.CurrentPermissionSet == null)
            {
                return;
            }

            // CurrentPermissionSet is re-read from the selection on each use, so the name shown
            // and the set removed both come from the row selected at the time.
            if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, CurrentPermissionSet.Name)))
            {
                RemovePermissionSet(CurrentPermissionSet);
                // The removed row was selected, so the button states are recomputed for whatever
                // the selection now is.
                SetControlStates();
            }

        }

        /// <summary>
        /// Orders booleans with false before true, returning -1, 0 or 1. For example, (false, true)
        /// gives -1, (true, false) gives 1, and (true, true) or (false, false) gives 0.
        /// </summary>
        internal static int CompareBooleans(bool bool1, bool bool2)
        {
            // The only negative case: the first value is false and the second is true.
            if (!bool1 & bool2)
            {
                return -1;
            }

            // Any remaining unequal pair is (true, false), which sorts after.
            return bool1 == bool2 ? 0 : 1;
        }
    }
}
