/*
 * Edits a connection's password list. Each item is held twice: once in the passwordsList field and
 * once as a row of storePasswords, whose last column carries the item object. The tree view shows
 * that store through a filter model and then a sort model. The search entry narrows rows through
 * the filter's visibility function. The sort combo either reorders the items and reloads both
 * copies, or has the sort model order rows by a column. Add, edit and remove keep both copies in
 * step, and SaveInConnection writes the visible rows in displayed order and then any rows the
 * search hides.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Daldevel.Utils;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(PasswordListResolverConnectionTypeDescriptor))]
    public class PasswordListCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes into storePasswords; they must match the order of values given to
        /// AppendValues in AddToList, and column 6 holds the PasswordListItem itself.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 0;
        private const int MODEL_HOST_COLUMN_ID = 1;
        private const int MODEL_USER_COLUMN_ID = 2;
        private const int MODEL_DOMAIN_COLUMN_ID = 3;
        private const int MODEL_DESCRIPTION_COLUMN_ID = 4;
        private const int MODEL_EXPIRATION_COLUMN_ID = 5;
        private const int MODEL_ITEM_COLUMN_ID = 6;

        #region UI

        [UI] private readonly Button butAdd = null;

        [UI] private readonly Button butDelete = null;

        [UI] private readonly Button butEdit = null;

        [UI] private readonly ComboBox cbSortPriority = null;

        [UI] private readonly SearchEntry txtSearch = null;

        [UI] private readonly TreeView tvPasswordList = null;

        /// <summary>
        /// Sort model stacked on filteredModelPasswords, which wraps storePasswords; an iter taken
        /// from the tree view must be converted through both before it can address the store.
        /// </summary>
        [UI] private readonly TreeModelSort sortedModel = null;

        [UI] private readonly TreeModelFilter filteredModelPasswords = null;

        [UI] private readonly ListStore storePasswords = null;

        #endregion UI

        /// <summary>
        /// Copy of the items in store order, including rows the search filter hides;
        /// SaveInConnection and the None/List sort read it instead of the view.
        /// </summary>
        private readonly List<PasswordListItem> passwordsList = new List<PasswordListItem>();
        /// <summary>
        /// True only while the constructor loads, so OnSearchDone and OnSortChange return at once
        /// if they run during that time.
        /// </summary>
        private readonly bool isLoading;

        public PasswordListCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            this.isLoading = true;

            WidgetUtils.PopulateLocalized(this.cbSortPriority, connection.Credentials.PasswordListSortPriority);

            this.LoadList(connection.Credentials.PasswordList);
            this.isLoading = false;

            // A row is visible when the search text occurs, ignoring case, in its host, user, name
            // or description; a row without an item in column 6 is hidden.
            this.filteredModelPasswords.VisibleFunc = (model, iter) =>
            {
                if (model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is PasswordListItem item)
                {
                    return item.Host.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
                           || item.User.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
                           || item.Name.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase)
                           || item.Description.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase);
                }

                return false;
            };
            // Applies the visibility function once, now that it is set.
            this.filteredModelPasswords.Refilter();
        }
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            var passwordList = new List<PasswordListItem>();
            // Foreach walks the tree view's model, i.e. the filtered and sorted rows, so saved
            // order follows the current display; returning false keeps the walk going.
            this.tvPasswordList.Model.Foreach((model, path, iter) =>
            {
                passwordList.Add(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as PasswordListItem);
                return false;
            });
            // Rows hidden by the search filter follow, in store order.
            foreach (var hiddenItem in this.passwordsList)
                if (!passwordList.Contains(hiddenItem))
                    passwordList.Add(hiddenItem);

            // Example: the store holds A, B, C, the search hides B and the view sorts to C, A; the
            // saved array is C, A, B.
            connectionToSave.Credentials.PasswordList = passwordList.ToArray();

            return true;
        }

        /// <summary>
        /// Appends to both copies; the last value stores the item so handlers can get it back from
        /// a selected row.
        /// </summary>
        private void AddToList(PasswordListItem item)
        {
            this.passwordsList.Add(item);

            this.storePasswords.AppendValues(item.Name, item.Host, item.User, item.Domain, item.Description, item.ExpirationDateTimeString, item);
        }

        /// <summary>
        /// Empties both copies before reloading; a null array leaves the list empty.
        /// </summary>
        private void LoadList(PasswordListItem[] passwordListItems)
        {
            this.storePasswords.Clear();
            this.passwordsList.Clear();

            if (passwordListItems == null)
                return;

            passwordListItems.ForEach(this.AddToList);
        }

        #region Events
        /// <summary>
        /// Opens the item window with no item; it is read-only in view mode.
        /// </summary>
        private void OnAdd(object sender, EventArgs args)
        {
            var passwordListItemWindow = new PasswordListItemWindow(this.Engine, this.Connection, null);
            passwordListItemWindow.ReadOnly = this.IsViewMode;

            using (passwordListItemWindow)
            {
                // On any response other than Ok the list is unchanged; the using block disposes
                // the window in every case.
                if (passwordListItemWindow.Run() != (int)ResponseType.Ok)
                    return;

                this.AddToList(passwordListItemWindow.PasswordListItem);
                // Reapplies the chosen sort so the new item takes its place.
                this.OnSortChange(null, EventArgs.Empty);
            }
        }

        private void OnEdit(object sender, EventArgs args)
        {
            // Does nothing unless a selected row holds an item.
            if (!this.tvPasswordList.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                || !(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is PasswordListItem item))
            {
                return;
            }

            // The window receives the selected item, and after Ok the row's display columns are
            // rewritten from that item's fields.
            var passwordListItemWindow = new PasswordListItemWindow(this.Engine, Connection, item);
            passwordListItemWindow.ReadOnly = this.IsViewMode;

            using (passwordListItemWindow)
            {
                if (passwordListItemWindow.Run() != (int)ResponseType.Ok)
                    return;

                // The selected iter belongs to the sort model; it is converted first to a filter
                // iter and then to a store iter, in that order, before SetValue.
                iter = this.filteredModelPasswords.ConvertIterToChildIter(this.sortedModel.ConvertIterToChildIter(iter)); // This is required when using a TreeModelSort
                this.storePasswords.SetValue(iter, MODEL_NAME_COLUMN_ID, item.Name);
                this.storePasswords.SetValue(iter, MODEL_HOST_COLUMN_ID, item.Host);
                this.storePasswords.SetValue(iter, MODEL_USER_COLUMN_ID, item.User);
                this.storePasswords.SetValue(iter, MODEL_DOMAIN_COLUMN_ID, item.Domain);
                this.storePasswords.SetValue(iter, MODEL_DESCRIPTION_COLUMN_ID, item.Description);
                this.storePasswords.SetValue(iter, MODEL_EXPIRATION_COLUMN_ID, item.ExpirationDateTimeString);
                this.storePasswords.SetValue(iter, MODEL_ITEM_COLUMN_ID, item);

                // Re-sorts because edited values can change the row's position.
                this.OnSortChange(null, EventArgs.Empty);
            }
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Edit and delete are enabled only while a row is selected.
            this.butDelete.Sensitive = this.butEdit.Sensitive = this.tvPasswordList.Selection.GetSelected(out _);
        }

        private void OnSearchDone(object sender, EventArgs args)
        {
            if (this.isLoading)
                return;

            // Re-evaluates every row's visibility against the new search text.
            this.filteredModelPasswords.Refilter();
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (!this.tvPasswordList.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                || !(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is PasswordListItem item))
            {
                return;
            }

            // Converts the iter as in OnEdit, then removes the item from both copies; if it stayed
            // in passwordsList, SaveInConnection would add it back as a hidden row.
            iter = this.filteredModelPasswords.ConvertIterToChildIter(this.sortedModel.ConvertIterToChildIter(iter));
            this.storePasswords.Remove(ref iter);
            this.passwordsList.Remove(item);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Activating a row edits the selected row; OnEdit reads the selection, not the row in
            // args.
            this.OnEdit(sender, args);
        }

        private void OnSortChange(object sender, EventArgs args)
        {
            // Returns while loading or when the combo has no active entry.
            if (this.isLoading || !this.cbSortPriority.GetActiveIter(out TreeIter _))
                return;

            var smartDisplayColumnValue = this.cbSortPriority.GetSelectedValue<PasswordListSortPriority>();
            switch (smartDisplayColumnValue)
            {
                // For None and List, the sort model's default sort function is reset, and the
                // helper's ordering is loaded into both copies, then the filter is reapplied to
                // the new rows.
                case PasswordListSortPriority.None:
                case PasswordListSortPriority.List:
                    this.sortedModel.ResetDefaultSortFunc();
                    var sortedList = PasswordListHelper.SortPasswordListItems(this.passwordsList.ToArray(), smartDisplayColumnValue);
                    this.LoadList(sortedList);
                    this.filteredModelPasswords.Refilter();
                    break;
                case PasswordListSortPriority.User:
                    // For User and Description only the sort model orders rows, ascending by that
                    // column; the store and passwordsList keep their order, so hidden rows are
                    // saved in store order.
                    this.sortedModel.SetSortColumnId(MODEL_USER_COLUMN_ID, SortType.Ascending);
                    break;
                case PasswordListSortPriority.Description:
                    this.sortedModel.SetSortColumnId(MODEL_DESCRIPTION_COLUMN_ID, SortType.Ascending);
                    break;
            }
        }
        #endregion Events
    }
}
