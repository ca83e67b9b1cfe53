/*
 * Shows import candidates in a table through an array controller, each one checked by default,
 * with a context menu to edit, select all or unselect all. LoadItems must run first: it fills the
 * exported importItems array, sorting by group and then by name, and skips connections whose type
 * the application rejects. AwakeFromNib builds the menu and watches the controller's selection.
 * That selection sets CanEdit, and the Edit item's enabled state is bound to CanEdit. Editing
 * works on a clone and writes it back only when the editor reports a change, and Release removes
 * the selection observer.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.Mac.Utils;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ImportItemsViewController")]
    public partial class ImportItemsViewController : BaseViewController, IToolStripMenuItemContainer
    {
        /// <summary>
        /// Backing store for the "importItems" key; LoadItems appends to it and never clears it, so
        /// a second call adds duplicates.
        /// </summary>
        readonly NSMutableArray importItemsMut = new NSMutableArray();

        private bool _canEdit;
        [Export("canEdit")]
	    public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                // Manual will/did notifications are what let key-value observers, such as the Edit
                // menu item's enabled binding, see the new value.
                this.WillChangeValue("canEdit");
                _canEdit = value;
                this.DidChangeValue("canEdit");
            }
        }

        private bool _changeID = true;
        [Export("changeID")]
        public bool ChangeID
        {
            get { return _changeID; }
            set
            {
                this.WillChangeValue("changeID");
                _changeID = value;
                this.DidChangeValue("changeID");
            }
        }

        /// <summary>
        /// Checkbox built in code, not from the nib, and shown through AdditionalDialogControls; it
        /// stays an untitled plain button until LoadItems configures it and binds it to changeID.
        /// </summary>
        private NSButton cbSelectedAll = new NSButton();

	    public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
	    {
	        get { return new[] { cbSelectedAll }; }
	    }

        [Export("btnEditLabel")]
        public string BtnEditLabel
        {
            // Localized edit text with an ellipsis appended, used as the Edit menu item's title.
            get { return UIResources.butEdit + "..."; }
        }

        [Export("importItems")]
        private NSMutableArray ImportItems
        {
            get { return importItemsMut; }
        }

        [Outlet]
        private NSArrayController acImportItems { get; set; }

        [Outlet]
        private NSTableView tvImportItems { get; set; }

        public ImportItemsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportItemsViewController(NSCoder coder) : base(coder)
        {
        }

        public ImportItemsViewController() : base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59824), NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Cast throws InvalidCastException if the loaded view is not an ImportItemsView.
        /// </summary>
        public new ImportItemsView View
        {
            get { return (ImportItemsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var menu = new NSMenu();
            var mnuEdit = new ToolStripMenuItem
            {
                Title = BtnEditLabel,
                Command = new Command
                {
                    Handler = mnuEditClick,
                    Target = this
                }
            };
            // Keeps Edit disabled while the table has no selection, because CanEdit tracks the
            // controller's selectedObjects.
            mnuEdit.Bind("enabled".ToNSString(), this, "canEdit", ObjectHelper.NSDictionaryEmpty);
            menu.AddItem(mnuEdit);

            menu.AddItem(new ToolStripMenuItem
            {
                Title = UIResources.butSelectAll,
                Command = new Command
                {
                    Handler = mnuSelectAllClick,
                    Target = this
                }
            });

            menu.AddItem(new ToolStripMenuItem
            {
                Title = UIResources.butUnselectAll,
                Command = new Command
                {
                    Handler = mnuUnselectAllClick,
                    Target = this
                }
            });

            tvImportItems.Menu = menu;

            // Context zero must match the RemoveObserver call in Release; ObserveValue handles
            // these notifications.
            acImportItems.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public void LoadItems(ImportItem[] items)
        {
            foreach (var importItem in items)
            {
                // Runs for every item, including connections dropped by the type check below.
                importItem.ExistList = Kernel.ImportExportService.ExistList(importItem.Host, importItem.Host);
            }

            // Ordinal order, so uppercase sorts before lowercase: groups "Zeta", "alpha" stay in
            // that order, and within equal groups names "c", "a" become "a", "c"; a null group
            // sorts before any non-null one.
            Array.Sort(items, (item, item2) => item.Group == item2.Group
                               ? string.CompareOrdinal(item.Name, item2.Name)
                               : string.CompareOrdinal(item.Group, item2.Group));

            foreach (var importItem in items)
            {
                var connection = importItem.Tag as Connection;

                if (connection != null)
                {
                    // Only Connection tags are filtered; items with any other tag are always
                    // added.
                    if (!ApplicationManager.Descriptor.IsValidConnectionType(connection.ConnectionType))
                        continue;
                }

                var item = new ImportItemModel(importItem) {Selected = true};

                if (connection != null)
                {
                    // A blank ImportSource keeps whatever Source the model was given.
                    if (!string.IsNullOrWhiteSpace(connection.ImportSource))
                        item.Source = connection.ImportSource;
                }

                ImportItems.Add(item);
            }

            cbSelectedAll.SetButtonType(NSButtonType.Switch);
            cbSelectedAll.Title = UIResources.lblChangeID;
            cbSelectedAll.Bind("value", this, "changeID", (NSObjectExtensions.BindingOptions)null);
        }

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
            // Don't forget to check for the observed object
			if (observedObject == acImportItems)
			{
                if (keyPath == "selectedObjects")
                {
				    // Any selection, even several rows, enables editing; an empty selection
				    // disables it.
				    CanEdit = acImportItems.SelectedObjects.Length != 0;
                    return;
                }
			}

			// Notifications not handled above go to the base class.
			base.ObserveValue(keyPath, observedObject, change, context);
		}

        public NSObject ToNSObject()
        {
            return this;
        }

        /// <summary>
        /// Lets every menu item through; the Edit item is enabled or disabled by its binding
        /// instead.
        /// </summary>
        public bool ValidateMenuItem(ToolStripMenuItem item)
        {
            return true;
        }

        public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
        {
            // Throws if the item has no ShouldEnable delegate; the toolbar item's state mirrors
            // the delegate's result.
            item.Enabled = toolStripItem.ShouldEnable.Invoke();
            return item.Enabled;
        }

        /// <summary>
        /// If the base release fails, the observer stays attached and false is returned.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            acImportItems.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Each exported menu selector funnels through the EventArgs overload into the matching
        /// button action, so menu and button behave the same.
        /// </summary>
        [Export("mnuEditClick:")]
        private void mnuEditClick(NSObject sender)
        {
            mnuEditClick(sender, null);
        }

        private void mnuEditClick(object sender, EventArgs e)
        {
            btnEditClick((NSObject)sender);
        }

        [Export("mnuSelectAllClick:")]
        private void mnuSelectAllClick(NSObject sender)
        {
            mnuSelectAllClick(sender, null);
        }

        private void mnuSelectAllClick(object sender, EventArgs e)
        {
            btnSelectAllClick((NSObject)sender);
        }

        [Export("mnuSelectNewClick:")]
        private void mnuSelectNewClick(NSObject sender)
        {
            mnuSelectNewClick(sender, null);
        }

        private void mnuSelectNewClick(object sender, EventArgs e)
        {
            btnSelectNewClick((NSObject)sender);
        }

        [Export("mnuUnselectAllClick:")]
        private void mnuUnselectAllClick(NSObject sender)
        {
            mnuUnselectAllClick(sender, null);
        }

        private void mnuUnselectAllClick(object sender, EventArgs e)
        {
            btnUnselectAllClick((NSObject)sender);
        }

        [Action("btnEditClick:")]
        private void btnEditClick(NSObject sender)
        {
            // Only the first selected row is edited, even when several are selected.
            if (acImportItems.SelectedObjects == null || acImportItems.SelectedObjects.Length == 0)
                return;

            var importItem = acImportItems.SelectedObjects[0] as ImportItemModel;

            if (importItem == null)
                return;

            var connection = importItem.ImportItem.Tag as Connection;

            if (connection == null)
                return;

            // Editing a clone means a cancelled editor leaves the item's original Tag untouched.
            connection = connection.Clone(false, true);

            // open editor
            var connectionEditorParameters = new ConnectionEditorParameters
            {
                Connection = connection
            };
            var connectionEditorResult = Kernel.UIService.ShowConnectionEditor(connectionEditorParameters) as ConnectionEditorResult;
            // A null or differently typed editor result ends the edit without changes.
            if (connectionEditorResult == null)
                return;

            // Copies fields back and swaps the clone into Tag only when the editor reports a
            // change.
            if (connectionEditorResult.Edited)
            {
                importItem.Group = connection.Group;
                importItem.Name = connection.Name;

                // Web browser entries show their URL as the host rather than the Host field.
                if (connection.ConnectionType == ConnectionType.WebBrowser)
                    importItem.Host = connection.DataEntry.Url;
                else
                    importItem.Host = connection.Host;

                importItem.ExistList = Kernel.ImportExportService.ExistList(connection.Host, connection.Host);
                importItem.ImportItem.Tag = connection;
            }
        }

        /// <summary>
        /// Disposes each outlet and nulls it so that a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acImportItems != null)
            {
                acImportItems.Dispose();
                acImportItems = null;
            }

            if (tvImportItems != null)
            {
                tvImportItems.Dispose();
                tvImportItems = null;
            }
        }
    }
}
