/*
 * Edits the permission sets of a data source in a table backed by an `NSArrayController`. The
 * working list holds generated vault default sets followed by the sets stored in the settings.
 * `AwakeFromNib` adds New, Delete and Edit buttons, binds the last two to the KVO property
 * `canEdit`, starts observing selection, then loads the list. New, Edit and Delete change only the
 * in-memory list and call `BuildTable` to refresh the controller. `OnBeforeOKClick` writes the
 * list back without the generated defaults, and the selection handler keeps the Delete and Edit
 * buttons disabled for those defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client.Scaffolds;

namespace Client
{
    [Register("DataSourceSettingsPermissionSetsViewController")]
    public class DataSourceSettingsPermissionSetsViewController : BgalvoTecSourceSettingsViewController, INSMenuDelegate
    {
        /// <summary>
        /// Backing field for `CanEdit`; it is true only while a set is selected and that set is not
        /// a generated default.
        /// </summary>
        private bool canEdit;
        /// <summary>
        /// Working copy that the table shows, with generated defaults first and stored sets after
        /// them; it reaches the settings only in `OnBeforeOKClick`.
        /// </summary>
        private readonly List<PermissionSet> permissionsSets = new List<PermissionSet>();

        public DataSourceSettingsPermissionSetsViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsPermissionSetsViewController(NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsPermissionSetsViewController(ConnectionEngine engine) : base(engine, "DataSourceSettingsPermissionSetsView", NSBundle.MainBundle)
        {
        }

        public new DataSourceSettingsPermissionSetsView View => (DataSourceSettingsPermissionSetsView) base.View;

        [Export("canEdit")]
        private bool CanEdit
        {
            get => canEdit;
            set
            {
                // The `WillChangeValue`/`DidChangeValue` pair sends the KVO notifications that the
                // `enabled` bindings on the Delete and Edit buttons depend on; assigning the field
                // alone would leave the buttons stale.
                WillChangeValue("canEdit");
                canEdit = value;
                DidChangeValue("canEdit");
            }
        }

        [Outlet] private Client.Controls.ActionBar acBar { get; set; }
        [Outlet] private NSArrayController acSets { get; set; }
        /// <summary>
        /// Returns null when the outlet is not connected or nothing is selected; with several rows
        /// selected it uses only the first one.
        /// </summary>
        private PermissionSetModel SelectedSet => acSets == null || acSets.SelectedObjects.Length == 0 ? null : acSets.SelectedObjects[0] as PermissionSetModel;
        [Outlet] private NSTableView tvSets { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Each selector is the method name plus a colon, so it must match the `[Action]` names
            // `New:`, `Delete:` and `Edit:` declared below.
            acBar.AddActionButton(this, new ObjCRuntime.Selector(nameof(New).EndWithColon()), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblNew);
            var butRemove = acBar.AddActionButton(this, new ObjCRuntime.Selector(nameof(Delete).EndWithColon()), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
            butRemove.Bind("enabled", this, "canEdit");
            var edit = acBar.AddActionButton(this, new ObjCRuntime.Selector(nameof(Edit).EndWithColon()), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
            edit.Bind("enabled", this, "canEdit");

            // `Initial` runs `SelectionIndexesChanged` right away, so `CanEdit` is correct before
            // the user changes the selection.
            ObservingHandler.StartObserving(acSets, "selectionIndexes", NSKeyValueObservingOptions.Initial, SelectionIndexesChanged);

            LoadPermissionsSets();
        }

        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        /// <summary>
        /// Before a context menu opens, selects the row that was right-clicked so that menu actions
        /// apply to it; `ClickedRow` is negative when the click hit no row, and then the selection
        /// is left alone.
        /// </summary>
        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            var row = tvSets.ClickedRow;
            if (row < 0)
                return;
            acSets.SelectionIndexes = new NSIndexSet((nuint) row);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (DataSourceSettingsModel == null)
                return false;

            // Generated defaults are filtered out because `LoadPermissionsSets` regenerates them
            // on every load; only user-defined sets are stored.
            DataSourceSettingsModel.DataSourceSettings.PermissionSets = permissionsSets.Where(p => !PermissionSetManager.IsGeneratedDefaultPermissionSet(p.ID)).ToArray();

            return true;
        }

        private void BuildTable()
        {
            // The selection indexes are captured before the content is replaced and put back
            // afterwards, so the selection follows index rather than object: if index 3 was
            // selected and the set at index 1 is deleted, index 3 now points at the set that used
            // to be at index 4.
            var selection = acSets != null ? acSets.SelectionIndexes : new NSIndexSet();
            var array = new NSMutableArray();

            // A new `PermissionSetModel` wraps each set on every rebuild, so models from an
            // earlier rebuild are not reused.
            foreach (var permissionsSet in permissionsSets)
                array.Add(new PermissionSetModel(Engine, permissionsSet));

            acSets.Content = array;

            acSets.SelectionIndexes = selection;
        }

        private void LoadPermissionsSets()
        {
            // Defaults are added first so they appear at the top of the table, ahead of the stored
            // sets.
            permissionsSets.AddRange(PermissionSetManager.GenerateDefaultPermissionSets(PermissionSetType.Vault));
            permissionsSets.AddRange(DataSourceSettingsModel.DataSourceSettings.PermissionSets);
            BuildTable();
        }

        private void SelectionIndexesChanged()
        {
            // False when nothing is selected (ID is null) or when the selection is a generated
            // default set.
            CanEdit = !PermissionSetManager.IsGeneratedDefaultPermissionSet(SelectedSet?.ID) && SelectedSet != null;
        }

        [Action("Delete:")]
        private void Delete(NSObject sender)
        {
            var selectedSet = SelectedSet;
            if (selectedSet == null)
                return;

            var set = selectedSet.PermissionSet;

            if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, set.Name), false) == System.Windows.Forms.DialogResult.Yes)
                permissionsSets.Remove(set);

            // The table is rebuilt whether the user confirmed the removal or not.
            BuildTable();
        }

        [Action("Edit:")]
        private void Edit(NSObject sender)
        {
            if (SelectedSet?.PermissionSet == null)
                return;

            // The sheet edits a clone, so cancelling leaves the listed set untouched; the list
            // entry is swapped for `controller.Set` only after OK.
            var clonedSet = SelectedSet.PermissionSet.Clone();

            if (PermissionSetManager.IsGeneratedDefaultPermissionSet(clonedSet.ID))
                return;

            var controller = new EditPermissionsSetViewController(Engine, clonedSet, permissionsSets.ToArray());
            try
            {
                if (controller.RunSheetForController(true) != System.Windows.Forms.DialogResult.OK)
                    return;

                // Matches by ID; if no set has that ID, `FindIndex` returns -1 and the edited
                // result is dropped.
                var index = permissionsSets.FindIndex(set => set.ID == clonedSet.ID);
                if (index != -1)
                    permissionsSets[index] = controller.Set;
            }
            finally
            {
                // Releasing in `finally` frees the sheet controller whether the user clicks OK,
                // cancels, or an exception is thrown.
                controller.Release();
            }

            BuildTable();
        }

        [Action("New:")]
        private void New(NSObject sender)
        {
            // A new set starts empty, and the sheet receives a snapshot array of the current sets.
            var controller = new EditPermissionsSetViewController(Engine, new PermissionSet(), permissionsSets.ToArray());
            try
            {
                if (controller.RunSheetForController(true) != System.Windows.Forms.DialogResult.OK)
                    return;

                permissionsSets.Add(controller.Set);
                // The table is rebuilt only after OK; on cancel the early return skips this, but
                // `finally` still runs.
                BuildTable();
            }
            finally
            {
                controller.Release();
            }
        }

        /// <summary>
        /// Disposes each connected outlet and clears it; once `acSets` is null, `SelectedSet`
        /// returns null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acBar != null)
            {
                acBar.Dispose();
                acBar = null;
            }

            if (acSets != null)
            {
                acSets.Dispose();
                acSets = null;
            }

            if (tvSets != null)
            {
                tvSets.Dispose();
                tvSets = null;
            }
        }
    }
}
