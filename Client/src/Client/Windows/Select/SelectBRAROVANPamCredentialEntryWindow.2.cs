/*
 * Shows a modal picker over a tree of privileged-account items and lets the user choose one
 * credential entry. The constructor adds a root row to storeAccounts, copies the given item tree
 * beneath it through LoadItemsInTreeView, and shows it through filterAccounts. The filter's
 * visibility callback matches entry names against the search text, and keeps a folder only while
 * some entry below it matches. OnSearchChange re-runs that filter, OnSelectionChange enables OK
 * only for entries, and OnOk answers Ok, after which EntryID and EntryName read the selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Utils;
using GLib;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using PamTreeItemType = Daldevel.Server.Managers.Pam.Enums.TreeItemType;

namespace Client.Windows.Select
{
    public class SelectBRAROVANPamCredentialEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Store column holding each row's BrokeringTreeItem; the filter callback and
        /// CheckFolderChildrenVisible read the same column through the literal 2.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 2;

        [UI] readonly Button butOk;
        [UI] readonly SearchEntry txtSearch;
        [UI] readonly TreeView tvAccounts;
        [UI] readonly TreeStore storeAccounts;
        [UI] readonly TreeModelFilter filterAccounts;
        private readonly ConnectionEngine engine;

        public SelectBRAROVANPamCredentialEntryWindow(BrokeringTreeItem privilegedAccountsTree, ConnectionEngine engine) : this (privilegedAccountsTree, engine, BuilderHelper.CreateBuilder())
        {
        }

        private SelectBRAROVANPamCredentialEntryWindow(BrokeringTreeItem privilegedAccountsTree, ConnectionEngine engine, Builder builder) : base (builder.GetRawOwnedObject("SelectBRAROVANPamCredentialEntryWindow"))
        {
            // Autoconnect fills the [UI] fields and hooks the handlers, so it has to run before
            // any field is used below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.engine = engine;
            // Rows without a BrokeringTreeItem, such as the root row, stay visible; folders follow
            // their descendants; entries match when their display name contains the search text,
            // ignoring case.
            this.filterAccounts.VisibleFunc = (model, iter) =>
            {
                BrokeringTreeItem item = model.GetValue(iter, 2) as BrokeringTreeItem;
                if (item == null)
                {
                    return true;
                }
                if (item.ItemType == PamTreeItemType.Folder)
                {
                    return CheckFolderChildrenVisible(model, iter);
                }
                return item.DisplayName.ToUpper().Contains(this.txtSearch.Text.ToUpper());
            };
            
            // The root row sets only its first two columns and leaves the item column empty, so
            // CurrentItem never returns it and the filter keeps it visible.
            TreeIter rootIter = this.storeAccounts.AppendValues(this.engine, ImageResources.GetSvgSmallImage(SvgNames.Root, ImagePaletteType.DarkEmphasis).ToPixbuf());
            this.LoadItemsInTreeView(privilegedAccountsTree.Children, rootIter);
            // The tree view shows the filter, not the store, so the store iterator is converted to
            // a filter iterator before its path is taken to expand the root.
            this.tvAccounts.ExpandToPath(this.filterAccounts.GetPath(this.filterAccounts.ConvertChildIterToIter(rootIter)));
        }

        /// <summary>
        /// Null when nothing or a folder is selected, since CurrentItem returns null then.
        /// </summary>
        public string EntryID { get => this.CurrentItem?.ItemId.ToString(); }
        public string EntryName { get => this.CurrentItem?.DisplayName; }
        
        /// <summary>
        /// Reads the selection through the view's model, which is the filter, and returns null for
        /// folders so only credential entries count as a choice.
        /// </summary>
        private BrokeringTreeItem CurrentItem
        {
            get
            {
                if (this.tvAccounts.Selection.GetSelected(out TreeIter iter) && this.tvAccounts.Model.GetValue(iter, MODEL_COLUMN_VALUE) is BrokeringTreeItem selectedItem && selectedItem.ItemType != PamTreeItemType.Folder)
                {
                    return selectedItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Recursively copies the item tree into storeAccounts: entries become leaf rows with the
        /// credential icon, and every other item type becomes a folder row whose children are
        /// loaded beneath it. A null list or a zero parent iterator stops the walk.
        /// </summary>
        private void LoadItemsInTreeView(List<BrokeringTreeItem> privilegedAccountsChildren, TreeIter parentIter)
        {
            if (privilegedAccountsChildren == null)
            {
                return;
            }

            if (parentIter.Equals(TreeIter.Zero))
            {
                return;
            }

            // Within each level, items are ordered by item type in descending enum order, then by
            // display name.
            foreach (var item in privilegedAccountsChildren.OrderByDescending(x => x.ItemType).ThenBy(x => x.DisplayName))
            {
                if (item.ItemType == PamTreeItemType.Entry)
                {
                    this.storeAccounts.AppendValues(parentIter, item.DisplayName, ImageResources.CredentialPAMSmall.ToPixbuf(), item);
                }
                else
                {
                    var iter = this.storeAccounts.AppendValues(parentIter, item.DisplayName, ImageResources.GroupFolderSmall.ToPixbuf(), item);
                    this.LoadItemsInTreeView(item.Children, iter);
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns true as soon as any descendant entry's name contains the
        /// search text, ignoring case; a folder with no children, or only non-matching ones, gives
        /// false and is hidden.
        /// </summary>
        private bool CheckFolderChildrenVisible(ITreeModel model, TreeIter iterParent)
        {
            if (!model.IterChildren(out TreeIter child, iterParent))
            {
                return false;
            }
            do
            {
                if (model.GetValue(child, 2) is BrokeringTreeItem childItem)
                {
                    if (childItem.ItemType == PamTreeItemType.Folder)
                    {
                        if (this.CheckFolderChildrenVisible(model, child))
                        {
                            return true;
                        }
                        // In a do-while, continue still evaluates IterNext, so the loop moves on
                        // to the next sibling.
                        continue;
                    }

                    if (childItem.DisplayName.ToUpper().Contains(this.txtSearch.Text.ToUpper()))
                    {
                        return true;
                    }
                }
            }
            while (model.IterNext(ref child));
            return false;
        }
        
        private void OnSelectionChange(object sender, EventArgs args)
        {
            this.butOk.Sensitive = this.CurrentItem != null;
        }

        private void OnSelect(object sender, Gtk.RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.CurrentItem == null)
            {
                return;
            }
            
            // -5 is GTK's Ok response; the dialog is hidden rather than destroyed, which leaves
            // the tree and its selection in place for EntryID and EntryName.
            this.Respond(-5);
            this.Hide();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            this.filterAccounts.Refilter();
            
            // The root row is never filtered out, so the first visible row is the root; expanding
            // it reveals the matching entries beneath.
            if (this.filterAccounts.GetIterFirst(out TreeIter iter))
            {
                this.tvAccounts.ExpandToPath(this.filterAccounts.GetPath(iter));
            }
        }
    }
}
