/*
 * Shows a modal picker over a tree of PAM brokering items so the user can choose one non-folder
 * item. The constructor installs a filter predicate, adds a root row and fills the store
 * recursively from the given tree's children. The search entry text drives both the predicate and
 * the recursive folder check, and every search change refilters the whole model. The selection is
 * read back through CurrentItem, which yields only non-folder items, so EntryID and EntryName are
 * null until such an item is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Select
{
    public class SelectBRAROVANPamCredentialEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the column holding the BrokeringTreeItem itself; LoadItemsInTreeView appends
        /// display name, icon and item, in that order.
        /// </summary>
        private const int MODEL_COLUMN_VALUE = 2;

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView tvAccounts;
        [Builder.Object] private readonly TreeStore storeAccounts;
        [Builder.Object] private readonly TreeModelFilter filterAccounts;
        
        private readonly ConnectionEngine engine;

        public SelectBRAROVANPamCredentialEntryWindow(BrokeringTreeItem privilegedAccountsTree, ConnectionEngine engine) : this(privilegedAccountsTree, engine, BuilderHelper.CreateBuilder())
        {
        }

        private SelectBRAROVANPamCredentialEntryWindow(BrokeringTreeItem privilegedAccountsTree, ConnectionEngine engine, Builder builder) : base(builder.GetRawOwnedObject("SelectBRAROVANPamCredentialEntryWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.engine = engine;

            // Rows with no item, such as the root row, stay visible. A folder is visible only when
            // some descendant non-folder matches, so an empty folder is hidden. A leaf matches by
            // case-insensitive substring: search "db" shows "Prod-DB", since "PROD-DB" contains
            // "DB". Empty search text matches every leaf.
            filterAccounts.VisibleFunc = (model, iter) =>
            {
                var item = model.GetValue(iter, MODEL_COLUMN_VALUE) as BrokeringTreeItem;
                if (item is null) return true;
                if (item.ItemType == PamTreeItemType.Folder)
                {
                    return CheckFolderChildrenVisible(model, iter);
                }
                else
                {
                    return item.DisplayName.ToUpper().Contains(txtSearch.Text.ToUpper());
                }
            };

            // The root row gets only two values, so its item column stays empty and the predicate
            // keeps it visible.
            var root = storeAccounts.AppendValues(this.engine, ImageResources
                .GetSvgSmallImage(SvgNames.Root, ImagePaletteType.Common).ToPixbuf());

            LoadItemsInTreeView(privilegedAccountsTree.Children, root);
            
            // The root iter belongs to the store, so it is converted into the filter's iter space
            // before its path is taken, because the tree view shows the filter model.
            tvAccounts.ExpandToPath(filterAccounts.GetPath(filterAccounts.ConvertChildIterToIter(root)));
        }

        public string EntryID => CurrentItem?.ItemId.ToString();

        public string EntryName => CurrentItem?.DisplayName;

        private BrokeringTreeItem CurrentItem
        {
            get
            {
                // The iter comes from the view's model, so the value is read through
                // tvAccounts.Model and not through the store.
                if (!tvAccounts.Selection.GetSelected(out var iter))
                    return null;

                if (tvAccounts.Model.GetValue(iter, MODEL_COLUMN_VALUE) is not BrokeringTreeItem passwordTreeItem ||
                    passwordTreeItem.ItemType == PamTreeItemType.Folder)
                    return null;

                return passwordTreeItem;
            }
        }

        private void LoadItemsInTreeView(List<BrokeringTreeItem> privilegedAccountsChildren, TreeIter parentIter)
        {
            if (privilegedAccountsChildren is null)
                return;

            // An unset parent iter stops loading, so no rows are appended at the top level.
            if (parentIter.Equals(TreeIter.Zero))
                return;
            
            // Siblings are grouped by item type in descending enum order, then sorted by display
            // name within each group.
            foreach (var child in privilegedAccountsChildren.OrderByDescending(x => x.ItemType).ThenBy(x => x.DisplayName))
            {
                if (child.ItemType == PamTreeItemType.Credential)
                {
                    storeAccounts.AppendValues(parentIter, child.DisplayName,
                        ImageResources.GetSvgSmallImage(SvgNames.PAM, ImagePaletteType.Security).ToPixbuf(), child);
                }
                else
                {
                    // Any non-credential item gets a folder icon and is recursed into; a null
                    // Children list ends the recursion at the guard above.
                    var iter = storeAccounts.AppendValues(parentIter, child.DisplayName,
                        ImageResources.GetSvgSmallImage(SvgNames.Folder, ImagePaletteType.Common).ToPixbuf(), child);
                    
                    LoadItemsInTreeView(child.Children, iter);
                }
            }
        }

        /// <summary>
        /// Walks the model handed to the predicate depth-first and returns true at the first
        /// matching descendant leaf. A continue inside the do-while still reaches IterNext, so rows
        /// without an item are skipped, not looped on.
        /// </summary>
        private bool CheckFolderChildrenVisible(ITreeModel model, TreeIter iterParent)
        {
            var hasChild = model.IterChildren(out var iterChildren, iterParent);
            if (!hasChild)
                return false;

            do
            {
                var child = model.GetValue(iterChildren, MODEL_COLUMN_VALUE) as BrokeringTreeItem;
                if (child is null)
                    continue;
                
                if (child.ItemType == PamTreeItemType.Folder)
                {
                    if (CheckFolderChildrenVisible(model, iterChildren))
                        return true;
                    continue;
                }
                
                if (child.DisplayName.ToUpper().Contains(txtSearch.Text.ToUpper()))
                    return true;
            } while (model.IterNext(ref iterChildren));

            return false;
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // OK is enabled only while a non-folder row is selected.
            butOk.Sensitive = CurrentItem is not null;
        }
        
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            OnOk(sender, args);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Row activation also reaches this handler through OnSelect, and a folder row can be
            // activated, so the check runs again here.
            if (CurrentItem is null)
                return;
            
            this.Respond(ResponseType.Ok);
            Hide();
        }
        
        private void OnSearchChange(object sender, EventArgs args)
        {
            filterAccounts.Refilter();
            // The first visible row is the always-visible root row; expanding to it keeps its
            // children shown after refiltering.
            if (filterAccounts.GetIterFirst(out var iter))
            {
                tvAccounts.ExpandToPath(filterAccounts.GetPath(iter));
            }
        }
    }
}
