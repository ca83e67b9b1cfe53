/*
 * Hosts two child views inside boxes from the layout: one for tunnel listeners and one for allow
 * rules. The Gateway tunnel's listeners and allow rules are loaded and saved through these views.
 * Allow rules can be edited only while at least one listener has an empty target, and any change
 * to the listeners rechecks this through ContentChanged. The view registers as an option-change
 * dispatcher, so a change of VPN type elsewhere in the editor updates the VPN status label without
 * saving. It unregisters when it is destroyed. Saving validates listeners and rules, may ask the
 * user to accept a VPN that is not the Gateway proxy, and then writes both lists.
 */
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DialogResult = System.Windows.Forms.DialogResult;


namespace Client.Views.Connections.ConnectionSettings
{    
    /// <summary>
    /// Edits the Gateway tunnel listeners and allow rules, and shows whether the connection's VPN
    /// is set to the Daldevel Gateway proxy.
    /// </summary>
    [System.ComponentModel.EditorForTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor))]
    public class DaldevelGatewayTunnelConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeDispatcher
    {                
        [UI] private readonly Label lblValidVPN;
        [UI] private readonly Image imgFoundVPN;
        [UI] private readonly Frame pnlAllowRules;
        [UI] private readonly Box boxListeners;
        [UI] private readonly Box boxAllowRules;

        private readonly DaldevelGatewayTunnelListenersView listenersView;
        private readonly DaldevelGatewayTunnelAllowRulesView allowRulesView;

        public DaldevelGatewayTunnelConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : this(engine, connection, connectionEditMode, BuilderHelper.CreateBuilder(BuilderHelper.GetSourceFile())) { }

        private DaldevelGatewayTunnelConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, Builder builder) : base(engine, connection, connectionEditMode, path: BuilderHelper.GetSourceFile())
        {                    
            // The child views are created and placed in their boxes before loading, because
            // LoadConnectionInControls fills them.
            listenersView = new DaldevelGatewayTunnelListenersView();
            allowRulesView = new DaldevelGatewayTunnelAllowRulesView();

            boxListeners.Add(listenersView);
            boxAllowRules.Add(allowRulesView);

            // Any listener edit can change whether an empty target exists, so the allow-rules
            // panel's sensitivity is recomputed on every change.
            listenersView.ContentChanged += (o, args) => SetControlStates();                        
                        
            LoadConnectionInControls();

            OptionChangeManager.RegisterDispatcher(this, true);
            // Unregistering on destroy stops the manager from dispatching option changes to a view
            // that no longer exists.
            Destroyed += (sender, args) => OptionChangeManager.UnregisterDispatcher(this);
        }

        /// <summary>
        /// True when any listener has a null or empty target. For example, targets "db01" and ""
        /// give true; "db01" and "web01" give false; no listeners at all give false.
        /// </summary>
        private bool EnableAllowRules => listenersView.Listeners.Any(x => string.IsNullOrEmpty(x.Target));
        private bool IsDaldevelGatewayVPN => VPNApplication == VPNApplication.DaldevelGatewayProxy;
        /// <summary>
        /// Starts from the connection's saved VPN application and is replaced by DispatchSignal, so
        /// the status reflects the VPN currently chosen in the editor, not only the saved one.
        /// </summary>
        private VPNApplication VPNApplication { get; set; }

        public bool IsReady { get; set; }

        private void LoadConnectionInControls()
        {
            var conn = this.Connection;

            // An unsupported data source only produces a warning; the settings are still loaded
            // and can still be edited.
            if (!EngineCurrencyManager.DataSourceEngine.DataSource.DaldevelGateway.IsSupported)
            {
                UIManager.ShowWarningMessage(MsgResources.DaldevelGatewayIsNotSupported);
            }

            this.VPNApplication = conn.VPN.Application;

            listenersView.LoadListeners(conn.DaldevelGatewayTunnel.Listeners);
            allowRulesView.LoadAllowRules(conn.DaldevelGatewayTunnel.AllowRules);

            SetControlStates();
        }

        public bool CanSaveFromControls()
        {
            if (!listenersView.Listeners.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustAddAtLeastOneListener);
                return false;
            }

            // When no listener has a target, traffic can only be allowed through rules, so at
            // least one allow rule is then required.
            if(listenersView.Listeners.All(x => string.IsNullOrEmpty(x.Target)) && !this.allowRulesView.AllowRules.Any())
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustAddAtLeastOneTargetOrAllowRule);
                return false;
            }

            // The prompt appears only when the VPN is not the Gateway proxy; any answer other than
            // Yes cancels the save.
            if (!IsDaldevelGatewayVPN && UIManager.ShowYesNoWarningMessage(MsgResources.TheConnectionVPNMustBeDaldevelGatewayDoYouWishToContinue) != DialogResult.Yes)
            {
                return false;
            }

            return true;
        }

        public override bool SaveInConnection(Connection connection)
        {
            if (!CanSaveFromControls())
            {
                return false;
            }

            connection.DaldevelGatewayTunnel.Listeners = listenersView.Listeners;
            // Allow rules are kept only while some listener lacks a target; otherwise an empty
            // collection is stored, even if the rules view still holds rules.
            if (EnableAllowRules)
            {
                connection.DaldevelGatewayTunnel.AllowRules = allowRulesView.AllowRules;
            }
            else
            {
                connection.DaldevelGatewayTunnel.AllowRules = [];
            }

            return true;
        }

        private void SetControlStates()
        {
            pnlAllowRules.Sensitive = EnableAllowRules;

            UpdateStatusLabel();
        }
        
        private void UpdateStatusLabel()
        {
            if (IsDaldevelGatewayVPN)
            {
                lblValidVPN.Text = BusinessResources.ConnectionType_DaldevelGateway;
                imgFoundVPN.Pixbuf = ImageResources.StatusSuccessSmall;
            }
            else
            {
                lblValidVPN.Text = MsgResources.DaldevelGatewayMustBeConfiguredOnTheConnection;
                imgFoundVPN.Pixbuf = ImageResources.StatusFailSmall;
            }
        }

        public void DispatchSignal(object sender, string optionName, object option)
        {
            // Only the option named "VPNType" is handled, and its value is cast to
            // VPNTypeDescriptor. Only the status label is refreshed here, because the allow-rules
            // sensitivity does not depend on the VPN.
            if (optionName == "VPNType")
            {
                this.VPNApplication = ((VPNTypeDescriptor)option).Application;
                this.UpdateStatusLabel();
            }
        }
    }
}
