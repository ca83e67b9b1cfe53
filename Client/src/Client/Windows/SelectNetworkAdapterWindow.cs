/*
 * Lets the user pick a local network interface from a list and returns it either by its Name or by
 * its Description, depending on the display type chosen in the combo box. The constructor fills
 * the adapter store from NetworkInterface.GetAllNetworkInterfaces. It then preselects the row
 * whose Name or Description matches the given adapter name. Changing the display type only
 * rewrites the displayed-name column of existing rows, while Refresh rebuilds the store and keeps
 * the current selection. OK stays disabled until a row is selected.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Client.Helpers;
using Client.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager;

namespace Client.Windows
{
    public class SelectNetworkAdapterWindow : BaseModalDialog
    {
        [Builder.Object] private readonly ComboBox cbDataType;
        [Builder.Object] private readonly ListStore storeDataType;
        [Builder.Object] private readonly TreeView tvAdapters;
        [Builder.Object] private readonly ListStore storeAdapters;
        [Builder.Object] private readonly Button butOk;

        public SelectNetworkAdapterWindow(string adapterName = "") : this(adapterName, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Columns of storeAdapters: the text shown, the interface type as a string, and the
        /// NetworkInterface object itself, which every lookup reads back.
        /// </summary>
        private const int STORE_DISPLAYED_NAME = 0;
        private const int STORE_ADAPTER_TYPE = 1;
        private const int STORE_ADAPTER_VALUE = 2;

        /// <summary>
        /// Columns of storeDataType: the label and the NetworkAdapterDisplayName value behind it.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;

        private const int COMBOBOX_COLUMN_VALUE = 1;

        private SelectNetworkAdapterWindow(string adapterName, Builder builder) :
            base(builder.GetRawOwnedObject("SelectNetworkAdapterWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadNetworkInterfaces();
            // Returning true from the Foreach callback stops the walk, so only the first row whose
            // Name or Description equals adapterName, ignoring case, is selected.
            storeAdapters.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, STORE_ADAPTER_VALUE) is NetworkInterface adapter))
                {
                    return false;
                }
                
                if (string.Equals(adapter.Name, adapterName, StringComparison.OrdinalIgnoreCase))
                {
                    tvAdapters.Selection.SelectIter(iter);
                    return true;
                }
                
                // On a Description match the display type is switched to Win32NameId, so
                // AdapterName later returns a Description for this adapter rather than its Name.
                if (string.Equals(adapter.Description, adapterName, StringComparison.OrdinalIgnoreCase))
                {
                    tvAdapters.Selection.SelectIter(iter);
                    CurrentDataType = NetworkAdapterDisplayName.Win32NameId;
                    return true;
                }

                return false;
            });
            
            cbDataType.PopulateLocalized<NetworkAdapterDisplayName>(x=>x==NetworkAdapterDisplayName.Name);
        }

        /// <summary>
        /// Null when no row is selected; otherwise the Name under the Name display type and the
        /// Description under any other type.
        /// </summary>
        public string AdapterName
        {
            get
            {
                var iface = CurrentAdapter;
                if (iface == null)
                {
                    return null;
                }

                return CurrentDataType == NetworkAdapterDisplayName.Name ? iface.Name : iface.Description;
            }
        }

        private NetworkInterface CurrentAdapter
        {
            get
            {
                if (!tvAdapters.Selection.GetSelected(out TreeIter iter))
                {
                    return null;
                }

                return storeAdapters.GetValue(iter, STORE_ADAPTER_VALUE) as NetworkInterface;
            }
        }

        /// <summary>
        /// Falls back to Name when the combo has no active entry, for example before it is
        /// populated.
        /// </summary>
        private NetworkAdapterDisplayName CurrentDataType
        {
            get
            {
                if (!cbDataType.GetActiveIter(out TreeIter iter))
                {
                    return NetworkAdapterDisplayName.Name;
                }

                return (NetworkAdapterDisplayName)storeDataType.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }
            set
            {
                // A row whose value column is not a NetworkAdapterDisplayName stops the walk, rows
                // holding another type are skipped, and the first equal row becomes active and
                // ends the walk.
                storeDataType.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is NetworkAdapterDisplayName type))
                    {
                        return true;
                    }

                    if (type != value)
                    {
                        return false;
                    }

                    cbDataType.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private void LoadNetworkInterfaces()
        {
            // Read before Clear, because clearing the store drops the selection; this is what lets
            // Refresh keep the chosen adapter. In the constructor nothing is selected yet, so this
            // is null and no row is preselected here.
            var selectedIfaceDisplayName = AdapterName;
            storeAdapters.Clear();
            bool selected = false;
            // Sorted by Name so the list order stays the same across refreshes.
            var interfaces = NetworkInterface.GetAllNetworkInterfaces().OrderBy(t => t.Name).ToArray();
            var displayNameType = CurrentDataType;
            foreach (var iface in interfaces)
            {
                // Every interface is appended even after a match; the selected flag only stops
                // further selection attempts.
                var iter = storeAdapters.AppendValues(displayNameType == NetworkAdapterDisplayName.Name ? iface.Name : iface.Description, iface.NetworkInterfaceType.ToString(), iface);

                if (selected)
                {
                    continue;
                }

                // Example: while Descriptions are shown, the saved value is a Description, so
                // after a refresh the row is found through the second branch.
                if (string.Equals(iface.Name, selectedIfaceDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    tvAdapters.Selection.SelectIter(iter);
                    selected = true;
                }
                else if (string.Equals(iface.Description, selectedIfaceDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    tvAdapters.Selection.SelectIter(iter);
                    selected = true;
                }
            }
        }

        private void OnDataTypeChange(object sender, EventArgs args)
        {
            var displayNameType = CurrentDataType;
            // Rewrites only the displayed-name column of each row; the selection and the stored
            // interface objects are untouched. Returning false moves on to the next row.
            storeAdapters.Foreach((model, path, iter) =>
            {

                if (!(model.GetValue(iter, STORE_ADAPTER_VALUE) is NetworkInterface adapter))
                {
                    return true;
                }

                model.SetValue(iter, STORE_DISPLAYED_NAME, displayNameType ==NetworkAdapterDisplayName.Name ? adapter.Name : adapter.Description);
                return false;
            });
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            butOk.Sensitive = CurrentAdapter != null;
        }

        private void OnSelectionActivate(object sender, RowActivatedArgs args)
        {
            // Emits the OK button's click, so activating a row behaves like pressing OK.
            butOk.Click();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            LoadNetworkInterfaces();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Guards against a click with nothing selected, so the dialog only responds Ok once an
            // adapter is chosen.
            if (CurrentAdapter == null)
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
