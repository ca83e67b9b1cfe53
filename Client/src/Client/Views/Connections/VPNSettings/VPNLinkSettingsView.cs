/*
 * Edits a VPN link, which points to one existing VPN entry for each of Linux, Windows and macOS.
 * LoadInControls fills three list stores with the entries a link may target and selects the ones
 * stored on the connection. Each Selected…VPN property maps between a combo's active row and the
 * target's ID as a string. The browse buttons pick an entry through a selection dialog and select
 * it through the same property, and SaveInConnection writes the three IDs back.
 */
using System;
using System.Linq;

using Client.Utils;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(VPNLinkTypeDescriptor))]
    public class VPNLinkSettingsView : BaseVPNSettingsView
    {
        /// <summary>
        /// Column indexes in each list store, in the order LoadInControls appends values: 0 is the
        /// small image, 1 the display name, 2 the target's Guid ID.
        /// </summary>
        private const int COMBOBOX_COLUMN_IMAGE = 0;
        private const int COMBOBOX_COLUMN_NAME = 1;
        private const int COMBOBOX_COLUMN_VALUE = 2;

        public VPNLinkSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(
           connection, connectionEditMode)
        {
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.VPNLink; }
        }

        [Gtk.Builder.Object] private readonly ComboBox cbLinuxVPN;
        [Gtk.Builder.Object] private readonly ComboBox cbWindowsVPN;
        [Gtk.Builder.Object] private readonly ComboBox cbMacOSVPN;
        [Gtk.Builder.Object] private readonly ListStore storeLinux;
        [Gtk.Builder.Object] private readonly ListStore storeWindows;
        [Gtk.Builder.Object] private readonly ListStore storeMacOS;

        private string SelectedLinuxVPN
        {
            get
            {
                // Returns an empty string when no row is active or the value column does not hold
                // a Guid; otherwise it returns the Guid's string form, which is what save stores.
                return this.cbLinuxVPN.GetActiveIter(out var iter) && this.storeLinux.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid id ? id.ToString() : string.Empty;
            }
            set
            {
                // Selects the first row whose Guid string equals value, and Foreach stops once the
                // callback returns true. A value with no matching row, such as an empty string,
                // leaves the current selection unchanged.
                this.storeLinux.Foreach((model, _, iter) =>
                {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid id)) return false;
                    if (id.ToString() != value) return false;
                    this.cbLinuxVPN.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private string SelectedWindowsVPN
        {
            get
            {
                // Same rule as SelectedLinuxVPN, on the Windows store and combo.
                return this.cbWindowsVPN.GetActiveIter(out var iter) && this.storeWindows.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid id ? id.ToString() : string.Empty;
            }
            set
            {
                this.storeWindows.Foreach((model, _, iter) =>
                {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid id)) return false;
                    if (id.ToString() != value) return false;
                    this.cbWindowsVPN.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private string SelectedMacVPN
        {
            get
            {
                // Same rule again, for the macOS store and combo.
                return this.cbMacOSVPN.GetActiveIter(out var iter) && this.storeMacOS.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid id ? id.ToString() : string.Empty;
            }
            set
            {
                this.storeMacOS.Foreach((model, _, iter) =>
                {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid id)) return false;
                    if (id.ToString() != value) return false;
                    this.cbMacOSVPN.SetActiveIter(iter);
                    return true;
                });
            }
        }

        /// <summary>
        /// Fills each system's list with the VPN entries a link may point at (image, name and ID) and selects the
        /// entries the connection links.
        /// </summary>
        public override void LoadInControls(Connection connection)
        {
            foreach (var store in new[] { this.storeLinux, this.storeWindows, this.storeMacOS })
            {
                // Each store is cleared first, so a repeated load does not append the entries
                // twice.
                store.Clear();

                // The candidate list is built anew for each of the three stores, so all three show
                // the same entries in the same order.
                foreach (var vpn in this.GetAvailableConnections())
                {
                    store.AppendValues(vpn.GetSmallImage(Engine).ToPixbuf(), vpn.Name, vpn.ID);
                }
            }

            // Selection runs after the stores are filled, because the setters search the rows just
            // appended.
            this.SelectedLinuxVPN = connection.VPN.VPNLinkLinuxID;
            this.SelectedWindowsVPN = connection.VPN.VPNLinkWindowsID;
            this.SelectedMacVPN = connection.VPN.VPNLinkMacID;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Always succeeds; a system with no selected row is saved as an empty string.
            connectionToSave.VPN.VPNLinkLinuxID = this.SelectedLinuxVPN;
            connectionToSave.VPN.VPNLinkWindowsID = this.SelectedWindowsVPN;
            connectionToSave.VPN.VPNLinkMacID = this.SelectedMacVPN;
            return true;
        }

        private System.Collections.Generic.IEnumerable<Connection> GetAvailableConnections()
        {
            // Joins the current UI engine's VPNs with the global VPNs and drops any entry whose
            // application is VPNLink, so a link never offers another link as a target. An entry
            // present in both lists is not merged and appears twice.
            return EngineCurrencyManager.CurrentUIEngine.VPNs.Concat(EngineCurrencyManager.GlobalEngine.GlobalVPNs)
                    .Where(x => x.VPN.Application != VPNApplication.VPNLink);
        }

        private void OnBrowseLinux(object sender, EventArgs args)
        {
            // A null result means nothing was picked, and the selection stays. A picked entry is
            // selected only if a row with its ID exists in the Linux store.
            Connection con = UIManager.ShowSelectEntry(GetAvailableConnections().ToArray());

            if (con == null)
            {
                return;
            }

            this.SelectedLinuxVPN = con.ID.ToString();
        }

        private void OnBrowseWindows(object sender, EventArgs args)
        {
            // Same flow as OnBrowseLinux, for the Windows combo.
            Connection con = UIManager.ShowSelectEntry(GetAvailableConnections().ToArray());

            if (con == null)
            {
                return;
            }

            this.SelectedWindowsVPN = con.ID.ToString();
        }

        private void OnBrowseMacOS(object sender, EventArgs args)
        {
            // Same flow again, for the macOS combo.
            Connection con = UIManager.ShowSelectEntry(GetAvailableConnections().ToArray());

            if (con == null)
            {
                return;
            }

            this.SelectedMacVPN = con.ID.ToString();
        }
    }
}
