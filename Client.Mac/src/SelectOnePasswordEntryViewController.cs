/*
 * Shows a tree of keychain entries from a password manager and lets the user pick one. The
 * controller gets its source from one of two constructors: a credentials connection, or a database
 * name plus a keychain. After the nib wakes, AwakeFromNib installs the cell delegate and the sort
 * order, then schedules InitializeTree so the view model loads entries from that source. Filter
 * and TreeItems are exported for key-value coding, and keyPathsForValuesAffectingTreeItems makes
 * every change to filter also report treeItems as changed. SelectedKeyChainItem reads the tree
 * controller's first selected node.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using OnePasswordManagement;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectOnePasswordEntryViewController")]
    public class SelectOnePasswordEntryViewController : BaseViewController
    {
        private readonly CredentialsConnection credentialsConnection;
        private readonly string database;
        private readonly Keychain keyChain;
        /// <summary>
        /// Holds the loaded entries, the current filter text and the image list. Filter, TreeItems,
        /// InitializeTree and the cell delegate all share this one instance.
        /// </summary>
        private readonly OnePasswordTreeViewModel onePasswordTreeViewModel = new OnePasswordTreeViewModel();

        // called when loaded from xib
        public SelectOnePasswordEntryViewController(IntPtr handle) : base(handle)
        {
            
        }

        // called when loaded from storyboard
        [Export("initWithCoder:")]
        public SelectOnePasswordEntryViewController(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// Only credentialsConnection is set here, so database and keyChain stay null and
        /// InitializeTree loads through the connection.
        /// </summary>
        public SelectOnePasswordEntryViewController(CredentialsConnection credentialsConnection) : base("SelectOnePasswordEntryView", NSBundle.MainBundle)
        {
            this.credentialsConnection = credentialsConnection;
        }

        /// <summary>
        /// InitializeTree uses this source only when both database and keyChain are non-null.
        /// Otherwise nothing is loaded.
        /// </summary>
        public SelectOnePasswordEntryViewController(string database, Keychain keyChain) : base("SelectOnePasswordEntryView", NSBundle.MainBundle)
        {
            this.database = database;
            this.keyChain = keyChain;
        }

        [Outlet]
        private NSOutlineView ovEntryTree { get; set; }

        [Outlet]
        private NSTreeController tcEntryTree { get; set; }

        /// <summary>
        /// Disposes the two outlets and sets them to null. The null checks make a second call do
        /// nothing.
        /// </summary>
        private void objectDispose()
        {
            if (ovEntryTree != null)
            {
                ovEntryTree.Dispose();
                ovEntryTree = null;
            }
                
            if (tcEntryTree != null)
            {
                tcEntryTree.Dispose();
                tcEntryTree = null;
            }            
        }

        [Export("filter")]
        public string Filter
        {
            get => onePasswordTreeViewModel.Filter;
            set
            {
                // The change to treeItems is reported before and after the view model refilters,
                // so observers read the list again. The outline view is expanded in between, so
                // matches inside collapsed groups become visible.
                WillChangeValue("treeItems");
                onePasswordTreeViewModel.Filter = value;
                onePasswordTreeViewModel.FilterEntries();
                ovEntryTree.ExpandAll();
                DidChangeValue("treeItems");
            }
        }

        public KeychainItem SelectedKeyChainItem
        {            
            get
            {
                // Only the first selected object counts. The getter returns null when nothing is
                // selected or when the node's Tag is not a KeychainItem.
                if (tcEntryTree.SelectedObjects.Length > 0 && tcEntryTree.SelectedObjects[0] is ITreeListNode node)
                    return node.Tag as KeychainItem;

                return null;
            }
        }

        [Export("treeItems")]
        public TreeList TreeItems => (TreeList)onePasswordTreeViewModel.TreeView;

        public SelectOnePasswordEntryView View => (SelectOnePasswordEntryView)base.View;

        /// <summary>
        /// Key-value observing calls this class method to learn that treeItems depends on filter.
        /// </summary>
        [Export("keyPathsForValuesAffectingTreeItems")]
        public static NSSet GetKeyValuePathsForValuesAffectingTreeItems()
        {
            return new NSSet("filter");
        }

        [Export("initializeTree")]
        public void InitializeTree()
        {
            // A credentials connection takes priority over the database and keychain pair. If
            // neither source is set, the tree stays empty but ExpandAll still runs.
            if (credentialsConnection != null)
            {
                onePasswordTreeViewModel.LoadOnePasswordEntry(credentialsConnection);
            }
            else if (database != null && keyChain != null)
            {
                onePasswordTreeViewModel.LoadOnePasswordEntry(database, keyChain);
            }

            ovEntryTree.ExpandAll();
        }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            ovEntryTree.Delegate = new TreeDelegate(onePasswordTreeViewModel.ImageList);
            // Sorts nodes by Title in ascending order with localized standard comparison, so
            // numbers inside titles compare by value: "Item 2" comes before "Item 10".
            tcEntryTree.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Title", true, new ObjCRuntime.Selector("localizedStandardCompare:")) };

            // A zero delay runs initializeTree on a later turn of the run loop, after AwakeFromNib
            // has returned.
            PerformSelector(new ObjCRuntime.Selector("initializeTree"), null, 0);
        }

        private class TreeDelegate : NSOutlineViewDelegate
        {
            private readonly ImageListIndexToImageTransformer indexInImageListTransformer;

            public TreeDelegate(Core.Graphics.ImageList imageList)
            {
                indexInImageListTransformer = new ImageListIndexToImageTransformer(imageList);
            }

            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                // Each cell comes from the "dataTemplate" view. Its text is bound to the node's
                // Title, and its image to ImageIndex, which the transformer turns into an image
                // from the view model's image list.
                NSTableCellView view = (NSTableCellView)outlineView.MakeView("dataTemplate", this);
                view.TextField.Bind("value", item, "Title", ObjectHelper.NSDictionaryEmpty);
                view.ImageView.Bind("value", item, "ImageIndex", NSDictionary.FromObjectAndKey(indexInImageListTransformer, AppkitConstants.NSValueTransformerBindingOption));
                return view;
            }
        }
    }
}
