/*
 * Shows import candidates as a checkable table, lets the user edit a row's connection, check every
 * row, check only new rows or clear every check, and reports which items stay checked. LoadItems
 * fills the bound importItems array by computing each item's ExistList, sorting by group then
 * name, skipping connections whose type the application descriptor rejects, and wrapping the rest
 * in ImportItemModel objects that start checked. AwakeFromNib builds the table's context menu and
 * starts observing the array controller's selection, which drives CanEdit and so the Edit item's
 * enabled state. Release removes that observer. SelectedImportItems reads the checked rows back.
 */
using System;
using System.Collections.Generic;

using Foundation;

using AppKit;

using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportItemsViewController")]
    public class ImportItemsViewController : BaseViewController, IToolStripMenuItemContainer
    {
        #region (internal or property)
        /// <summary>
        /// Exported for key-value coding so the array controller in the interface can bind its
        /// content to this array.
        /// </summary>
        [Export("importItems")]
        NSMutableArray importItems { get { return _importItems; } }
        #endregion

        #region Variables
        [Outlet]
        NSArrayController acImportItems { get; set; }
        [Outlet]
        NSTableView tvImportItems { get; set; }
        private bool _canEdit;
        private readonly NSMutableArray _importItems = new NSMutableArray();
        private readonly NSButton _btnChangeId = new NSButton();
        /// <summary>
        /// Starts true, so the change-ID checkbox is checked unless the user clears it.
        /// </summary>
        private bool _changeId = true;
        #endregion

        #region Constructors
        public ImportItemsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportItemsViewController(NSCoder coder) : base(coder)
        {
        }

        public ImportItemsViewController() : base("Forms/ImportExport/ImportItemsViewController", NSBundle.MainBundle)
        {

        }

        #endregion

        #region Overrides

        /// <summary>
        /// The checkbox is handed to the hosting dialog rather than placed in this view; its title
        /// and binding are only set in LoadItems.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _btnChangeId };
        #endregion

        #region Binding properties or IBOutlet

        [Export("btnEditLabel")]
        public string BtnEditLabel => UIResources.butEdit + "...";

        [Export("canEdit")]
        public bool CanEdit {
            get { return _canEdit; }
            set
            {
                // Will/DidChangeValue notify key-value observers, so the Edit menu item bound to
                // "canEdit" in AwakeFromNib updates its enabled state.
                WillChangeValue("canEdit");
                _canEdit = value;
                DidChangeValue("canEdit");
            }
        }

        [Export("changeID")]
        public bool ChangeID
        {
            get { return _changeId; }
            set
            {
                WillChangeValue("changeID");
                _changeId = value;
                DidChangeValue("changeID");
            }
        }


        #endregion

        #region IBAction

        /// <summary>
        /// Edits the first selected row; a missing selection, a row that is not an ImportItemModel,
        /// a tag that is not a Connection or a null editor result each return without changing
        /// anything.
        /// </summary>
        [Action("btnEditClick:")]
        void btnEditClick(NSObject sender)
        {
            if (acImportItems.SelectedObjects == null || acImportItems.SelectedObjects.Length == 0)
                return;

            var item = acImportItems.SelectedObjects[0] as ImportItemModel;
            if (item == null)
                return;

            var conn = item.ImportItem.Tag as Connection;
            if (conn == null)
                return;

            // The editor gets the value returned by Clone, and that value, not the original tag,
            // is stored back below only when the editor reports an edit.
            conn = conn.Clone(false, true);

            var param = new ConnectionEditorParameters {Connection = conn};

            var result = Kernel.UIService.ShowConnectionEditor(param) as ConnectionEditorResult;
            if (result == null)
                return;

            if (result.Edited)
            {
                item.Group = conn.Group;
                item.Name = conn.Name;

                // Web browser connections show their URL in the host column; other types show
                // Host.
                if (conn.ConnectionType == ConnectionType.WebBrowser)
                    item.Host = conn.DataEntry.Url;
                else
                    item.Host = conn.Host;

                // Recomputes the existence list for the edited host, so "select new" reflects the
                // edit; both arguments are the host, as in LoadItems.
                item.ExistList = Kernel.ImportExportService.ExistList(conn.Host, conn.Host);
                item.ImportItem.Tag = conn;
            }
        }

        [Action("btnSelectAllClick:")]
        private void btnSelectAllClick(NSObject sender)
        {
            foreach (var item in importItems.ToManagedArray<ImportItemModel>())
                item.Selected = true;
        }

        [Action("btnSelectNewClick:")]
        private void btnSelectNewClick(NSObject sender)
        {
            // A row counts as new when its ExistList is null, empty or whitespace: an item with
            // ExistList "" is checked, one with a non-blank list is cleared.
            foreach (var item in importItems.ToManagedArray<ImportItemModel>())
                item.Selected = String.IsNullOrWhiteSpace(item.ExistList);
        }

        [Action("btnUnselectAllClick:")]
        private void btnUnselectAllClick(NSObject sender)
        {
            foreach (var item in importItems.ToManagedArray<ImportItemModel>())
                item.Selected = false;
        }

        /// <summary>
        /// The exported variants are Objective-C selectors; the (object, EventArgs) overloads match
        /// the Command handlers set in AwakeFromNib. Both routes end in the button actions above.
        /// </summary>
        [Export("mnuEditClick:")]
        private void mnuEditClick(NSObject sender) => mnuEditClick(sender, null);

        private void mnuEditClick(object sender, EventArgs evt) => btnEditClick((NSObject)sender);

        [Export("mnuSelectAllClick:")]
        private void mnuSelectAllClick(NSObject sender) => mnuSelectAllClick(sender, null);

        private void mnuSelectAllClick(object sender, EventArgs evt) => btnSelectAllClick((NSObject)sender);

        [Export("mnuSelectNewClick:")]
        private void mnuSelectNewClick(NSObject sender) => mnuSelectNewClick(sender, null);

        private void mnuSelectNewClick(object sender, EventArgs evt) => btnSelectNewClick((NSObject)sender);

        [Export("mnuUnselectAllClick:")]
        private void mnuUnselectAllClick(NSObject sender) => mnuUnselectAllClick(sender, null);

        private void mnuUnselectAllClick(object sender, EventArgs evt) => btnUnselectAllClick((NSObject)sender);

        #endregion

        #region Methods

        /// <summary>
        /// Each outlet is null-checked and set to null after disposal, so a second call does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acImportItems != null)
            {
                acImportItems.Dispose ();
                acImportItems = null;
            }

            if (tvImportItems != null)
            {
                tvImportItems.Dispose ();
                tvImportItems = null;
            }
        }

        /// <summary>
        /// Returns the wrapped ImportItem of every checked row in array order, which is the sorted
        /// order from LoadItems; returns an empty array when nothing is checked.
        /// </summary>
        public ImportItem[] SelectedImportItems
        {
            get
            {
                var selectedItems = new List<ImportItem>();

                foreach (var item in importItems.ToManagedArray<ImportItemModel>())
                {
                    if (item.Selected)
                        selectedItems.Add(item.ImportItem);
                }

                return selectedItems.ToArray();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var menu = new NSMenu();
            var menuEdit = new ToolStripMenuItem { Title = BtnEditLabel, Command = new Command { Handler = mnuEditClick, Target = this } };
            // The Edit item's enabled state follows canEdit, which ObserveValue sets from the
            // table selection.
            menuEdit.Bind("enabled".ToNSString(), this, "canEdit", ObjectHelper.NSDictionaryEmpty);

            menu.AddItem (menuEdit);
            menu.AddItem(new ToolStripMenuItem { Title = UIResources.butSelectAll, Command = new Command { Handler = mnuSelectAllClick, Target = this }});
            menu.AddItem(new ToolStripMenuItem { Title = UIResources.butUnselectAll, Command = new Command { Handler = mnuUnselectAllClick, Target = this } });

            tvImportItems.Menu = menu;
            // Every selection change then reaches ObserveValue; the matching RemoveObserver is in
            // Release.
            acImportItems.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public ImportItemsView View => (ImportItemsView)base.View;

        public void LoadItems(ImportItem[] items)
        {
            // ExistList is set on every passed item before sorting and filtering, including items
            // skipped below.
            foreach (var item in items)
                item.ExistList = Kernel.ImportExportService.ExistList(item.Host, item.Host);

            // Ordinal order by group, then by name: groups "B" and "A" put "A" first; within group
            // "A", names "y" and "x" put "x" first. The == test treats two null groups as equal,
            // so they are ordered by name.
            Array.Sort(items, delegate (ImportItem x, ImportItem y)
            {
                if (x.Group == y.Group)
                    return string.CompareOrdinal(x.Name, y.Name);

                return string.CompareOrdinal(x.Group, y.Group);
            });

            foreach (var item in items)
            {
                // Items without a Connection tag are never filtered by connection type.
                var conn = item.Tag as Connection;
                if (conn != null)
                {
                    if (!ApplicationManager.Descriptor.IsValidConnectionType(conn.ConnectionType))
                        continue;
                }

                // Every added row starts checked, so importing without changes takes all accepted
                // items.
                var m = new ImportItemModel(item) {Selected = true};

                if (conn != null)
                {
                    // The model's source is replaced only when the connection carries a non-blank
                    // import source.
                    if (!String.IsNullOrWhiteSpace(conn.ImportSource))
                        m.Source = conn.ImportSource;
                }

                importItems.Add(m);
            }

            _btnChangeId.SetButtonType(NSButtonType.Switch);
            _btnChangeId.Title = UIResources.lblChangeID;
            // Binds the checkbox value two-way to ChangeID, so toggling it updates _changeId
            // through the notifying setter.
            _btnChangeId.Bind("value", this, "changeID", (NSObjectExtensions.BindingOptions)null);
        }
        #endregion

        /// <summary>
        /// Only the array controller's selectedObjects change is handled here; every other
        /// notification passes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (observedObject == acImportItems)
            {
                if ((string)keyPath == "selectedObjects")
                {
                    CanEdit = acImportItems.SelectedObjects.Length > 0;
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public NSObject ToNSObject()
        {
            return this;
        }

        public bool ValidateMenuItem(ToolStripMenuItem item)
        {
            return true;
        }

        public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
        {
            // The toolbar item's enabled state comes from the menu item's ShouldEnable, and the
            // same value is returned.
            item.Enabled = toolStripItem.ShouldEnable();
            return item.Enabled;
        }

        public override bool Release()
        {
            // The observer is removed only when the base release succeeds; on false it stays
            // registered.
            if (!base.Release())
                return false;

            acImportItems.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            return true;
        }
    }
}
