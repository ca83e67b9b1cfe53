/*
 * Dialog page for choosing one account from a Zoho Vault. Its tree model is built from the user
 * name, password and passphrase, and its nodes are exposed through key-value binding to the nib's
 * tree controller and outline view. Typing in the filter re-filters the tree, and the refresh
 * button reloads it. Watching the controller's selection keeps the host dialog's OK button enabled
 * only while the selection resolves to an Account. A double-click presses OK.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using Client;
using Core.Managers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.ZohoVault;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectZohoVaultEntryViewController")]
    public class SelectZohoVaultEntryViewController : BaseViewController
    {
        private readonly ZohoVaultTreeViewModel treeView;

        private string filter = string.Empty;

        public SelectZohoVaultEntryViewController(IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public SelectZohoVaultEntryViewController(NSCoder coder) : base(coder) { }

        public SelectZohoVaultEntryViewController (string userName, string password, string passphrase) : base ("SelectZohoVaultEntryViewController", NSBundle.MainBundle)
        {
            // Only this constructor creates the model. The nib and handle constructors leave
            // treeView null.
            treeView = new ZohoVaultTreeViewModel(userName, password, passphrase);
        }

        [Outlet]
        HeaderView hvHeader { get; set; }

        [Outlet]
        NSOutlineView ovEntries { get; set; }

        [Outlet]
        NSTreeController tcEntries { get; set; }
        
        [Action("butRefreshClick:")]
        void butRefreshClick(NSObject sender)
        {
            treeView.LoadItemsInTree();
        }

        /// <summary>
        /// Disposes each outlet that is set and clears it, so a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (ovEntries != null)
            {
                ovEntries.Dispose();
                ovEntries = null;
            }

            if (tcEntries != null)
            {
                tcEntries.Dispose();
                tcEntries = null;
            }
        }

        public Account CurrentAccount
        {
            get
            {
                // Only the first selected node counts. The result is null when nothing is selected
                // or when that node's Tag is not an Account.
                if (tcEntries.SelectedObjects.Length > 0)
                {
                    ITreeListNode ti = tcEntries.SelectedObjects[0] as ITreeListNode;
                    if (ti != null)
                    {
                        return ti.Tag as Account;
                    }
                }

                return null;
            }
        }

        [Export("filter")]
        public string Filter
        {
            get { return filter; }
            set
            {
                // The Will/DidChange pair notifies bound controls of the new value. Filtering runs
                // in between, so observers see the filtered tree together with the new text.
                WillChangeValue("filter");
                filter = value;
                treeView.FilterEntries(filter);
                DidChangeValue("filter");
            }
        }

        /// <summary>
        /// Exported so the nib's bindings can reach the model's tree as a TreeList.
        /// </summary>
        [Export("treeView")]
        public TreeList TreeView
        {
            get
            {
                return (TreeList) treeView.TreeView;
            }
        }

        public new SelectZohoVaultEntryView View
        {
            get { return (SelectZohoVaultEntryView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Image = ImageResources.CredentialZohoVaultLarge;
            hvHeader.Title = UIResources.FrmSelectZohoVaultEntry_WizardTitle;
            

            // The delegate is assigned before loading, so rows created by the load use its cell
            // views.
            ovEntries.Delegate = new ItemOutlineViewDelegate();
            ovEntries.DoubleClick += (sender, args) =>
            {
                if (DialogHost != null)
                    DialogHost.OKButton.PerformClick(this);
            };

            treeView.LoadItemsInTree();

            // Registered last, after the tree is loaded.
            tcEntries.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == "selectedObjects" && observedObject == tcEntries)
            {
                if (DialogHost != null)
                {
                    // Any selection change, including clearing it, recomputes whether OK can be
                    // pressed.
                    DialogHost.OKButton.Enabled = CurrentAccount != null;
                }

                return;
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool Release()
        {
            if (!base.Release())
                return false;
            // The observer is removed only when the base release succeeds, so it is not removed
            // twice.
            tcEntries.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
            
            return true;
        }

        private class ItemOutlineViewDelegate : NSOutlineViewDelegate
        {
            public ItemOutlineViewDelegate()
            {

            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Reuses the "ItemCellView" cell from the nib. Its text follows the node's
                // representedObject through binding, and every row gets the same default icon.
                var itemView = (NSTableCellView)outlineView.MakeView("ItemCellView", this);

                itemView.TextField.Bind("value", item, "representedObject", ObjectHelper.NSDictionaryEmpty);
                itemView.ImageView.Image = ImageResources.CredentialDefaultSmall.ToNSImage();

                return itemView;
            }
        }
    }
}
