/*
 * Shows a fixed array of password list items for a connection and lets the user choose one, with a
 * text search. The constructor sorts the items by the credential's sort priority when a credential
 * is given, fills a header with the owner connection's image, expanded name and group, and then
 * builds the list. RefreshTree rebuilds the ListStore from that in-memory array on each search or
 * refresh. OnOk copies the selected row into CurrentItem for the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gdk;
using Gtk;
using Image = Gtk.Image;

namespace Client.Windows.Select
{
    public class SelectPasswordListEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// The item object sits in the seventh column, after name, host, user, domain, description
        /// and expiration text.
        /// </summary>
        private const int MODEL_COLUMN_ITEM = 6;

        #pragma warning disable CS0649
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Image imgConnection;
        [Builder.Object] private readonly Label lblGroup;
        [Builder.Object] private readonly Label lblName;
        [Builder.Object] private readonly TreeView treeView;
        [Builder.Object] private readonly SearchEntry txtSearch;
        #pragma warning restore CS0649

        /// <summary>
        /// Set once in the constructor; refreshing rebuilds the rows from this same array and does
        /// not reload anything.
        /// </summary>
        private readonly PasswordListItem[] entries;

        public SelectPasswordListEntryWindow(PasswordListItem[] passwords, Connection owner, Connection credential)
            : this(passwords, owner, credential, BuilderHelper.CreateBuilder(GetThisCallerString()))
        {
        }

        private SelectPasswordListEntryWindow(PasswordListItem[] passwords, Connection owner, Connection credential, Builder builder)
            : base(builder.GetRawOwnedObject("SelectPasswordListEntryWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Without a credential the items keep the order they were passed in.
            this.entries = credential != null
                ? PasswordListHelper.SortPasswordListItems(passwords, credential.Credentials.PasswordListSortPriority)
                : passwords;
            
            this.imgConnection.Pixbuf = (Pixbuf)owner.GetLargeImage(this.Engine);
            this.lblName.Text = owner.GetNameExpanded(this.Engine);
            this.lblGroup.Text = owner.GroupMain;
            
            this.RefreshTree();
        }

        public PasswordListItem CurrentItem { get; private set; }
        
        private PasswordListItem SelectedItem
        {
            get
            {
                if (!this.treeView.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_COLUMN_ITEM) as PasswordListItem;
            }
        }

        private void RefreshTree()
        {
            // Does nothing unless the view's model is a ListStore.
            if (this.treeView.Model is not ListStore items)
            {
                return;
            }

            items.Clear();
   
            if (this.entries == null)
            {
                return;
            }
            
            string search = this.txtSearch.Text;

            foreach (PasswordListItem entry in this.entries)
            {
                // Case-insensitive match on host, user, name or description; Domain is not
                // searched, and empty search text matches every entry.
                if (entry.Host.Contains(search, StringComparison.CurrentCultureIgnoreCase) 
                    || entry.User.Contains(search, StringComparison.CurrentCultureIgnoreCase)
                    || entry.Name.Contains(search, StringComparison.CurrentCultureIgnoreCase)
                    || entry.Description.Contains(search, StringComparison.CurrentCultureIgnoreCase))
                {
                    items.AppendValues(entry.Name, entry.Host, entry.User, entry.Domain, entry.Description, entry.ExpirationDateTimeString, entry);
                }       
            }
        }

        /// <summary>
        /// CurrentItem is set before Respond so the caller can read it once the dialog returns Ok.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            CurrentItem = SelectedItem;
            Respond(ResponseType.Ok);
            Hide();
        }
        
        /// <summary>
        /// Refresh and search both rebuild from the same array, so refresh only reapplies the
        /// current search.
        /// </summary>
        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshTree();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            RefreshTree();
        }
        
        /// <summary>
        /// OK is enabled only while a row carrying an item is selected.
        /// </summary>
        private void OnSelectionChange(object sender, EventArgs args)
        {
            this.butOk.Sensitive = (this.SelectedItem != null);
        }
        
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
