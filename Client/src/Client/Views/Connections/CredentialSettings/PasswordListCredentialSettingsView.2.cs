/*
 * Edits a connection's list of password entries in a GTK tree view. Rows live in storePasswords,
 * which feeds filteredModelPasswords (search) and then sortedModel (column sort), while
 * passwordsList keeps the same items in store order. The constructor loads the credentials' list
 * and installs the search filter, and the Add, Edit and Remove handlers change the list and the
 * store together. OnSortChange either sorts by a column or rebuilds both lists in a helper-chosen
 * order. SaveInConnection writes visible rows in view order, then hidden ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(PasswordListResolverConnectionTypeDescriptor))]
    public class PasswordListCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes shared by the store and every model above it; column 6 holds the
        /// PasswordListItem object itself, the others hold its display text.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 0;
        private const int MODEL_HOST_COLUMN_ID = 1;
        private const int MODEL_USER_COLUMN_ID = 2;
        private const int MODEL_DOMAIN_COLUMN_ID = 3;
        private const int MODEL_DESCRIPTION_COLUMN_ID = 4;
        private const int MODEL_EXPIRATION_COLUMN_ID = 5;
        private const int MODEL_ITEM_COLUMN_ID = 6;
        
        #region Variables

        [UI] private readonly Button butAdd = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly Button butEdit = null;
        [UI] private readonly ComboBox cbSortPriority = null;
        [UI] private readonly SearchEntry txtSearch = null;
        [UI] private readonly TreeView tvPasswordList = null;
        [UI] private readonly TreeModelSort sortedModel = null;
        [UI] private readonly TreeModelFilter filteredModelPasswords = null;
        [UI] private readonly ListStore storePasswords = null;

        /// <summary>
        /// Mirrors the store's rows in store order; SaveInConnection uses it to find rows the
        /// search hides, and OnSortChange re-sorts it for None and Manual.
        /// </summary>
        private readonly List<PasswordListItem> passwordsList = new List<PasswordListItem>();
        /// <summary>
        /// True only while the constructor fills the combo box and the list, so that change events
        /// raised then do not refilter or reload the store.
        /// </summary>
        private readonly bool isLoading;
        
        #endregion

        #region Constructors

        public PasswordListCredentialSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            isLoading = true;
            cbSortPriority.PopulateLocalized(Connection.Credentials.PasswordListSortPriority);

            LoadList(connection.Credentials.PasswordList);

            isLoading = false;

            // A row is visible when the search text occurs, ignoring case, in its host, user, name
            // or description; for example "srv" matches host "SRV01". An empty search matches
            // every row, and a row with no item object is always hidden.
            this.filteredModelPasswords.VisibleFunc = (model, iter) =>
            {
                var passwordItem = model.GetValue(iter, 6) as PasswordListItem;
                return passwordItem is not null && (passwordItem.Host.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
                    || passwordItem.User.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
                    || passwordItem.Name.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
                    || passwordItem.Description.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase));
            };

            this.filteredModelPasswords.Refilter();
        }

        #endregion

        #region Inherited Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            var newItems = new List<PasswordListItem>();
            // Rows are read from the view's model after filtering and sorting, so the saved order
            // follows the current sort.
            this.tvPasswordList.Model.Foreach((model, _, iter) =>
            {
                // Whatever sits in the item column is added as is, so each entry keeps its own
                // object.
                newItems.Add(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as PasswordListItem);
                return false;
            });
            // Rows hidden by the search follow, in store order.
            foreach (var hiddenItem in this.passwordsList)
            {
                if (!newItems.Contains(hiddenItem))
                {
                    newItems.Add(hiddenItem);
                }
            }
            connectionToSave.Credentials.PasswordList = newItems.ToArray();
            
            return true;
        }

        #endregion
        
        #region Private Methods

        private void AddToList(PasswordListItem item)
        {
            this.passwordsList.Add(item);
            // The value order must follow the MODEL_*_COLUMN_ID constants, with the item itself
            // last in column 6.
            this.storePasswords.AppendValues(item.Name, item.Host, item.User, item.Domain, item.Description, item.ExpirationDateTimeString, item);
        }
        
        private void LoadList(PasswordListItem[] passwordListItems)
        {
            this.storePasswords.Clear();
            this.passwordsList.Clear();

            // A null array leaves both lists empty.
            passwordListItems?.ForEach(this.AddToList);
        }

        #endregion

        #region UI Handlers

        /// <summary>
        /// Adds a row only if the dialog returns OK. A cancelled dialog changes nothing.
        /// </summary>
        private void OnAdd(object sender, EventArgs args)
        {
            using var window = new PasswordListItemWindow(Engine, Connection)
            {
                ReadOnly = this.IsViewMode
            };
            
            if (window.Run() != (int) ResponseType.Ok)
            {
                return;
            }

            this.AddToList(window.PasswordListItem);
            // Applies the current sort again, so that under None or Manual the new row takes its
            // place in the helper's order.
            this.OnSortChange(null, EventArgs.Empty);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            // Does nothing when no row is selected or the selected row carries no item.
            if (!this.tvPasswordList.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                || (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as PasswordListItem) is not { } passwordItem)
            {
                return;
            }

            using var window = new PasswordListItemWindow(Engine, Connection, passwordItem)
            {
                ReadOnly = this.IsViewMode
            };

            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            // The selection iter belongs to the sorted model, so it is converted first to the
            // filter model and then to the store, whose rows SetValue changes.
            iter = this.filteredModelPasswords.ConvertIterToChildIter(this.sortedModel.ConvertIterToChildIter(iter));

            // Every column is rewritten from passwordItem, so the row shows the item's values as
            // they stand after the dialog.
            this.storePasswords.SetValue(iter, MODEL_NAME_COLUMN_ID, passwordItem.Name);
            this.storePasswords.SetValue(iter, MODEL_HOST_COLUMN_ID, passwordItem.Host);
            this.storePasswords.SetValue(iter, MODEL_USER_COLUMN_ID, passwordItem.User);
            this.storePasswords.SetValue(iter, MODEL_DOMAIN_COLUMN_ID, passwordItem.Domain);
            this.storePasswords.SetValue(iter, MODEL_DESCRIPTION_COLUMN_ID, passwordItem.Description);
            this.storePasswords.SetValue(iter, MODEL_EXPIRATION_COLUMN_ID, passwordItem.ExpirationDateTimeString);
            this.storePasswords.SetValue(iter, MODEL_ITEM_COLUMN_ID, passwordItem);
            this.OnSortChange(null, EventArgs.Empty);
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            var available = this.tvPasswordList.Selection.GetSelected(out _);
            // Edit and Delete are usable only while a row is selected.
            this.butDelete.Sensitive = this.butEdit.Sensitive = available;
        }

        private void OnSearchDone(object sender, EventArgs args)
        {
            if (this.isLoading)
            {
                return;
            }

            this.filteredModelPasswords.Refilter();
        }

        private void OnRemove(object sender, EventArgs args)
        {
            // The item is read through the view's model, so the iter does not need to be converted
            // for this lookup.
            if (!this.tvPasswordList.Selection.GetSelected(out TreeIter iter) 
                || (this.tvPasswordList.Model.GetValue(iter, 6) as PasswordListItem) is not PasswordListItem passwordListItem)
            {
                return;
            }

            // Removes the entry from both the store and passwordsList to keep the two in step.
            iter = this.filteredModelPasswords.ConvertIterToChildIter(this.sortedModel.ConvertIterToChildIter(iter));
            this.storePasswords.Remove(ref iter);
            this.passwordsList.Remove(passwordListItem);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnEdit(sender, args);
        }

        private void OnSortChange(object sender, EventArgs args)
        {
            // Also returns when the combo box has no active entry.
            if (this.isLoading || !this.cbSortPriority.GetActiveIter(out _))
            {
                return;
            }

            PasswordListSortPriority sortPriority = this.cbSortPriority.GetSelectedValue<PasswordListSortPriority>();
            switch (sortPriority)
            {
                case PasswordListSortPriority.None:
                case PasswordListSortPriority.Manual:
                    // Clears column sorting, so rows appear in store order. The store is then
                    // rebuilt in the helper's order, for example a Manual order that comes from
                    // the helper rather than from the rows' current positions.
                    this.sortedModel.ResetDefaultSortFunc();

                    var items = PasswordListHelper.SortPasswordListItems(this.passwordsList.ToArray(), sortPriority);
                    this.LoadList(items);
                    // The store has been cleared and refilled, so the filter is run again on the
                    // new rows.
                    this.filteredModelPasswords.Refilter();
                    return;
                
                case PasswordListSortPriority.Host:
                    // Host and Description sort only through the view models. The store and
                    // passwordsList keep their order, and SaveInConnection still gets the sorted
                    // order because it reads the view.
                    this.sortedModel.SetSortColumnId(MODEL_HOST_COLUMN_ID, SortType.Ascending);
                    return;
                
                case PasswordListSortPriority.Description:
                    this.sortedModel.SetSortColumnId(MODEL_DESCRIPTION_COLUMN_ID, SortType.Ascending);
                    return;
            }
        }
        
        #endregion
    }
}
