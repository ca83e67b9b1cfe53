/*
 * Edits a data entry's IP address list in a Gtk tree. Each row holds the displayed fields and, at
 * column 10, the DataEntryIPListItem itself, which the filter, the IPList getter, editing and
 * saving read back. The constructor sets up a search filter and a sort by column 0, and outside
 * view mode ties Edit and Delete to the selection. It then loads the items and display mode from
 * the connection. Two check menu items act as a pair that switches the advanced columns on or off.
 * SaveInConnection writes the rows' items and the mode back.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(DataEntryIPListConnectionTypeDescriptor))]
    public class IPListDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indexes follow the order of the values passed to AppendValues and
        /// UpdateSelectedRow.
        /// </summary>
        const int TREE_IPRANGE_INDEX = 3;
        const int TREE_SUBNET_INDEX = 4;
        const int TREE_VLANID_INDEX = 5;
        const int TREE_GATEWAY_INDEX = 6;
        const int TREE_FIREWALLZONE_INDEX = 7;
        const int TREE_DHCPSERVER_INDEX = 8;
        const int TREE_DHCPRANGE_INDEX = 9;
        const int TREE_VALUE_INDEX = 10;
        /// <summary>
        /// Columns hidden in simple mode. Name, host and description stay visible in both modes.
        /// </summary>
        readonly int[] advancedColumns = { TREE_IPRANGE_INDEX, TREE_SUBNET_INDEX, TREE_VLANID_INDEX, TREE_GATEWAY_INDEX, TREE_FIREWALLZONE_INDEX, TREE_DHCPSERVER_INDEX, TREE_DHCPRANGE_INDEX };

        #region Controls

        [UI] readonly Gtk.CheckMenuItem mnuSimpleDisplay = default;
        [UI] readonly Gtk.CheckMenuItem mnuAdvancedDisplay = default;
        [UI] readonly Gtk.TreeView tvAddress = default;
        [UI] readonly Gtk.SearchEntry txtSearch = default;
        [UI] readonly Gtk.Button butEdit = default;
        [UI] readonly Gtk.Button butDelete = default;
        [UI] readonly Gtk.Button butAdd = default;
        [UI] readonly Gtk.TreeModelFilter storeAddressFilter = default;
        [UI] readonly Gtk.TreeModelSort sortAddressModel = default;
        /// <summary>
        /// Current mode. It is set from the connection on load, changed by UpdateDisplayMode, and
        /// saved by SaveInConnection.
        /// </summary>
        DataEntryIPListDisplayMode displayMode;

        #endregion

        public IPListDataEntrySettingsView (ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base (engine, connection, connectionEditMode)
        {
            // Rows without an item object at column 10 are hidden. Every other row must match the
            // search text.
            storeAddressFilter.VisibleFunc = (model, iter) =>
            {
                var item = (DataEntryIPListItem)model.GetValue(iter, TREE_VALUE_INDEX);
                return item is not null && FilterItem(item);
            };

            sortAddressModel.SetSortColumnId(0, Gtk.SortType.Ascending);
            // Every change to the search text re-runs the filter.
            txtSearch.Changed += (_, _) => storeAddressFilter.Refilter();

            if (!IsViewMode)
            {
                // Edit and Delete are enabled only while the selected row carries an item.
                _ = new WidgetGroup(butEdit, butDelete)
                {
                    Condition = () => tvAddress.GetSelectedValue<object>(TREE_VALUE_INDEX) != null,
                    MainToggleWidget = tvAddress
                };
            }

            LoadData();
        }           

        /// <summary>
        /// In view-only mode, Edit and Delete are destroyed and Add becomes a view button. OnAdd
        /// then opens the selected item read-only.
        /// </summary>
        public override void SetViewOnly()
        {
            butDelete.Destroy();
            butEdit.Destroy();
            butAdd.GetFirstChildOfType<Gtk.Image>().Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Visibility, ImagePaletteType.Color);
            butAdd.TooltipText = UIResources.lblView;
        }

        void UpdateDisplayMode()
        {
            displayMode = mnuAdvancedDisplay.Active ? DataEntryIPListDisplayMode.Advanced : DataEntryIPListDisplayMode.Simple;

            foreach (var column in advancedColumns)
            {
                // Tree columns are addressed by position, using the same indexes as the model
                // columns.
                tvAddress.Columns[column].Visible = displayMode == DataEntryIPListDisplayMode.Advanced;
            }
        }

        bool FilterItem(DataEntryIPListItem item)
        {
            // Case-insensitive substring match on name, host and description joined with no
            // separator, so a match can span fields. For example, Name "web" and Host "01" match
            // "web01". An empty search matches every row.
            return (item.Name + item.Host + item.Description).ToLowerInvariant().Contains(txtSearch.Text.ToLowerInvariant());
        }

        /// <summary>
        /// The getter reads the item object from column 10 of each row. The setter appends without
        /// clearing, so assigning adds to the rows already present.
        /// </summary>
        DataEntryIPListItem[] IPList
        {
            get => tvAddress.GetValues<DataEntryIPListItem>(TREE_VALUE_INDEX).ToArray();

            set
            {
                foreach (var item in value)
                {
                    tvAddress.AppendValues(
                        item.Name,
                        item.Host,
                        item.Description,
                        item.IPRange,
                        item.Subnet,
                        item.VlanID,
                        item.Gateway,
                        item.FirewallZone,
                        item.DHCPServer,
                        item.DHCPRange,
                        item
                        );
                }
            }
        }

        void LoadData ()
        {
            displayMode = Connection.DataEntry.IPListDisplayMode;
            IPList = Connection.DataEntry.GetDataEntryIPItemValues();

            // Setting Active, rather than calling UpdateDisplayMode directly, relies on the menu
            // item's Toggled handler to apply column visibility.
            if (displayMode == DataEntryIPListDisplayMode.Advanced)
            {
                mnuAdvancedDisplay.Active = true;
            }
            else
            {
                mnuSimpleDisplay.Active = true;
            }
        }

        public override bool SaveInConnection (Connection connectionToSave)
        {
            connectionToSave.DataEntry.IPList = IPList;
            connectionToSave.DataEntry.IPListDisplayMode = displayMode;
            return true;
        }

        private void OnSimpleDisplayToggled(object sender, EventArgs args)
        {
            // Unchecking simple turns advanced on, so one mode is always checked.
            if (!mnuSimpleDisplay.Active)
            {
                mnuAdvancedDisplay.Active = true;
                return;
            }

            // Advanced is unchecked with its handler detached, so its unchecked branch does not
            // run and re-check simple.
            mnuAdvancedDisplay.Toggled -= OnAdvancedDisplayToggled;
            mnuAdvancedDisplay.Active = false;
            mnuAdvancedDisplay.Toggled += OnAdvancedDisplayToggled;
            UpdateDisplayMode();
        }

        private void OnAdvancedDisplayToggled(object sender, EventArgs args)
        {
            // Same pairing as the simple handler, with the roles swapped.
            if (!mnuAdvancedDisplay.Active)
            {
                mnuSimpleDisplay.Active = true;
                return;
            }

            mnuSimpleDisplay.Toggled -= OnSimpleDisplayToggled;
            mnuSimpleDisplay.Active = false;
            mnuSimpleDisplay.Toggled += OnSimpleDisplayToggled;
            UpdateDisplayMode();
        }

        void OnAdd(object sender, EventArgs args)
        {
            Windows.DataEntries.EditDataEntryIPListValueWindow frm;

            // In view mode the selected item opens read-only, and nothing happens when no row is
            // selected.
            if (IsViewMode)
            {
                var itemToView = tvAddress.GetSelectedValue<DataEntryIPListItem>(TREE_VALUE_INDEX);
                if (itemToView == null)
                    return;

                frm = new Windows.DataEntries.EditDataEntryIPListValueWindow(itemToView) { IsViewMode = IsViewMode };

            }
            else
            {
                // Outside view mode a blank item is edited, and it is appended only if the window
                // returns Ok.
                frm = new Windows.DataEntries.EditDataEntryIPListValueWindow(new DataEntryIPListItem());
            }

            using (frm)
            {
                if (frm.Run() != (int)Gtk.ResponseType.Ok)
                    return;

                // In view mode nothing is added, even after Ok.
                if (IsViewMode)
                    return;

                var item = frm.IPListItem;
                tvAddress.AppendValues(
                    item.Name,
                    item.Host,
                    item.Description,
                    item.IPRange,
                    item.Subnet,
                    item.VlanID,
                    item.Gateway,
                    item.FirewallZone,
                    item.DHCPServer,
                    item.DHCPRange,
                    item
                    );
            }
        }

        void OnDelete(object sender, EventArgs args)
        {
            // Removes the selected row only after the user answers Yes.
            var questionReturn = UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem);

            if (questionReturn != System.Windows.Forms.DialogResult.Yes)
                return;

            tvAddress.RemoveSelected();
        }

        void OnEdit(object sender, EventArgs args)
        {
            var item = tvAddress.GetSelectedValue<DataEntryIPListItem>(TREE_VALUE_INDEX);

            if (item is null)
                return;

            // The selected item is passed to the window. The row is replaced with the window's
            // IPListItem only on Ok, and is read after the window is disposed.
            var editForm = new Windows.DataEntries.EditDataEntryIPListValueWindow(item);

            using (editForm)
            {
                if (editForm.Run() != (int)Gtk.ResponseType.Ok)
                    return;
            }

            var newItem = editForm.IPListItem;

            tvAddress.UpdateSelectedRow(
                newItem.Name,
                newItem.Host,
                newItem.Description,
                newItem.IPRange,
                newItem.Subnet,
                newItem.VlanID,
                newItem.Gateway,
                newItem.FirewallZone,
                newItem.DHCPServer,
                newItem.DHCPRange,
                newItem
            );
        }
    }
}
