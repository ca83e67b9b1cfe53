/*
 * Edits a VPNConnectionAdvancedSettings object in a modal dialog. The constructor copies the ping
 * host, ping port and adapter name into the widgets. OnOk writes them back onto the same object
 * before responding Ok, so changes reach the caller only through that object and only on Ok. The
 * VPN mode decides which group is shown: the network-adapter group for OpenVPNPkcs11, and the ping
 * group for every other mode.
 */
using System;
using Builder = Gtk.Builder;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.VPN
{
    public class ConnectionVPNAdvancedSettingsWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Builder.ObjectAttribute] private readonly Grid boxNetworkAdapter;
        [Builder.ObjectAttribute] private readonly TextView txtNetworkAdapter;
        [Builder.ObjectAttribute] private readonly Grid boxPingCustomHost;
        [Builder.ObjectAttribute] private readonly TextView txtPingCustomHost;
        [Builder.ObjectAttribute] private readonly SpinButton sbPingCustomPort;
#pragma warning restore CS0169
        private readonly VPNConnectionAdvancedSettings settings;
        private readonly VPNMode vpnMode;

        public ConnectionVPNAdvancedSettingsWindow(VPNConnectionAdvancedSettings vpnAdvancedSettings, VPNMode vpnMode = default) : 
            this(vpnAdvancedSettings, vpnMode, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionVPNAdvancedSettingsWindow(VPNConnectionAdvancedSettings vpnAdvancedSettings, VPNMode vpnMode, Builder builder) :
            base(builder.GetRawOwnedObject("ConnectionVPNAdvancedSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.vpnMode = vpnMode;

            settings = vpnAdvancedSettings;

            // Null strings become empty, so the text buffers never receive null.
            txtPingCustomHost.Buffer.Text = settings.PingCustomHost ?? string.Empty;
            sbPingCustomPort.Value = settings.PingCustomPort;
            txtNetworkAdapter.Buffer.Text = settings.DetectNetworkAdapterName ?? string.Empty;
            
            boxNetworkAdapter.Visible = this.vpnMode == VPNMode.OpenVPNPkcs11;
            boxPingCustomHost.Visible = this.vpnMode != VPNMode.OpenVPNPkcs11;
        }
        
        /// <summary>
        /// Opens the adapter picker with the current name and replaces the text only on an Ok
        /// response. The picker is disposed either way.
        /// </summary>
        private void OnBrowseNetworkAdapter(object sender, EventArgs args)
        {
            var win = new SelectNetworkAdapterWindow(txtNetworkAdapter.Buffer.Text);
            if (win.Run() == (int)ResponseType.Ok)
                txtNetworkAdapter.Buffer.Text = win.AdapterName;

            win.Dispose();
        }
        
        private void OnOk (object sender, EventArgs args)
        {
            // All three values are saved whatever the mode, so values in a hidden group are
            // written back as they were loaded, with a null string coming back as empty.
            settings.PingCustomHost = txtPingCustomHost.Buffer.Text;
            settings.PingCustomPort = sbPingCustomPort.ValueAsInt;
            settings.DetectNetworkAdapterName = txtNetworkAdapter.Buffer.Text;
            Respond(ResponseType.Ok);
        }
    }
}
