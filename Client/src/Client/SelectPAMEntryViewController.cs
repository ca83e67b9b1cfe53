/*
 * Lets the user pick one non-folder item from a tree of brokering items, which is shown in an
 * outline view bound to a tree controller. BuildTreeSource copies the given tree into EntryNode
 * objects, and those nodes expose children, count, image, leaf and name through key-value coding
 * so the bindings can read them. Setting the filter rebuilds that copy. An observer on the tree
 * controller's selection enables the dialog host's OK button only while a non-folder node is
 * selected. A double-click on such a node closes the dialog with OK. EntryID and EntryName then
 * report the chosen item to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.MacUI.Observing;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto;
using Daldevel.Server.Managers.Pam.Enums;
using Foundation;
using DialogResult = System.Windows.Forms.DialogResult;
using BrokeringTreeItem = Daldevel.RemoteDesktopManager.Business.BrokeringTreeItem;

namespace Client
{
    public partial class SelectPAMEntryViewController : BaseViewController
    {
        /// <summary>
        /// The source tree, which is never changed; each rebuild copies it again into fresh
        /// EntryNode objects.
        /// </summary>
        readonly BrokeringTreeItem privilegedAccountsTree;
        /// <summary>
        /// Current search text; when it is null or empty, nothing is filtered. Matching is a
        /// case-insensitive substring test on the display name.
        /// </summary>
        private string filter;

        public SelectPAMEntryViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPAMEntryViewController (NSCoder coder) : base (coder)
        {
        }

        public SelectPAMEntryViewController (BrokeringTreeItem privilegedAccountsTree) : base ("SelectPAMEntryViewController", NSBundle.MainBundle)
        {
            this.privilegedAccountsTree = privilegedAccountsTree;
        }

        /// <summary>
        /// The picker on the given engine (the controller keeps it), as the tree form.
        /// </summary>
        public SelectPAMEntryViewController (Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, BrokeringTreeItem privilegedAccountsTree) : base (engine, "SelectPAMEntryViewController", NSBundle.MainBundle)
        {
            this.privilegedAccountsTree = privilegedAccountsTree;
        }

        /// <summary>
        /// Buttons that the controller creates itself, handed to the dialog host to show next to
        /// its own controls.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] {expandAllButton, collapseAllButton};

        readonly NSButton collapseAllButton = new NSButton();
        readonly NSButton expandAllButton = new NSButton();

        /// <summary>
        /// Gives the selected item's id as text, or an empty string when nothing is selected or the
        /// selection is a folder.
        /// </summary>
        public string EntryID
        {
            get
            {
                var entry = Entry;

                if (entry != null && entry.Item.ItemType != TreeItemType.Folder)
                    return entry.Item.ItemId.ToString();

                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same rule as EntryID but returns the display name.
        /// </summary>
        public string EntryName
        {
            get
            {
                var entry = Entry;

                if (entry != null && entry.Item.ItemType != TreeItemType.Folder)
                    return entry.Item.DisplayName;

                return string.Empty;
            }
        }

        public new SelectPAMEntryView View => (SelectPAMEntryView) base.View;

        /// <summary>
        /// Exported as "filter" so key-value bindings can observe and set it; the
        /// Will/DidChangeValue pair notifies observers before the tree is rebuilt for the new text.
        /// </summary>
        [Export("filter")]
        private string Filter
        {
            get => filter;
            set
            {
                WillChangeValue("filter");
                
                filter = value;
                
                DidChangeValue("filter");

                BuildTreeSource();
            }
        }

        /// <summary>
        /// Takes the first selected object and keeps it only when it is not a folder. With no
        /// selection, FirstOrDefault gives null, the pattern fails and the result is null.
        /// </summary>
        EntryNode Entry => entryTreeController.SelectedObjects.FirstOrDefault() is EntryNode entry && entry.Item.ItemType != TreeItemType.Folder ? entry : null;
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmSelectPAMEntry_WizardTitle;
            headerView.Image = ImageResources.RibbonPrivilegedAccountLarge;

            expandAllButton.Title = UIResources.butExpandAll;
            expandAllButton.BezelStyle = NSBezelStyle.Rounded;
            expandAllButton.Bordered = true;
            expandAllButton.Font = NSFont.SystemFontOfSize(13);
            expandAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            expandAllButton.Activated += ExpandAllButton_Activated;

            collapseAllButton.Title = UIResources.butCollapseAll;
            collapseAllButton.BezelStyle = NSBezelStyle.Rounded;
            collapseAllButton.Bordered = true;
            collapseAllButton.Font = NSFont.SystemFontOfSize(13);
            collapseAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            collapseAllButton.Activated += CollapseAllButton_Activated;

            entryOutlineView.DoubleClick += EntryOutlineView_DoubleClick;

            // OK starts disabled because nothing is selected yet; SelectionChanged turns it on
            // later.
            if (DialogHost != null)
                DialogHost.OKButton.Enabled = false;

            // Watches the selection index path, so every change in selection re-evaluates the OK
            // button.
            ObservingHandler.StartObserving(entryTreeController, "selectionIndexPath", NSKeyValueObservingOptions.New, SelectionChanged);

            BuildTreeSource();
        }

        public override bool Release()
        {
            // If the base release reports false, no handlers are removed and false is passed on.
            if (!base.Release())
                return false;
            
            expandAllButton.Activated -= ExpandAllButton_Activated;
            
            collapseAllButton.Activated -= CollapseAllButton_Activated;
            
            entryOutlineView.DoubleClick -= EntryOutlineView_DoubleClick;
            
            return true;
        }
        
        /// <summary>
        /// Recursively copies the children of treeItem under parentNode, ordered by ItemType
        /// descending and then by name. Folders always pass the name test so that matches inside
        /// them can be reached. While a filter is active, a folder is kept only if at least one
        /// child survived. For example, with the filter "sql", a folder holding "SQL admin" and
        /// "Web" is added with one child, while a folder holding only "Web" is dropped. With no
        /// filter, empty folders are kept.
        /// </summary>
        private void AddChildren(BrokeringTreeItem treeItem, EntryNode parentNode)
        {

            if (treeItem != null)
            {
                foreach (var child in treeItem.Children.OrderByDescending(t => t.ItemType).ThenBy(i => i.DisplayName))
                {
                    if (string.IsNullOrEmpty(filter) || child.DisplayName.ToUpper().Contains(filter.ToUpper()) || child.ItemType == TreeItemType.Folder)
                    {
                        var entry = new EntryNode(child);

                        if (child.ItemType == TreeItemType.Folder)
                            if (child.Children.Count > 0)
                                AddChildren(child, entry);

                        if (string.IsNullOrEmpty(filter) || child.ItemType != TreeItemType.Folder || entry.children.Count > 0)
                            parentNode.children.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Collapses row 0, the root node, together with all of its descendants.
        /// </summary>
        private void CollapseAllButton_Activated(object sender, EventArgs e) => entryOutlineView.CollapseItem(entryOutlineView.ItemAtRow(0), true);

        private void EntryOutlineView_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on a folder or on empty space leaves the dialog open.
            if (Entry != null)
                DialogHost?.Close(DialogResult.OK);
        }

        private void ExpandAllButton_Activated(object sender, EventArgs e) => entryOutlineView.ExpandItem(entryOutlineView.ItemAtRow(0), true);

        /// <summary>
        /// Replaces the content with an empty array first, so a rebuild does not add a second root
        /// beside the old one.
        /// </summary>
        private void BuildTreeSource()
        {
            entryTreeController.Content = new NSMutableArray();
            
            var entry = new EntryNode(privilegedAccountsTree);
            
            AddChildren(privilegedAccountsTree, entry);
            
            entryTreeController.AddObject(entry);

            // Fully expands the new root so every match is visible after filtering.
            entryOutlineView.ExpandItem(entryOutlineView.ItemAtRow(0), true);
        }

        /// <summary>
        /// Callback for the selection observer; it ignores its arguments and reads the selection
        /// through Entry.
        /// </summary>
        void SelectionChanged(string keypath, NSObject obj, NSDictionary change)
        {
            if (DialogHost != null)
                DialogHost.OKButton.Enabled = Entry != null;
        }
        
        /// <summary>
        /// Key-value coding wrapper around a BrokeringTreeItem; the exported names are the keys the
        /// tree controller and outline view read. The images are static, so all nodes share one
        /// instance of each.
        /// </summary>
        class EntryNode : NSObject
        {
            readonly static NSImage credentialImage = ImageResources.CredentialPrivilegedAccountSmall;
            readonly static NSImage folderImage = ImageResources.GroupFolderSmall;
            
            public readonly List<EntryNode> children = new List<EntryNode>();

            public EntryNode(BrokeringTreeItem item)
            {
                Item = item;
            }

            public BrokeringTreeItem Item { get; private set; }

            /// <summary>
            /// Returns a fresh array copy of the list on each read.
            /// </summary>
            [Export("children")] EntryNode[] Children => children.ToArray();

            [Export("count")] int Count => children.Count;

            [Export("image")] NSImage Image => Item.ItemType == TreeItemType.Folder ? folderImage : credentialImage;

            /// <summary>
            /// Every non-folder item is a leaf; folders are never leaves, even when they are empty.
            /// </summary>
            [Export("leaf")] bool Leaf => Item.ItemType != TreeItemType.Folder;

            [Export("name")] string Name => Item.DisplayName;
        }
    }
}
