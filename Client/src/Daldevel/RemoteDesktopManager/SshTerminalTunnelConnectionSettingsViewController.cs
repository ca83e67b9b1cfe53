/*
 * A Cocoa settings view controller for an SSH tunnel connection that keeps two parallel
 * configuration sets: the unified Terminal/VPN set and the Mac set (TerminalMac/VPNMac). It
 * exposes key-value-observing properties that the nib's controls bind to. AwakeFromNib wires those
 * bindings through the VpnConfiguration and VpnTerminalConfiguration key paths. It also registers
 * observers that repoint those paths when UseUnifiedVPN changes, and builds one port-forward model
 * per set. OnBeforeOKClick validates with CheckPortForward and writes port forwards and gateways
 * back onto ConnectionModel.Connection, while SaveConnectionFromControls copies both sets into a
 * target Connection. Both save paths use PortForwardUnified and PortForwardMac, which stay null
 * until AwakeFromNib creates them.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Windows.Forms;
using Foundation;
using KeyEventArgs = Daldevel.RemoteDesktopManager.Business.KeyEventArgs;
using Daldevel.Utils;
using LogLevel = Daldevel.RemoteDesktopManager.Business.LogLevel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SshTerminalTunnelConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor))]
    public class SshTerminalTunnelConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Outlets are filled when the nib loads and are null before that; DisposeUIElement sets
        /// each back to null.
        /// </summary>
        [Outlet]
        private SSHGatewayListView macGatewayListView { get; set; }

        [Outlet]
        private PrivateKeyView pkMacPrivateKeyView { get; set; }

        [Outlet]
        private PrivateKeyView pkPrivateKeyView { get; set; }

        [Outlet]
        private PortSelectorView psLocalPort { get; set; }

        [Outlet]
        private PortSelectorView psPort { get; set; }

        [Outlet]
        private PortSelectorView psRemotePort { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvSmartcardPin { get; set; }

        [Outlet]
        private SSHGatewayListView universalGatewayListView { get; set; }

        /// <summary>
        /// Backing field for the loginEnabled key; AwakeFromNib recomputes it so it is true only
        /// when the credential source mode value is 0.
        /// </summary>
        private bool _loginEnabled = true;

        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get => _loginEnabled;
            // WillChangeValue and DidChangeValue surround the write so controls bound to
            // loginEnabled (pvPassword, pvSmartcardPin, psLocalPort) re-read it; a bare field
            // write would leave them stale.
            set { WillChangeValue("loginEnabled"); _loginEnabled = value; DidChangeValue("loginEnabled"); }
        }

        /// <summary>
        /// Tracks whether the displayed port forward is in Dynamic mode; psRemotePort binds
        /// enabled2 to its negation, so the remote port is disabled for dynamic forwarding.
        /// </summary>
        private bool _isDynamic;

        [Export("isDynamic")]
        public bool IsDynamic
        {
            get => _isDynamic;
            set { WillChangeValue("isDynamic"); _isDynamic = value; DidChangeValue("isDynamic"); }
        }

        private bool _isVpn;

        [Export("isVpn")]
        public bool IsVpn
        {
            get => _isVpn;
            // After the change notification, recomputes UnifiedPrivakeKeyHidden, which is true
            // only when UseUnifiedVPN is off and IsVpn is on. For example, UseUnifiedVPN=false
            // with IsVpn=true hides it, and every other combination shows it. The setter reads
            // ConnectionModel.VPN, so it needs a model.
            set { WillChangeValue("isVpn"); _isVpn = value; DidChangeValue("isVpn"); UnifiedPrivakeKeyHidden = !ConnectionModel.VPN.UseUnifiedVPN && IsVpn; }
        }

        private NSObject _vpnConfiguration;

        [Export("vpnConfiguration")]
        public NSObject VpnConfiguration
        {
            get
            {
                // Chosen lazily on the first read: the unified VPN model when
                // Connection.VPN.UseUnifiedVPN is set, otherwise VPNMac. Once the field is
                // non-null this branch never runs again, so later switches come only through the
                // setter.
                if (_vpnConfiguration == null)
                {
                    if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                    {
                        _vpnConfiguration = ConnectionModel.VPN;
                    }
                    else
                    {
                        _vpnConfiguration = ConnectionModel.VPNMac;
                    }
                }
                return _vpnConfiguration;
            }
            set { WillChangeValue("vpnConfiguration"); _vpnConfiguration = value; DidChangeValue("vpnConfiguration"); }
        }

        /// <summary>
        /// Starts true, so the private key views, the three port selectors and pvPassword begin
        /// enabled through their vpnEnabled bindings.
        /// </summary>
        private bool _vpnEnabled = true;

        [Export("vpnEnabled")]
        public bool VPNEnabled
        {
            get => _vpnEnabled;
            set { WillChangeValue("vpnEnabled"); _vpnEnabled = value; DidChangeValue("vpnEnabled"); }
        }

        /// <summary>
        /// Starts true; only pvPassword's enabled4 binding reads it.
        /// </summary>
        private bool _vpnLoginEnabled = true;

        [Export("vpnLoginEnabled")]
        public bool VPNLoginEnabled
        {
            get => _vpnLoginEnabled;
            set { WillChangeValue("vpnLoginEnabled"); _vpnLoginEnabled = value; DidChangeValue("vpnLoginEnabled"); }
        }

        private NSObject _vpnTerminalConfiguration;

        [Export("vpnTerminalConfiguration")]
        public NSObject VpnTerminalConfiguration
        {
            get
            {
                // Same lazy choice as VpnConfiguration, but between Terminal and TerminalMac;
                // psPort's value and pvPassword's text go through this key path.
                if (_vpnTerminalConfiguration == null)
                {
                    if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                    {
                        _vpnTerminalConfiguration = ConnectionModel.Terminal;
                    }
                    else
                    {
                        _vpnTerminalConfiguration = ConnectionModel.TerminalMac;
                    }
                }
                return _vpnTerminalConfiguration;
            }
            set { WillChangeValue("vpnTerminalConfiguration"); _vpnTerminalConfiguration = value; DidChangeValue("vpnTerminalConfiguration"); }
        }

        /// <summary>
        /// False until the AlgorithmSupportMode observer in AwakeFromNib runs, which happens
        /// immediately because it uses the Initial option.
        /// </summary>
        private bool _browseAlgorithmSupportEnable = false;

        [Export("browseAlgorithmSupportEnable")]
        private bool BrowseAlgorithmSupportEnable
        {
            get => _browseAlgorithmSupportEnable; set { WillChangeValue("browseAlgorithmSupportEnable"); _browseAlgorithmSupportEnable = value; DidChangeValue("browseAlgorithmSupportEnable"); }
        }

        [Action("BrowseAlgorithmSupport:")]
        private void BrowseAlgorithmSupport(NSObject obj)
        {
            // Passes ConnectionModel.Connection itself, the same object that OnBeforeOKClick
            // writes port forwards and gateways onto.
            DialogHelper.RunSheetForController(new SelectTerminalAlgorithmSupportSettingsViewController(ConnectionModel.Connection));
        }

        /// <summary>
        /// The port forward currently displayed. It always points at PortForwardUnified or
        /// PortForwardMac, so edits made through the portForward key path change whichever model is
        /// selected.
        /// </summary>
        private PortForwardModel _portForward;

        [Export("portForward")]
        private PortForwardModel PortForward
        {
            get => _portForward;
            set { WillChangeValue("portForward"); _portForward = value; DidChangeValue("portForward"); }
        }


        /// <summary>
        /// One model per set, built in AwakeFromNib from the first entry of each terminal's
        /// PortForwards. Both are written back on OK, even though only one is displayed.
        /// </summary>
        public PortForwardModel PortForwardMac { get; set; }

        public PortForwardModel PortForwardUnified { get; set; }

        [Export("sharedPasswordEnabled")]
        private bool SharedPasswordEnabled => !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;

        private bool _unifiedPrivakeKeyHidden;

        [Export("unifiedPrivakeKeyHidden")]
        private bool UnifiedPrivakeKeyHidden
        {
            get => _unifiedPrivakeKeyHidden;
            set { WillChangeValue("unifiedPrivakeKeyHidden"); _unifiedPrivakeKeyHidden = value; DidChangeValue("unifiedPrivakeKeyHidden"); }
        }

        public override void AwakeFromNib()
        {
            // The base call runs first because ConnectionModel is used right after.
            base.AwakeFromNib();

            // Marks the terminal as private when the connection or its immediate parent is
            // private; a private grandparent is not checked. TerminalMac copies the result so both
            // sets agree.
            ConnectionModel.Terminal.IsPrivate = ConnectionModel?.Connection != null && (ConnectionModel.Connection.IsPrivate || (ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate));
            ConnectionModel.TerminalMac.IsPrivate = ConnectionModel.Terminal.IsPrivate;

            // The two key views receive different key names for type and repository IDs, but both
            // pass PrivateKeyData.
            pkPrivateKeyView.Initialize(this, "PrivateKeyType", "PrivateVaultRepositoryID", "RepositoryID", "PrivateKeyData");
            pkPrivateKeyView.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);

            pkMacPrivateKeyView.Initialize(this, "PrivateKeyTypeMac", "PrivateVaultRepositoryIDMac", "RepositoryIDMac", "PrivateKeyData");
            pkMacPrivateKeyView.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);

            // The port value follows whichever terminal model VpnTerminalConfiguration points at;
            // 22 is the standard SSH port, shown as the default label.
            psPort.Bind(new NSString("value"), this, "VpnTerminalConfiguration.HostPortAsObject", ObjectHelper.NSDictionaryEmpty);
            psPort.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            psPort.DefaultPortLabel = 22;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // The continuously-updates option pushes each keystroke to the bound Password instead
            // of waiting for editing to end.
            pvPassword.TextField.Bind(new NSString("value"), this, "VpnTerminalConfiguration.Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // AppKit combines enabled, enabled2 through enabled5 with a logical AND. The field is
            // editable only when login is enabled, shared passwords are allowed, vpnEnabled and
            // vpnLoginEnabled are true, and AlwaysAskForPassword is false, because enabled5 is
            // negated.
            pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("enabled2"), this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("enabled3"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("enabled4"), this, "vpnLoginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(new NSString("enabled5"), this, "VpnTerminalConfiguration.AlwaysAskForPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.Bind(new NSString("CredentialPasswordTooltip"), ConnectionModel, "CredentialPasswordTooltip", ObjectHelper.NSDictionaryEmpty);

            pvSmartcardPin.ShowOptionButton = true;
            pvSmartcardPin.ShowToggleButton = true;
            // The smartcard PIN follows VpnConfiguration rather than the terminal model, and only
            // loginEnabled gates it.
            pvSmartcardPin.TextField.Bind("value", this, "VpnConfiguration.SmartCardPin", null);
            pvSmartcardPin.Bind("enabled", this, "loginEnabled", null);
            pvSmartcardPin.Bind("CredentialPasswordTooltip", ConnectionModel, "CredentialPasswordTooltip", null);

            psLocalPort.Bind(new NSString("value"), this, "VpnConfiguration.ProxyLocalPortAsObject", ObjectHelper.NSDictionaryEmpty);
            psLocalPort.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            // hidden is bound to loginEnabled without negation, so the local port selector is
            // hidden whenever login is enabled.
            psLocalPort.Bind(new NSString("hidden"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // These defaults match the numbers in the fallback PortForward built further down:
            // 3390 locally, 3389 remotely.
            psLocalPort.DefaultPort = 3390;

            psRemotePort.Bind(new NSString("value"), this, "VpnConfiguration.ProxyRemotePortAsObject", ObjectHelper.NSDictionaryEmpty);
            psRemotePort.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            // Negating isDynamic means the remote port can be edited only for non-dynamic
            // forwards, and only while vpnEnabled is also true.
            psRemotePort.Bind(new NSString("enabled2"), this, "isDynamic", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            psRemotePort.DefaultPort = 3389;

            // Only New is requested, so the handler does not fire at registration; the assignment
            // after this block sets the starting value.
            ObservingHandler.StartObserving(ConnectionModel, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, (path, o, change) =>
            {
                // A null or non-EnumValueModel new value turns login off, just like any mode other
                // than 0.
                var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                LoginEnabled = newValue != null && newValue.Value == 0;
            });
            // With a null mode, ?.Value gives null, and null == 0 is false, so login starts
            // disabled.
            LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == 0;

            // Switches all three selections together. With unified VPN on, it selects VPN,
            // Terminal and PortForwardUnified. With it off, it selects VPNMac and TerminalMac, and
            // the Mac forward only when IsVpn is true; otherwise the unified forward stays.
            ObservingHandler.StartObserving(ConnectionModel.VPN, "UseUnifiedVPN", NSKeyValueObservingOptions.New, (path, o, change) => {
                if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                {
                    VpnConfiguration = ConnectionModel.VPN;
                    VpnTerminalConfiguration = ConnectionModel.Terminal;
                    PortForward = PortForwardUnified;
                }
                else
                {
                    VpnConfiguration = ConnectionModel.VPNMac;
                    VpnTerminalConfiguration = ConnectionModel.TerminalMac;
                    PortForward = IsVpn ? PortForwardMac : PortForwardUnified;
                }

                UnifiedPrivakeKeyHidden = !ConnectionModel.VPN.UseUnifiedVPN && IsVpn;
            });
            // Needed because the observer above uses only New and would not set the starting
            // visibility.
            UnifiedPrivakeKeyHidden = !ConnectionModel.VPN.UseUnifiedVPN && IsVpn;

            // Observes through this controller's portForward key, so it fires both when the mode
            // changes and when PortForward is swapped. It is registered before PortForward is
            // first assigned below, so that first assignment sets IsDynamic.
            ObservingHandler.StartObserving(this, "portForward.PortForward.Mode", NSKeyValueObservingOptions.New, (path, o, change) =>
            {
                if (PortForward.PortForward.Mode == PortForwardMode.Dynamic)
                {
                    IsDynamic = true;
                }
                else
                {
                    IsDynamic = false;
                }
            });

            // The Initial option runs the handler at once, so BrowseAlgorithmSupportEnable is
            // correct before any change. It is true only for the Custom mode.
            ObservingHandler.StartObserving(ConnectionModel.Terminal, "AlgorithmSupportMode", NSKeyValueObservingOptions.Initial, () =>
            {
                BrowseAlgorithmSupportEnable = ConnectionModel.Connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom;
            });

            // Only the first entry of an existing array is used, and an empty Source is replaced
            // with localhost. A null or empty array gets a fresh forward built from localhost,
            // 3390, an empty string and 3389.
            if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.Terminal.PortForwards))
            {
                var model = ConnectionModel.Connection.Terminal.PortForwards[0];
                PortForwardUnified = new PortForwardModel(model);
                if (string.IsNullOrEmpty(PortForwardUnified.Source))
                {
                    PortForwardUnified.Source = "localhost";
                }
            }
            else
            {
                PortForwardUnified = new PortForwardModel(new PortForward("localhost", 3390, string.Empty, 3389));
            }

            // Same rule for the Mac set, so both models exist before PortForward is chosen below.
            if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.TerminalMac.PortForwards))
            {
                var model = ConnectionModel.Connection.TerminalMac.PortForwards[0];
                PortForwardMac = new PortForwardModel(model);
                if (string.IsNullOrEmpty(PortForwardMac.Source))
                {
                    PortForwardMac.Source = "localhost";
                }
            }
            else
            {
                PortForwardMac = new PortForwardModel(new PortForward("localhost", 3390, string.Empty, 3389));
            }

            // Same rule as the UseUnifiedVPN observer: the Mac forward is shown only when
            // UseUnifiedVPN is off and IsVpn is on. For example, UseUnifiedVPN=false with
            // IsVpn=false still shows the unified forward.
            if (ConnectionModel.VPN.UseUnifiedVPN || !IsVpn)
            {
                PortForward = PortForwardUnified;
            }
            else
            {
                PortForward = PortForwardMac;
            }

            // Each gateway list gets its own terminal settings for loading and its own terminal
            // model for the UseSSHGateway binding.
            GenerateSSHGatewayBinding(universalGatewayListView, ConnectionModel.Connection.Terminal, ConnectionModel.Terminal);
            GenerateSSHGatewayBinding(macGatewayListView, ConnectionModel.Connection.TerminalMac, ConnectionModel.TerminalMac);
        }

        /// <summary>
        /// Binds the list's enabled state to UseSSHGateway on the given model and loads gateways
        /// only when the settings already use one. An existing SSHGateways array is loaded as is.
        /// Otherwise a single gateway is built from the flat SSHGateway* fields, with a fresh GUID
        /// as its ID.
        /// </summary>
        void GenerateSSHGatewayBinding(SSHGatewayListView currentGatewayListView, TerminalConnection connectionSettings, NSObject connectionModel)
        {
            currentGatewayListView.TranslatesAutoresizingMaskIntoConstraints = true;
            currentGatewayListView.Bind("enabled", connectionModel, "UseSSHGateway", null);

            // When UseSSHGateway is false nothing is loaded, but the enabled binding still follows
            // later toggles of the model.
            if (connectionSettings.UseSSHGateway)
            {
                if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connectionSettings.SSHGateways))
                {
                    currentGatewayListView.LoadGateways(connectionSettings.SSHGateways, ConnectionModel.Connection);
                }
                else
                {
                    SSHGateway gateway = new SSHGateway()
                    {
                        ID = Guid.NewGuid().ToString(),
                        Host = connectionSettings.SSHGatewayHost,
                        Port = connectionSettings.SSHGatewayPort,
                        PublicKeyValue = connectionSettings.SSHGatewayPublicKeyValue,
                        PublicKeyComment = connectionSettings.SSHGatewayPublicKeyComment,
                        Password = connectionSettings.SSHGatewayPassword,
                        Username = connectionSettings.SSHGatewayUsername,
                        CredentialSource = connectionSettings.SSHGatewayCredentialSource,
                        PromptForCredentials = connectionSettings.SSHGatewayPromptForCredentials,

                        CredentialDynamicValue = connectionSettings.SSHGatewayCredentialDynamicValue,
                        CredentialConnectionID = connectionSettings.SSHGatewayCredentialConnectionID,
                        CredentialDynamicDescription = connectionSettings.SSHGatewayCredentialDynamicDescription,
                        CredentialConnectionGroup = connectionSettings.SSHGatewayCredentialConnectionGroup,
                        PrivateVaultString = connectionSettings.SSHGatewayPrivateVaultString,
                        PrivateKeyConnectionID = connectionSettings.SSHGatewayPrivateKeyConnectionID,
                        PrivateKeyData = connectionSettings.SSHGatewayPrivateKeyData,
                        PrivateKeyFileName = connectionSettings.SSHGatewayPrivateKeyFileName,
                        PrivateKeyType = connectionSettings.SSHGatewayPrivateKeyType,
                        PrivateKeyPassPhrase = connectionSettings.SSHGatewayPrivateKeyPassPhrase,
                        PrivateKeyPromptForPassPhrase = connectionSettings.SSHGatewayPrivateKeyPromptForPassPhrase
                    };

                    currentGatewayListView.LoadGateways(new[] { gateway }, ConnectionModel.Connection);
                }
            }
        }

        /// <summary>
        /// Disposes each outlet view and clears its property, so a repeated call skips views
        /// already released. Each check is independent, so outlets that were never connected are
        /// simply passed over.
        /// </summary>
        void DisposeUIElement()
        {
            if (pkMacPrivateKeyView != null)
            {

                pkMacPrivateKeyView.Dispose();
                pkMacPrivateKeyView = null;
            }

            if (pkPrivateKeyView != null)
            {

                pkPrivateKeyView.Dispose();
                pkPrivateKeyView = null;
            }

            if (psLocalPort != null)
            {

                psLocalPort.Dispose();
                psLocalPort = null;
            }

            if (psPort != null)
            {

                psPort.Dispose();
                psPort = null;
            }

            if (psRemotePort != null)
            {

                psRemotePort.Dispose();
                psRemotePort = null;
            }

            if (pvPassword != null)
            {

                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvSmartcardPin != null)
            {

                pvSmartcardPin.Dispose();
                pvSmartcardPin = null;
            }

            if (universalGatewayListView != null)
            {

                universalGatewayListView.Dispose();
                universalGatewayListView = null;
            }
            if (macGatewayListView != null)
            {

                macGatewayListView.Dispose();
                macGatewayListView = null;
            }
        }

        /// <summary>
        /// Returns false without writing anything if the base check or CheckPortForward fails.
        /// After that, it writes to ConnectionModel before the private key views validate, so a
        /// false from those views leaves these writes in place.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!CheckPortForward())
            {
                return false;
            }

            // Outside VPN mode, the dynamic-port flag on the unified VPN model is always cleared.
            if (!IsVpn)
            {
                ConnectionModel.VPN.UseDynamicPort = false;
            }

            // Both forwards are written back, each as a one-element array, whichever one is
            // displayed.
            ConnectionModel.Connection.Terminal.PortForwards = new[] { PortForwardUnified.PortForward };
            ConnectionModel.Connection.TerminalMac.PortForwards = new[] { PortForwardMac.PortForward };

            // Asking for the password every time means none is stored, so the saved password is
            // emptied.
            if (ConnectionModel.Terminal.AlwaysAskForPassword)
            {
                ConnectionModel.Terminal.Password = String.Empty;
            }

            // Only the displayed forward is cleared of destination and port in Dynamic mode; the
            // other model keeps its values.
            if (PortForward != null)
                if (PortForward.PortForward.Mode == PortForwardMode.Dynamic)
                {
                    PortForward.Destination = String.Empty;
                    PortForward.DestinationPort = 0;
                }
            // Each list's gateways are collected only when its model's UseSSHGateway is on;
            // otherwise an empty array replaces any stored gateways.
            ConnectionModel.Connection.Terminal.SSHGateways = ConnectionModel.Terminal.UseSSHGateway ? universalGatewayListView.GetGateways() : new SSHGateway[0];
            ConnectionModel.Connection.TerminalMac.SSHGateways = ConnectionModel.TerminalMac.UseSSHGateway ? macGatewayListView.GetGateways() : new SSHGateway[0];

            // The Mac key view is validated only in VPN mode; the unified key view is always
            // validated, and its answer is the method's result.
            if (IsVpn)
            {
                if (!pkMacPrivateKeyView.OnBeforeOKClick())
                {
                    return false;
                }
            }
            return pkPrivateKeyView.OnBeforeOKClick();
        }

        /// <summary>
        /// Copies both configuration sets from ConnectionModel.Connection into the given connection
        /// after the same port-forward check as OnBeforeOKClick. Mode is forced to Local on the
        /// live PortForwardUnified and PortForwardMac models, so a forward left in Dynamic mode is
        /// saved as Local and also changes in this controller.
        /// </summary>
        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
			{
				return false;
			}

            if (!CheckPortForward())
            {
                return false;
            }

            PortForwardUnified.PortForward.Mode = PortForwardMode.Local;
            connection.Terminal.PortForwards = new[] { PortForwardUnified.PortForward };

            connection.Terminal.Host = ConnectionModel.Connection.Terminal.Host;
            connection.Terminal.HostPort = ConnectionModel.Connection.Terminal.HostPort;
            connection.Terminal.Username = ConnectionModel.Connection.Terminal.Username;
            connection.Terminal.Password = ConnectionModel.Connection.Terminal.Password;
            connection.Terminal.InternetProtocol = ConnectionModel.Connection.Terminal.InternetProtocol;
            connection.Terminal.ShowLogs = ConnectionModel.Connection.Terminal.ShowLogs;

            // The pass phrase is emptied first, then each key type sets its own file name, data,
            // pass phrase and connection ID. A type not matched by any case keeps the pass phrase
            // empty and leaves the other key fields as they were on the target.
            connection.Terminal.PrivateKeyPassPhrase = string.Empty;
            connection.Terminal.PrivateKeyType = ConnectionModel.Connection.Terminal.PrivateKeyType;
            switch (connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.None;
                    connection.PrivateKeyConnectionID = String.Empty;
                    connection.Terminal.PrivateKeyFileName = String.Empty;
                    connection.Terminal.PrivateKeyData = String.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = String.Empty;
                    break;

                case PrivateKeyType.External:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.External;
                    connection.PrivateKeyConnectionID = String.Empty;
                    connection.Terminal.PrivateKeyFileName = ConnectionModel.Connection.Terminal.PrivateKeyFileName;
                    connection.Terminal.PrivateKeyData = String.Empty;
                    // A stored pass phrase is dropped when the user is prompted for it. For
                    // example, PrivateKeyPromptForPassPhrase=true saves an empty string.
                    connection.Terminal.PrivateKeyPassPhrase = ConnectionModel.Connection.Terminal.PrivateKeyPromptForPassPhrase ? String.Empty : ConnectionModel.Connection.Terminal.PrivateKeyPassPhrase;
                    break;

                case PrivateKeyType.File:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.File;
                    connection.PrivateKeyConnectionID = String.Empty;
                    connection.Terminal.PrivateKeyFileName = ConnectionModel.Connection.Terminal.PrivateKeyFileName;
                    connection.Terminal.PrivateKeyData = ConnectionModel.Connection.Terminal.PrivateKeyData;
                    connection.Terminal.PrivateKeyPassPhrase = ConnectionModel.Connection.Terminal.PrivateKeyPromptForPassPhrase ? String.Empty : ConnectionModel.Connection.Terminal.PrivateKeyPassPhrase;
                    break;

                case PrivateKeyType.Managed:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.Managed;
                    // Managed and PrivateVault keys take their IDs from the key view rather than
                    // from the model's fields.
                    connection.PrivateKeyConnectionID = pkPrivateKeyView.RepositoryID;
                    connection.Terminal.PrivateKeyFileName = String.Empty;
                    connection.Terminal.PrivateKeyData = String.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = String.Empty;
                    break;

                case PrivateKeyType.Generic:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.Generic;
                    connection.PrivateKeyConnectionID = String.Empty;
                    connection.Terminal.PrivateKeyFileName = String.Empty;
                    connection.Terminal.PrivateKeyData = String.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = String.Empty;
                    break;

                case PrivateKeyType.PrivateVault:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.PrivateVault;
                    connection.PrivateKeyConnectionID = pkPrivateKeyView.PrivateVaultRepositoryID;
                    connection.Terminal.PrivateKeyFileName = String.Empty;
                    connection.Terminal.PrivateKeyData = String.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = String.Empty;
                    break;
            }

            // Gateways come from the unified list only when the Terminal model uses an SSH
            // gateway; otherwise an empty array is saved.
            connection.Terminal.SSHGateways = ConnectionModel.Terminal.UseSSHGateway ? universalGatewayListView.GetGateways() : new SSHGateway[0];

            PortForwardMac.PortForward.Mode = PortForwardMode.Local;
            connection.TerminalMac.PortForwards = new[] { PortForwardMac.PortForward };

            connection.TerminalMac.Host = ConnectionModel.Connection.TerminalMac.Host;
            connection.TerminalMac.HostPort = ConnectionModel.Connection.TerminalMac.HostPort;
            connection.TerminalMac.Username = ConnectionModel.Connection.TerminalMac.Username;
            connection.TerminalMac.Password = ConnectionModel.Connection.TerminalMac.Password;
            connection.TerminalMac.InternetProtocol = ConnectionModel.Connection.TerminalMac.InternetProtocol;
            connection.TerminalMac.ShowLogs = ConnectionModel.Connection.TerminalMac.ShowLogs;

            // Mirrors the unified switch for the Mac set, taking IDs from pkMacPrivateKeyView and
            // writing them to TerminalMac.PrivateKeyConnectionID.
            connection.TerminalMac.PrivateKeyPassPhrase = string.Empty;
            connection.TerminalMac.PrivateKeyType = ConnectionModel.Connection.TerminalMac.PrivateKeyType;
            switch (connection.TerminalMac.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.None;
                    connection.TerminalMac.PrivateKeyConnectionID = String.Empty;
                    connection.TerminalMac.PrivateKeyFileName = String.Empty;
                    connection.TerminalMac.PrivateKeyData = String.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = String.Empty;
                    break;

                case PrivateKeyType.External:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.External;
                    connection.TerminalMac.PrivateKeyConnectionID = String.Empty;
                    connection.TerminalMac.PrivateKeyFileName = ConnectionModel.Connection.TerminalMac.PrivateKeyFileName;
                    connection.TerminalMac.PrivateKeyData = String.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = ConnectionModel.Connection.TerminalMac.PrivateKeyPromptForPassPhrase ? String.Empty : ConnectionModel.Connection.TerminalMac.PrivateKeyPassPhrase;
                    break;

                case PrivateKeyType.File:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.File;
                    connection.TerminalMac.PrivateKeyConnectionID = String.Empty;
                    connection.TerminalMac.PrivateKeyFileName = ConnectionModel.Connection.TerminalMac.PrivateKeyFileName;
                    connection.TerminalMac.PrivateKeyData = ConnectionModel.Connection.TerminalMac.PrivateKeyData;
                    connection.TerminalMac.PrivateKeyPassPhrase = ConnectionModel.Connection.TerminalMac.PrivateKeyPromptForPassPhrase ? String.Empty : ConnectionModel.Connection.TerminalMac.PrivateKeyPassPhrase;
                    break;

                case PrivateKeyType.Managed:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.Managed;
                    connection.TerminalMac.PrivateKeyConnectionID = pkMacPrivateKeyView.RepositoryID;
                    connection.TerminalMac.PrivateKeyFileName = String.Empty;
                    connection.TerminalMac.PrivateKeyData = String.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = String.Empty;
                    break;

                case PrivateKeyType.Generic:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.Generic;
                    connection.TerminalMac.PrivateKeyConnectionID = String.Empty;
                    connection.TerminalMac.PrivateKeyFileName = String.Empty;
                    connection.TerminalMac.PrivateKeyData = String.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = String.Empty;
                    break;

                case PrivateKeyType.PrivateVault:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.PrivateVault;
                    connection.TerminalMac.PrivateKeyConnectionID = pkMacPrivateKeyView.PrivateVaultRepositoryID;
                    connection.TerminalMac.PrivateKeyFileName = String.Empty;
                    connection.TerminalMac.PrivateKeyData = String.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = String.Empty;
                    break;
            }

            // Same gateway rule for the Mac set, using the Mac list.
            connection.TerminalMac.SSHGateways = ConnectionModel.TerminalMac.UseSSHGateway ? macGatewayListView.GetGateways() : new SSHGateway[0];

            return true;
        }

        /// <summary>
        /// Hides the base View with a cast to the concrete view type; the cast throws if the loaded
        /// view is of another type.
        /// </summary>
        new public SshTerminalTunnelConnectionSettingsView View
        {
            get { return((SshTerminalTunnelConnectionSettingsView)base.View); }
        }

        /// <summary>
        /// Used when the runtime wraps an existing native object by its handle.
        /// </summary>
        public SshTerminalTunnelConnectionSettingsViewController(nint handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is decoded from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public SshTerminalTunnelConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle for the given connection type
        /// descriptor.
        /// </summary>
        public SshTerminalTunnelConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "SshTerminalTunnelConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Runs its checks in order, and the first failure returns false, with an error message for
        /// missing hosts. Empty Source fails first. An empty Destination fails only for non-dynamic
        /// forwards, so a Dynamic forward with no destination passes.
        /// </summary>
        private bool CheckPortForward()
        {
            // No message is shown here, so this failure is silent.
            if (PortForward == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(PortForward.Source))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheLocalHostIsRequired, false);
                return false;
            }

            if (PortForward.PortForward.Mode != PortForwardMode.Dynamic && String.IsNullOrEmpty(PortForward.Destination))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheRemoteHostIsRequired, false);
                return false;
            }

            // A missing model also fails silently.
            if (ConnectionModel == null)
            {
                return false;
            }

            // In VPN mode without unified VPN, only TerminalMac.Host is checked and Terminal.Host
            // is ignored. For example, IsVpn=true, UseUnifiedVPN=false, an empty TerminalMac.Host
            // and no host repository show TheHostIsRequired.
            if (IsVpn)
            {
                if (!ConnectionModel.VPN.UseUnifiedVPN)
                {
                    if (String.IsNullOrEmpty(ConnectionModel.TerminalMac.Host) && !ConnectionModel.UseHostRepository)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                        return false;
                    }
                    return true;
                }
            }

            // In every other case Terminal.Host is required, unless the host comes from the host
            // repository.
            if (String.IsNullOrEmpty(ConnectionModel.Terminal.Host))
            {
                if (!ConnectionModel.UseHostRepository)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                    return false;
                }
            }
            return true;
        }
    }
}
