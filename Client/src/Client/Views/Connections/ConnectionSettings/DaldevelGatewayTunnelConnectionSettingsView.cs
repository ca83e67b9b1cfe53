/*
 * Gtk editor for a Daldevel Gateway tunnel connection, hosting a listeners view and an allow-rules
 * view that are loaded from the connection and written back on save. The allow-rules panel is
 * enabled only while some listener has an empty Target, and this is recomputed whenever the
 * listener content changes. While the widget lives, it is registered as an option-change
 * dispatcher, so a VPN type change elsewhere updates VPNApplication and the status label. Saving
 * requires at least one listener, either a target or an allow rule, and confirmation when the VPN
 * is not Daldevel Gateway.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Connections.ConnectionSettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor))]
    public class DaldevelGatewayTunnelConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeDispatcher
    {
        [UI] private readonly Gtk.Label lblValidVPN;

        [UI] private readonly Gtk.Image imgFoundVPN;

        [UI] private readonly Gtk.Frame pnlAllowRules;

        [UI] private readonly Gtk.Box boxListeners;
        [UI] private readonly Gtk.Box boxAllowRules;

        private readonly DaldevelGatewayTunnelListenersView listenersView;
        private readonly DaldevelGatewayTunnelAllowRulesView allowRulesView;

        /// <summary>
        /// True if any listener has no Target. For example, listeners with targets "a" and "" give
        /// true, and "a" and "b" give false.
        /// </summary>
        private bool EnableAllowRules => this.listenersView.Listeners.Any(x => string.IsNullOrEmpty(x.Target));

        private bool IsDaldevelGatewayVPN => this.VPNApplication == VPNApplication.DaldevelGateway;

        /// <summary>
        /// Seeded from connection.VPN.Application and replaced by DispatchSignal. SaveInConnection
        /// never writes it back to the connection.
        /// </summary>
        private VPNApplication VPNApplication { get; set; }

        public DaldevelGatewayTunnelConnectionSettingsView(ConnectionEngine engine, Connection connection,
            ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            this.listenersView = new DaldevelGatewayTunnelListenersView();
            this.allowRulesView = new DaldevelGatewayTunnelAllowRulesView();

            this.boxListeners.Add(this.listenersView);
            this.boxAllowRules.Add(this.allowRulesView);

            // Keeps the allow-rules panel's sensitivity in step with edits to the listeners.
            this.listenersView.ContentChanged += (o, args) => this.SetControlStates();

            this.LoadConnectionInControls();

            OptionChangeManager.RegisterDispatcher(this, true);
            // Unregisters on Destroyed so the manager stops dispatching option changes to this
            // widget once it is gone.
            Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);
        }

        private void LoadConnectionInControls()
        {
            var connection = this.Connection;

            // Only a warning is shown; loading continues either way.
            if(!EngineCurrencyManager.DataSourceEngine.DataSource.DaldevelGateway.IsSupported)
            {
                UIManager.ShowWarningMessage(MsgResources.DaldevelGatewayIsNotSupported);
            }

            this.VPNApplication = connection.VPN.Application;

            this.listenersView.LoadListeners(connection.DaldevelGatewayTunnel.Listeners);
            this.allowRulesView.LoadAllowRules(connection.DaldevelGatewayTunnel.AllowRules);
            // Runs after both views are loaded, because EnableAllowRules reads the listener list.
            SetControlStates();
        }

        public bool CanSaveFromControls()
        {
            if (!this.listenersView.Listeners.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustAddAtLeastOneListener);
                return false;
            }

            // The previous check guarantees at least one listener, so All here means every
            // listener lacks a target, and at least one allow rule is then required.
            if (this.listenersView.Listeners.All(x => string.IsNullOrEmpty(x.Target)) &&
                !this.allowRulesView.AllowRules.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustAddAtLeastOneTargetOrAllowRule);
                return false;
            }

            // A VPN other than Daldevel Gateway does not block saving: answering Yes proceeds, and
            // any other answer cancels.
            if (!this.IsDaldevelGatewayVPN &&
                UIManager.ShowYesNoWarningMessage(MsgResources.TheConnectionVPNMustBeDaldevelGatewayDoYouWishToContinue) != DialogResult.Yes)
            {
                return false;
            }

            return true;
        }

        public override bool SaveInConnection(Connection connection)
        {
            if(!CanSaveFromControls())
            {
                return false;
            }

            connection.DaldevelGatewayTunnel.Listeners = this.listenersView.Listeners;
            // When every listener has a target, the allow rules are replaced by an empty array,
            // discarding any rules left in the disabled panel.
            if (!this.EnableAllowRules)
            {
                connection.DaldevelGatewayTunnel.AllowRules = Array.Empty<JmuxRule>();
            }
            else
            {
                connection.DaldevelGatewayTunnel.AllowRules = this.allowRulesView.AllowRules;
            }

            return true;
        }

        private void SetControlStates()
        {
            this.pnlAllowRules.Sensitive = this.EnableAllowRules;
            UpdateStatusLabel();
        }

        private void UpdateStatusLabel()
        {
            if (this.IsDaldevelGatewayVPN)
            {
                this.lblValidVPN.Text = BusinessResources.ConnectionType_DaldevelGateway;
                this.imgFoundVPN.Pixbuf = (Gdk.Pixbuf)ImageResources
                    .GetSvgSmallImage(SvgNames.Success, ImagePaletteType.ActionAdd);
            }
            else
            {
                this.lblValidVPN.Text = MsgResources.DaldevelGatewayMustBeConfiguredOnTheConnection;
                this.imgFoundVPN.Pixbuf =
                    (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.ActionDelete);
            }
        }

        public bool IsReady { get; set; }

        /// <summary>
        /// Only the VPNType option is handled, and its value is cast to VPNTypeDescriptor. All
        /// other option names are ignored.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            if (optionName == nameof(VPNOptions.VPNType))
            {
                this.VPNApplication = ((Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors.VPNTypeDescriptor)option).Application;
                this.UpdateStatusLabel();
            }
        }  
    }
}
