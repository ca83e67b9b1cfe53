/*
 * Dialog for editing a VPN connection's advanced settings. The constructor copies each setting
 * into its widget and shows only the widgets that apply to the given VPN mode. The adapter button
 * opens a nested chooser. OnOk validates the custom HTTP status, then writes every widget value
 * back into the same settings object and responds Ok. If validation fails, nothing is written and
 * the dialog stays open.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.VPN
{
	public class ConnectionVPNAdvancedSettingsWindow : BaseModalDialog
	{
        [Builder.Object] private readonly Grid boxNetworkAdapter = null;
        [Builder.Object] private readonly TextView txtNetworkAdapter = null;
        [Builder.Object] private readonly Grid boxPingCustomHost = null;
        [Builder.Object] private readonly TextView txtPingCustomHost = null;
        [Builder.Object] private readonly Label lblCustomPort = null;
        [Builder.Object] private readonly SpinButton sbPingCustomPort = null;
        [Builder.Object] private readonly Grid gridTimeout = null;
        [Builder.Object] private readonly SpinButton sbCheckHTTPCodeTimeout = null;
        [Builder.Object] private readonly Entry txtCheckHTTPCodeCustomStatus = null;

        private readonly VPNConnectionAdvancedSettings settings;
        private readonly Daldevel.RemoteDesktopManager.VPNMode vpnMode;

        /// <summary>
        /// The public entry point creates a fresh builder, so the base dialog and the widget fields
        /// come from the same builder instance.
        /// </summary>
        public ConnectionVPNAdvancedSettingsWindow(VPNConnectionAdvancedSettings vpnAdvancedSettings, Daldevel.RemoteDesktopManager.VPNMode vpnMode = Daldevel.RemoteDesktopManager.VPNMode.None) : this(vpnAdvancedSettings, vpnMode, BuilderHelper.CreateBuilder()) { }

        private ConnectionVPNAdvancedSettingsWindow(VPNConnectionAdvancedSettings vpnAdvancedSettings, Daldevel.RemoteDesktopManager.VPNMode vpnMode, Builder builder) : base(builder.GetRawOwnedObject("ConnectionVPNAdvancedSettingsWindow"))
        {
            // Autoconnect fills the [Builder.Object] fields, which stay null until then, so it has
            // to run before any widget below is read or written.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.vpnMode = vpnMode;
            settings = vpnAdvancedSettings;
            // Null host and adapter names are shown as empty text, so OnOk later stores the empty
            // string rather than null.
            txtPingCustomHost.Buffer.Text = settings.PingCustomHost ?? String.Empty;
            sbPingCustomPort.Value = settings.PingCustomPort;
            txtNetworkAdapter.Buffer.Text = settings.DetectNetworkAdapterName ?? String.Empty;
            sbCheckHTTPCodeTimeout.Value = settings.CheckHTTPCodeTimeout;
            // Zero stands for no custom status, so the entry is left blank; OnOk turns a blank
            // entry back into 0, which keeps the round trip stable.
            if (settings.CheckHTTPCodeCustomStatus != 0)
            {
                txtCheckHTTPCodeCustomStatus.Text = settings.CheckHTTPCodeCustomStatus.ToString();
            }

            // NetworkAddressMonitor shows only the adapter box. CheckHTTPCode shows the host box
            // and the timeout grid but not the port. Every other mode, including the default None,
            // shows host and port.
            boxNetworkAdapter.Visible = this.vpnMode == Daldevel.RemoteDesktopManager.VPNMode.NetworkAddressMonitor;
            boxPingCustomHost.Visible = this.vpnMode != Daldevel.RemoteDesktopManager.VPNMode.NetworkAddressMonitor;
            lblCustomPort.Visible = sbPingCustomPort.Visible = this.vpnMode != Daldevel.RemoteDesktopManager.VPNMode.NetworkAddressMonitor && this.vpnMode != Daldevel.RemoteDesktopManager.VPNMode.CheckHTTPCode;
            gridTimeout.Visible = this.vpnMode == Daldevel.RemoteDesktopManager.VPNMode.CheckHTTPCode;
        }

        /// <summary>
        /// Seeds the chooser with the current adapter text and copies its AdapterName back only on
        /// Ok; the using block disposes the chooser either way.
        /// </summary>
        void OnBrowseNetworkAdapter(object sender, EventArgs args)
        {
            using (var dlg = new SelectNetworkAdapterWindow(txtNetworkAdapter.Buffer.Text))
            {
                var result = (ResponseType)dlg.Run();

                if (result == ResponseType.Ok)
                {
                    txtNetworkAdapter.Buffer.Text = dlg.AdapterName;
                }
            }
        }

        /// <summary>
        /// Validation runs before any assignment, so a rejected status leaves the settings
        /// untouched and the dialog open, because Respond is not reached.
        /// </summary>
        void OnOk(object sender, EventArgs args)
        {
            int outHTTPCheckCode = 0;

            // A blank entry means 0. Otherwise Int32.TryParse decides: " 404 " gives 404, while
            // "40x" shows the error and returns.
            if (!string.IsNullOrEmpty(txtCheckHTTPCodeCustomStatus.Text))
            {
                if (!Int32.TryParse(txtCheckHTTPCodeCustomStatus.Text, out outHTTPCheckCode))
                {
                    UIManager.ShowErrorMessage(MsgResources.MustEnterValidHttpCode);
                    return;
                }
            }

            // Every field is written whatever the mode made visible; hidden widgets still hold
            // what the constructor loaded into them.
            settings.PingCustomHost = txtPingCustomHost.Buffer.Text;
            settings.PingCustomPort = sbPingCustomPort.ValueAsInt;
            settings.DetectNetworkAdapterName = txtNetworkAdapter.Buffer.Text;
            settings.CheckHTTPCodeTimeout = sbCheckHTTPCodeTimeout.ValueAsInt;
            settings.CheckHTTPCodeCustomStatus = outHTTPCheckCode;
            Respond(ResponseType.Ok);
        }
	}
}
