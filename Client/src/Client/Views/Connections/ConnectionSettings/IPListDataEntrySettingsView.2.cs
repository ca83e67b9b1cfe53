/*
 * Edits a data entry's IP list in a filtered, sorted tree whose rows hold name, host, description
 * and the DataEntryIPListItem itself. The constructor autoconnects widgets, installs the search
 * filter and name sort, ties Edit and Delete sensitivity to the selection when editing, then loads
 * the items. SaveInConnection writes the tree's rows back. In view mode SetViewOnly removes Edit
 * and Delete and turns Add into a view button, and OnAdd then opens the selected item read-only.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.DataEntries;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(DataEntryIPListConnectionTypeDescriptor))]
    public class IPListDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column holding the DataEntryIPListItem object; the filter uses the same index as the
        /// literal 3.
        /// </summary>
        private const int TREE_VALUE_INDEX = 3;

#pragma warning disable CS0649, CS0169
        [UI] private readonly TreeView tvAddress;
        [UI] private readonly SearchEntry txtSearch;
        [UI] private readonly Button butEdit;
        [UI] private readonly Button butDelete;
        [UI] private readonly Button butAdd;
        [UI] private readonly TreeModelFilter storeAddressFilter;
        [UI] private readonly TreeModelSort sortAddressModel;
#pragma warning restore CS0649, CS0169

        public IPListDataEntrySettingsView(Connection connection, ConnectionEditMode connectionEditMode): this (connection, connectionEditMode, BuilderHelper.CreateBuilder()) { }
        private IPListDataEntrySettingsView(Connection connection, ConnectionEditMode connectionEditMode, Builder builder) : base(connection, connectionEditMode)
        {
            builder.Autoconnect(this);

            this.Translate();

            // Rows whose value column does not hold an item are hidden.
            storeAddressFilter.VisibleFunc = (model, iter) => model.GetValue(iter, 3) is DataEntryIPListItem item && FilterItem(item);
            // Sorts ascending by column 0, the item name.
            sortAddressModel.SetSortColumnId(0, SortType.Ascending);

            // The filter is re-run on every change to the search text.
            txtSearch.Changed += (_, _) => storeAddressFilter.Refilter();

            if (!IsViewMode)
            {
                // Edit and Delete are sensitive only while the selected row holds an item, and
                // tvAddress is the widget that triggers the check.
                var sensitiveControlGroup = new WidgetGroup(butEdit, butDelete);
                sensitiveControlGroup.Condition = () => tvAddress.GetSelectedValue<object>(TREE_VALUE_INDEX) != null;
                sensitiveControlGroup.MainToggleWidget = tvAddress;
            }

            LoadData();
        }


        public override void SetViewOnly()
        {
            butDelete.Destroy();
            butEdit.Destroy();

            butAdd.GetFirstChildOfType<Image>().Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.Visibility);
            butAdd.TooltipText = UIResources.lblView;
        }

        private bool FilterItem(DataEntryIPListItem item)
        {
            // Case-insensitive substring match on name, host and description joined together, so
            // an empty search shows every row. A match can span fields: name "ab" with host "cd"
            // matches "bc".
            return (item.Name + item.Host + item.Description).ToLowerInvariant().Contains(txtSearch.Text.ToLowerInvariant());
        }
        
        /// <summary>
        /// The getter reads the item column of every row. The setter appends without clearing, so
        /// assigning twice duplicates rows.
        /// </summary>
        private DataEntryIPListItem[] IPList
        {
            get => tvAddress.GetValues<DataEntryIPListItem>(TREE_VALUE_INDEX);
            set
            {
                foreach (var items in value)
                {
                    tvAddress.AppendValues(items.Name, items.Host, items.Description, items);
                }
            }
        }

        private void LoadData()
        {
            IPList = Connection.DataEntry.GetDataEntryIPItemValues();
        }

        #region Implementation of ISettingsView

        /// <summary>
        /// Stores whatever items the tree returns through IPList and never fails.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.DataEntry.IPList = IPList;
            return true;
        }

        #endregion

        /// <summary>
        /// In view mode Add opens the selected item read-only and never appends a row. When
        /// editing, a new item is appended only after OK.
        /// </summary>
        private void OnAdd(object sender, EventArgs args)
        {
            EditDataEntryIPListValueWindow window;

            if (IsViewMode)
            {
                var selected = tvAddress.GetSelectedValue<DataEntryIPListItem>(TREE_VALUE_INDEX);

                if (selected is null)
                {
                    return;
                }

                window = new EditDataEntryIPListValueWindow(selected) { IsViewMode = IsViewMode };
            }
            else
            {
                window = new EditDataEntryIPListValueWindow(new DataEntryIPListItem());
            }

            try
            {
                if (window.Run() != (int)ResponseType.Ok || IsViewMode)
                {
                    return;
                }

                tvAddress.AppendValues(window.IPListItem.Name, window.IPListItem.Host, window.IPListItem.Description, window.IPListItem);
            }
            finally
            {
                // The window is disposed on every path, including the early returns.
                window.Dispose();
            }
        }

        /// <summary>
        /// Rows are removed only after the user answers Yes.
        /// </summary>
        private void OnDelete(object sender, EventArgs args)
        {
            var response = UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem);

            if (response != DialogResult.Yes)
            {
                return;
            }

            tvAddress.RemoveSelected();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            var selected = tvAddress.GetSelectedValue<DataEntryIPListItem>(TREE_VALUE_INDEX);

            if (selected is null)
            {
                return;
            }

            var window = new EditDataEntryIPListValueWindow(selected);
            try
            {
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return;
                }
            }
            finally
            {
                window.Dispose();
            }

            // The selected row is rewritten only after OK; cancelling leaves it unchanged.
            tvAddress.UpdateSelectedRow(window.IPListItem.Name, window.IPListItem.Host, window.IPListItem.Description, window.IPListItem);
        }
    }
}
