/*
 * Provides the macOS editor for an SSH tunnel entry that forwards a local port to a remote host,
 * with two parallel sets of settings: a unified one (Terminal, VPN) and a macOS-only one
 * (TerminalMac, VPNMac). AwakeFromNib binds the outlet views to exported key-value properties on
 * this controller, starts observers, and then calls SetPortForwardProperty, which builds one
 * PortForwardModel per set and picks the active one. The choice follows UseUnifiedVPN and IsVpn,
 * and OnChangeUseUnifiedVPN redoes it whenever the unified flag changes. On OK, OnBeforeOKClick
 * runs the shared validation in OnBeforeOKClickCommon and writes the port forwards back.
 * SaveConnectionFromControls validates again and copies both sets into a target connection,
 * normalizing the private-key fields per key type.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{

    /// <summary>
    /// Associates this editor with NativeSshTunnelConnectionTypeDescriptor, and registers the class
    /// with the Objective-C runtime under this name so the nib can instantiate it.
    /// </summary>
    [EditorForTypeDescriptorAttribute(typeof(NativeSshTunnelConnectionTypeDescriptor))]
    [Register(@"SshTerminalTunnelConnectionSettingsViewController")]
    public class SshTerminalTunnelConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Backing fields for the exported properties below. Each exported setter wraps its
        /// assignment in WillChangeValue and DidChangeValue, because plain C# fields raise no
        /// key-value notifications, and bound views would otherwise never refresh.
        /// </summary>
        private bool _browseAlgorithmSupportEnable;
        private bool _isDynamic;
        /// <summary>
        /// Starts false. The IsVpn setter is the only writer in this class.
        /// </summary>
        private bool _isVpn = false;
        private bool _loginEnabled = true;
        /// <summary>
        /// The port forward the local and remote port fields currently edit. It always refers to
        /// either _portForwardUnified or _portForwardMac once SetPortForwardProperty has run.
        /// </summary>
        private PortForwardModel _portForward;
        private bool _unifiedPrivakeKeyHidden;
        private bool _vpnEnabled = true;
        private bool _vpnLoginEnabled = true;
        /// <summary>
        /// Both configuration caches stay null until first read and are then filled lazily from
        /// UseUnifiedVPN.
        /// </summary>
        private NSObject _vpnTerminalConfiguration;
        private NSObject _vpnConfiguration;
        /// <summary>
        /// Built in SetPortForwardProperty. They are null before AwakeFromNib finishes, so
        /// SetToDefault and the OK and save paths depend on that call having happened.
        /// </summary>
        private PortForwardModel _portForwardUnified;
        private PortForwardModel _portForwardMac;

        // constructors

        public SshTerminalTunnelConnectionSettingsViewController(nint handle) : base(handle) { }
        /// <summary>
        /// Used when the controller is created from an archive such as a storyboard or nib. It only
        /// forwards to the base class.
        /// </summary>
        [Export("initWithCoder:")]
        public SshTerminalTunnelConnectionSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the view from the nib named SshTerminalTunnelConnectionSettingsView in the main
        /// bundle.
        /// </summary>
        public SshTerminalTunnelConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SshTerminalTunnelConnectionSettingsView", NSBundle.MainBundle) { }

        /// <summary>
        /// Outlets connected by the nib. They are null until the view is loaded, so they are used
        /// only from AwakeFromNib onward.
        /// </summary>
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
        // actions

        [Action("BrowseAlgorithmSupport:")]
        private void BrowseAlgorithmSupport(NSObject sender) => DialogHelper.RunSheetForController(new SelectTerminalAlgorithmSupportSettingsViewController(ConnectionModel.Connection));

        /// <summary>
        /// Disposes each outlet view and then nulls its property. The null checks let the method
        /// run more than once and skip outlets that were never connected.
        /// </summary>
        private void CleanUp()
        {
            if (this.pkMacPrivateKeyView != null)
            {
                this.pkMacPrivateKeyView.Dispose();
                this.pkMacPrivateKeyView = null;
            }

            if (this.pkPrivateKeyView != null)
            {
                this.pkPrivateKeyView.Dispose();
                this.pkPrivateKeyView = null;
            }

            if (this.psLocalPort != null) {
                this.psLocalPort.Dispose();
                this.psLocalPort = null;
            }

            if (this.psPort != null) {
                this.psPort.Dispose();
                this.psPort = null;
            }

            if (this.psRemotePort != null) {
                this.psRemotePort.Dispose();
                this.psRemotePort = null;
            }

            if (this.pvPassword != null) {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }

            if (this.pvSmartcardPin != null) {
                this.pvSmartcardPin.Dispose();
                this.pvSmartcardPin = null;
            }
        }

        /// <summary>
        /// Enables the algorithm-support browse button. OnChangeSupportMode sets it to true only
        /// while the terminal's AlgorithmSupportMode is Custom.
        /// </summary>
        [Export("browseAlgorithmSupportEnable")]
        private bool BrowseAlgorithmSupportEnable
        {
            get { return this._browseAlgorithmSupportEnable; }
            set { this.WillChangeValue("browseAlgorithmSupportEnable"); this._browseAlgorithmSupportEnable = value; this.DidChangeValue("browseAlgorithmSupportEnable"); }
        }

        /// <summary>
        /// Bound to the hidden state of the local and remote port fields. It is set by
        /// OnChangePortForwardMode each time PortForward is reassigned.
        /// </summary>
        [Export("isDynamic")]
        public bool IsDynamic
        {
            get { return this._isDynamic; }
            set { this.WillChangeValue("isDynamic"); this._isDynamic = value; this.DidChangeValue("isDynamic"); }
        }

        /// <summary>
        /// Setting this recomputes UnifiedPrivateKeyHidden as true only for a VPN entry that keeps
        /// separate macOS values. For example, IsVpn true with UseUnifiedVPN false gives true, and
        /// any other combination gives false. It does not reselect PortForward.
        /// </summary>
        [Export("isVpn")]
        public bool IsVpn
        {
            get { return this._isVpn; }
            set { this.WillChangeValue("isVpn"); this._isVpn = value; this.DidChangeValue("isVpn"); UnifiedPrivateKeyHidden = !ConnectionModel.VPN.UseUnifiedVPN && IsVpn; }
        }

        /// <summary>
        /// Enables the password view. It is true only when the credential source mode value is 0;
        /// see Handler_ObserveValue.
        /// </summary>
        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get { return this._loginEnabled; }
            set { this.WillChangeValue("loginEnabled"); this._loginEnabled = value; this.DidChangeValue("loginEnabled"); }
        }

        /// <summary>
        /// The key path portForward.source and portForward.destination reads through this property.
        /// AwakeFromNib also observes this key, so each assignment through the setter also updates
        /// IsDynamic.
        /// </summary>
        [Export("portForward")]
        private PortForwardModel PortForward
        {
            get { return this._portForward; }
            set { this.WillChangeValue("portForward"); this._portForward = value; this.DidChangeValue("portForward"); }
        }

        /// <summary>
        /// Plain property with no export and no change notification. Views reach these values only
        /// through PortForward.
        /// </summary>
        public PortForwardModel PortForwardMac
        {
            get { return this._portForwardMac; }
            set { this._portForwardMac = value; }
        }

        public PortForwardModel PortForwardUnified
        {
            get { return this._portForwardUnified; }
            set { this._portForwardUnified = value; }
        }

        /// <summary>
        /// Computed on every read from the data source settings and has no setter. It drives both
        /// the hidden and the negated editable bindings of the password view.
        /// </summary>
        [Export("sharedPasswordEnabled")]
        private bool SharedPasswordEnabled
        {
            get { return !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword; }
        }

        /// <summary>
        /// The exported key keeps the spelling unifiedPrivakeKeyHidden, and the binding at the
        /// smart-card PIN view uses the same string, so both must change together.
        /// </summary>
        [Export("unifiedPrivakeKeyHidden")]
        private bool UnifiedPrivateKeyHidden
        {
            get { return this._unifiedPrivakeKeyHidden; }
            set { this.WillChangeValue("unifiedPrivakeKeyHidden"); this._unifiedPrivakeKeyHidden = value; this.DidChangeValue("unifiedPrivakeKeyHidden"); }
        }

        /// <summary>
        /// Narrows the base view to the nib's view class. The cast throws if the loaded view has
        /// another type.
        /// </summary>
        public SshTerminalTunnelConnectionSettingsView View => (SshTerminalTunnelConnectionSettingsView)base.View;

        /// <summary>
        /// Exposes the VPN settings object that views bind to: ConnectionModel.VPN when the
        /// connection uses the unified VPN, otherwise VPNMac.
        /// </summary>
        [Export("vpnConfiguration")]
        public NSObject VpnConfiguration
        {
            get
            {
                // The choice is made on first read and then cached. Later switches come only
                // through the setter, which OnChangeUseUnifiedVPN calls.
                if (this._vpnConfiguration == null)
                {
                    if (this.ConnectionModel.Connection.VPN.UseUnifiedVPN)
                    {
                        this._vpnConfiguration = this.ConnectionModel.VPN;
                    }
                    else
                    {
                        this._vpnConfiguration = this.ConnectionModel.VPNMac;
                    }
                }

                return this._vpnConfiguration;
            }
            set { this.WillChangeValue("vpnConfiguration"); this._vpnConfiguration = value; this.DidChangeValue("vpnConfiguration"); }
        }

        [Export("vpnEnabled")]
        public bool VPNEnabled
        {
            get { return this._vpnEnabled; }
            set { this.WillChangeValue("vpnEnabled"); this._vpnEnabled = value; this.DidChangeValue("vpnEnabled"); }
        }

        [Export("vpnLoginEnabled")]
        public bool VPNLoginEnabled
        {
            get { return this._vpnLoginEnabled; }
            set { this.WillChangeValue("vpnLoginEnabled"); this._vpnLoginEnabled = value; this.DidChangeValue("vpnLoginEnabled"); }
        }

        /// <summary>
        /// Same lazy pattern as VpnConfiguration, but it picks the terminal settings: Terminal when
        /// unified, otherwise TerminalMac.
        /// </summary>
        [Export("vpnTerminalConfiguration")]
        public NSObject VpnTerminalConfiguration
        {
            get
            {
                if (this._vpnTerminalConfiguration == null)
                {
                    if (this.ConnectionModel.Connection.VPN.UseUnifiedVPN)
                    {
                        this._vpnTerminalConfiguration = this.ConnectionModel.Terminal;
                    }
                    else
                    {
                        this._vpnTerminalConfiguration = this.ConnectionModel.TerminalMac;
                    }
                }

                return this._vpnTerminalConfiguration;
            }
            set { this.WillChangeValue("vpnTerminalConfiguration"); this._vpnTerminalConfiguration = value; this.DidChangeValue("vpnTerminalConfiguration"); }
        }

        // overrides

        public override void AwakeFromNib()
        {
            // The base call runs first so that ConnectionModel and ObservingHandler from the base
            // controller are ready before any binding below uses them.
            base.AwakeFromNib();

            // Both key views use full key paths that go through ConnectionModel: the unified one
            // reads Terminal, the macOS one TerminalMac.
            this.pkPrivateKeyView.Initialize(this, "ConnectionModel.PrivateKeyConnectionID", "ConnectionModel.Terminal",
                nameof(TerminalConnection.PrivateKeyData));
            // Each private key view is enabled only while vpnEnabled is true.
            this.pkPrivateKeyView.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);

            this.pkMacPrivateKeyView.Initialize(this, "ConnectionModel.PrivateKeyConnectionID", "ConnectionModel.TerminalMac",
                nameof(TerminalConnection.PrivateKeyData));
            this.pkMacPrivateKeyView.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);

            // The SSH host port field always reads the unified terminal host, whichever terminal
            // set is active.
            this.psPort.Bind(new NSString("host"), this, "connectionModel.terminal.host", ObjectHelper.NSDictionaryEmpty);
            this.psPort.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            // Port 22 is shown as the default label when no SSH port is entered.
            this.psPort.DefaultPortLabel = 22;

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;
            // The continuous-update option pushes every keystroke into
            // connectionModel.terminal.password instead of waiting for editing to end.
            this.pvPassword.TextField.Bind(new NSString("value"), this, "connectionModel.terminal.password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // When shared passwords are enabled, the view is hidden, and the negated editable
            // binding at the next step also makes it read-only.
            this.pvPassword.Bind(new NSString("hidden"), this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
            // The view receives extra enable conditions from vpnEnabled and vpnLoginEnabled, in
            // addition to loginEnabled.
            this.pvPassword.Bind(new NSString("enabled2"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind(new NSString("enabled3"), this, "vpnLoginEnabled", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind(new NSString("editable"), this, "sharedPasswordEnabled", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this.pvPassword.Bind(new NSString("security"), this.ConnectionModel, "security", ObjectHelper.NSDictionaryEmpty);

            this.pvSmartcardPin.ShowOptionButton = true;
            this.pvSmartcardPin.ShowToggleButton = true;
            // The PIN field writes to the unified terminal's SmartCardPassword through a string
            // key path, with no binding options.
            NSObjectExtensions.Bind(this.pvSmartcardPin.TextField, "value", this, "connectionModel.terminal.SmartCardPassword", null);
            // The PIN view is enabled only when UnifiedPrivateKeyHidden is true, which means a VPN
            // entry with separate macOS values.
            NSObjectExtensions.Bind(this.pvSmartcardPin, "enabled", this, "unifiedPrivakeKeyHidden", null);
            NSObjectExtensions.Bind(this.pvSmartcardPin, "security", this.ConnectionModel, "security", null);

            // The host of the local port field follows portForward.source. Since it binds through
            // PortForward, swapping the active model changes which values this field edits.
            this.psLocalPort.Bind(new NSString("host"), this, "portForward.source", ObjectHelper.NSDictionaryEmpty);
            this.psLocalPort.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            // Hidden while the active forward is in Dynamic mode.
            this.psLocalPort.Bind(new NSString("hidden"), this, "isDynamic", ObjectHelper.NSDictionaryEmpty);
            // These defaults match the fallback port forward built in SetPortForwardProperty:
            // local 3390 and remote 3389.
            this.psLocalPort.DefaultPort = 3390;

            // The remote port field follows portForward.destination, using the same pattern as the
            // local field.
            this.psRemotePort.Bind(new NSString("host"), this, "portForward.destination", ObjectHelper.NSDictionaryEmpty);
            this.psRemotePort.Bind(new NSString("enabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            this.psRemotePort.Bind(new NSString("hidden"), this, "isDynamic", ObjectHelper.NSDictionaryEmpty);
            this.psRemotePort.DefaultPort = 3389;

            // The observer is registered with the New option only, and KVO does not call it at
            // registration. For that reason the next line computes the starting value of
            // LoginEnabled directly.
            this.ObservingHandler.StartObserving(ConnectionModel, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, Handler_ObserveValue);
            this.LoginEnabled = (ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0);
            // Observes the unified flag on the VPN model. The handler swaps the VPN configuration,
            // the terminal configuration and the active port forward.
            this.ObservingHandler.StartObserving(ConnectionModel.VPN, "UseUnifiedVPN", NSKeyValueObservingOptions.New, OnChangeUseUnifiedVPN);
            // Equivalent to the rule in the IsVpn setter: the value is false when the VPN is
            // unified, and otherwise equals IsVpn.
            this.UnifiedPrivateKeyHidden = (true == ConnectionModel.VPN.UseUnifiedVPN) ? false : this.IsVpn;

            // This observes this controller's own portForward key. It fires only through the
            // PortForward setter, and not when _portForward is assigned directly.
            this.ObservingHandler.StartObserving(this, "portForward", NSKeyValueObservingOptions.New, OnChangePortForwardMode);

            // The Initial option makes KVO call OnChangeSupportMode once right away, so the browse
            // button's enabled state is correct before any change.
            this.ObservingHandler.StartObserving(ConnectionModel.Terminal, nameof(TerminalConnection.AlgorithmSupportMode), NSKeyValueObservingOptions.Initial, OnChangeSupportMode);

            // This runs last because the port fields above are already bound to PortForward and
            // the observer is registered. PortForward is assigned through its setter, so bindings
            // and observers are told about the value.
            this.SetPortForwardProperty();
        }

        /// <summary>
        /// Runs validation in this order: the base class check, then OnBeforeOKClickCommon, then
        /// the private key views. Any false result stops the dialog from closing and skips the
        /// steps after it.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.OnBeforeOKClickCommon())
            {
                return false;
            }

            // A non-VPN entry never keeps the dynamic VPN port flag.
            if (!this.IsVpn)
            {
                this.ConnectionModel.VPN.UseDynamicPort = false;
            }

            // Writes back one-element arrays holding the first forward of each set.
            // SetPortForwardProperty only read index 0, so any further entries that were loaded
            // are dropped here.
            this.ConnectionModel.Connection.Terminal.PortForwards = new PortForward[]{PortForwardUnified.PortForward};
            this.ConnectionModel.Connection.TerminalMac.PortForwards = new PortForward[] { PortForwardMac.PortForward };

            // When the user must be asked each time, the stored unified password is cleared so it
            // is not kept.
            if (this.ConnectionModel.Terminal.AlwaysAskForPassword)
            {
                this.ConnectionModel.Terminal.Password = string.Empty;
            }

            // A Dynamic forward has no remote end, so its destination is emptied and its port set
            // to 0. This runs after the arrays above were assigned.
            if (this._portForward != null)
            {
                if (this._portForward.PortForward.Mode == PortForwardMode.Dynamic)
                {
                    this._portForward.Destination = string.Empty;
                    this._portForward.DestinationPort = 0;
                }
            }

            // The macOS key view is validated only for VPN entries. The unified key view is always
            // validated, and its result is the method's result.
            if (this.IsVpn)
            {
                if (!this.pkMacPrivateKeyView.OnBeforeOKClick())
                {
                    return false;
                }
            }

            return this.pkPrivateKeyView.OnBeforeOKClick();
        }

        /// <summary>
        /// Copies the editor's values into the given connection rather than into ConnectionModel.
        /// It runs the shared validation again first, so a save that skips OK still gets the same
        /// host and port checks.
        /// </summary>
        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
            {
                return false;
            }

            if (!this.OnBeforeOKClickCommon())
            {
                return false;
            }

            // The mode is forced to Local before saving. This changes the shared model object as
            // well, so a Dynamic choice is replaced on save.
            this.PortForwardUnified.PortForward.Mode = PortForwardMode.Local;
            connection.Terminal.PortForwards = new PortForward[]{PortForwardUnified.PortForward};
            // Each field is read from ConnectionModel.Connection. The views edit that object, and
            // the target connection may be a different instance.
            connection.Terminal.Host = this.ConnectionModel.Connection.Terminal.Host;
            connection.Terminal.HostPort = this.ConnectionModel.Connection.Terminal.HostPort;
            connection.Terminal.Username = this.ConnectionModel.Connection.Terminal.Username;
            connection.Terminal.Password = this.ConnectionModel.Connection.Terminal.Password;
            connection.Terminal.InternetProtocol = this.ConnectionModel.Connection.Terminal.InternetProtocol;
            connection.Terminal.ShowLogs = this.ConnectionModel.Connection.Terminal.ShowLogs;
            // The passphrase is cleared before the switch, so a key type with no case below keeps
            // an empty passphrase.
            connection.Terminal.PrivateKeyPassPhrase = string.Empty;
            connection.Terminal.PrivateKeyType = this.ConnectionModel.Connection.Terminal.PrivateKeyType;
            // The switch keeps only the fields that matter for the selected key type and empties
            // the rest. For example, a Link key keeps just the repository ID from the key view and
            // clears the file name, data and passphrase.
            switch (connection.Terminal.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.None;
                    connection.PrivateKeyConnectionID = string.Empty;
                    connection.Terminal.PrivateKeyFileName = string.Empty;
                    connection.Terminal.PrivateKeyData = string.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.File:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.File;
                    connection.PrivateKeyConnectionID = string.Empty;
                    connection.Terminal.PrivateKeyFileName = this.ConnectionModel.Connection.Terminal.PrivateKeyFileName;
                    connection.Terminal.PrivateKeyData = string.Empty;
                    // If the user is asked for the passphrase at connect time, the stored one is
                    // emptied. If not, the entered passphrase is saved with the file reference.
                    connection.Terminal.PrivateKeyPassPhrase = this.ConnectionModel.Connection.Terminal.PrivateKeyPromptForPassPhrase ? string.Empty : this.ConnectionModel.Connection.Terminal.PrivateKeyPassPhrase;
                    break;
                case PrivateKeyType.Data:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.Data;
                    connection.PrivateKeyConnectionID = string.Empty;
                    connection.Terminal.PrivateKeyFileName = this.ConnectionModel.Connection.Terminal.PrivateKeyFileName;
                    connection.Terminal.PrivateKeyData = this.ConnectionModel.Connection.Terminal.PrivateKeyData;
                    connection.Terminal.PrivateKeyPassPhrase = this.ConnectionModel.Connection.Terminal.PrivateKeyPromptForPassPhrase ? string.Empty : this.ConnectionModel.Connection.Terminal.PrivateKeyPassPhrase;
                    break;
                case PrivateKeyType.Link:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.Link;
                    // A linked key stores the repository entry chosen in the unified key view. In
                    // the unified set the ID is stored on the connection itself.
                    connection.PrivateKeyConnectionID = this.pkPrivateKeyView.RepositoryID;
                    connection.Terminal.PrivateKeyFileName = string.Empty;
                    connection.Terminal.PrivateKeyData = string.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.MyDefault:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.MyDefault;
                    connection.PrivateKeyConnectionID = string.Empty;
                    connection.Terminal.PrivateKeyFileName = string.Empty;
                    connection.Terminal.PrivateKeyData = string.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.PrivateVault:
                    connection.Terminal.PrivateKeyType = PrivateKeyType.PrivateVault;
                    // A private vault key stores the vault ID taken from the key view, not from
                    // the model.
                    connection.PrivateKeyConnectionID = this.pkPrivateKeyView.PrivateVaultRepositoryID;
                    connection.Terminal.PrivateKeyFileName = string.Empty;
                    connection.Terminal.PrivateKeyData = string.Empty;
                    connection.Terminal.PrivateKeyPassPhrase = string.Empty;
                    break;
            }

            // Mac
            this.PortForwardMac.PortForward.Mode = PortForwardMode.Local;
            // The macOS set follows the same steps, reading from TerminalMac and from
            // pkMacPrivateKeyView. Its Mode was forced to Local on the shared model just before.
            connection.TerminalMac.PortForwards = new PortForward[]{PortForwardMac.PortForward};
            connection.TerminalMac.Host = this.ConnectionModel.Connection.TerminalMac.Host;
            connection.TerminalMac.HostPort = this.ConnectionModel.Connection.TerminalMac.HostPort;
            connection.TerminalMac.Username = this.ConnectionModel.Connection.TerminalMac.Username;
            connection.TerminalMac.Password = this.ConnectionModel.Connection.TerminalMac.Password;
            connection.TerminalMac.InternetProtocol = this.ConnectionModel.Connection.TerminalMac.InternetProtocol;
            connection.TerminalMac.ShowLogs = this.ConnectionModel.Connection.TerminalMac.ShowLogs;
            connection.TerminalMac.PrivateKeyPassPhrase = string.Empty;
            connection.TerminalMac.PrivateKeyType = this.ConnectionModel.Connection.TerminalMac.PrivateKeyType;
            switch (connection.TerminalMac.PrivateKeyType)
            {
                case PrivateKeyType.None:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.None;
                    // In the macOS set, the linked key ID is stored on TerminalMac instead of on
                    // the connection.
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    connection.TerminalMac.PrivateKeyFileName = string.Empty;
                    connection.TerminalMac.PrivateKeyData = string.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.File:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.File;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    connection.TerminalMac.PrivateKeyFileName = this.ConnectionModel.Connection.TerminalMac.PrivateKeyFileName;
                    connection.TerminalMac.PrivateKeyData = string.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = this.ConnectionModel.Connection.TerminalMac.PrivateKeyPromptForPassPhrase ? string.Empty : this.ConnectionModel.Connection.TerminalMac.PrivateKeyPassPhrase;
                    break;
                case PrivateKeyType.Data:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.Data;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    connection.TerminalMac.PrivateKeyFileName = this.ConnectionModel.Connection.TerminalMac.PrivateKeyFileName;
                    connection.TerminalMac.PrivateKeyData = this.ConnectionModel.Connection.TerminalMac.PrivateKeyData;
                    connection.TerminalMac.PrivateKeyPassPhrase = this.ConnectionModel.Connection.TerminalMac.PrivateKeyPromptForPassPhrase ? string.Empty : this.ConnectionModel.Connection.TerminalMac.PrivateKeyPassPhrase;
                    break;
                case PrivateKeyType.Link:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.Link;
                    connection.TerminalMac.PrivateKeyConnectionID = this.pkMacPrivateKeyView.RepositoryID;
                    connection.TerminalMac.PrivateKeyFileName = string.Empty;
                    connection.TerminalMac.PrivateKeyData = string.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.MyDefault:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.MyDefault;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    connection.TerminalMac.PrivateKeyFileName = string.Empty;
                    connection.TerminalMac.PrivateKeyData = string.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = string.Empty;
                    break;
                case PrivateKeyType.PrivateVault:
                    connection.TerminalMac.PrivateKeyType = PrivateKeyType.PrivateVault;
                    connection.TerminalMac.PrivateKeyConnectionID = this.pkMacPrivateKeyView.PrivateVaultRepositoryID;
                    connection.TerminalMac.PrivateKeyFileName = string.Empty;
                    connection.TerminalMac.PrivateKeyData = string.Empty;
                    connection.TerminalMac.PrivateKeyPassPhrase = string.Empty;
                    break;

            }

            return true;
        }

        /// <summary>
        /// Resets both sets to the same blank state: an empty host and port 0, local forward
        /// localhost:3390 to an empty host on port 3389, IPv4, logs shown, and no private key. It
        /// writes through PortForwardUnified and PortForwardMac, so it needs SetPortForwardProperty
        /// to have run.
        /// </summary>
        public void SetToDefault()
        {
            //Detault Values
            PortForwardUnified.Destination = string.Empty;
            PortForwardUnified.DestinationPort = 3389;
            PortForwardUnified.Source = "localhost";
            PortForwardUnified.SourcePort = 3390;
            // Enum-valued fields are set by looking up the matching entry in the model's list of
            // available values. If no entry matches, FirstOrDefault yields null and that null is
            // assigned.
            PortForwardUnified.Mode = PortForwardUnified.AvailableModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)PortForwardMode.Local);
            ConnectionModel.Terminal.Host = string.Empty;
            ConnectionModel.Terminal.HostPort = 0;
            ConnectionModel.Terminal.Username = string.Empty;
            ConnectionModel.Terminal.Password = string.Empty;
            ConnectionModel.Terminal.InternetProtocolValue = ConnectionModel.Terminal.AvailableInternetProtocols.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)InternetProtocol.IPv4);
            ConnectionModel.Terminal.ShowLogs = true;
            ConnectionModel.Terminal.PrivateKeyPassPhrase = string.Empty;
            ConnectionModel.Terminal.PrivateKeyTypeValue = ConnectionModel.Terminal.AvailablePrivateKeyTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)PrivateKeyType.None);
            ConnectionModel.PrivateKeyConnectionID = string.Empty;
            ConnectionModel.Terminal.PrivateKeyFileName = string.Empty;
            ConnectionModel.Terminal.PrivateKeyData = string.Empty;
            ConnectionModel.Terminal.PrivateKeyPassPhrase = string.Empty;

            //Mac
            PortForwardMac.Destination = string.Empty;
            PortForwardMac.DestinationPort = 3389;
            PortForwardMac.Source = "localhost";
            PortForwardMac.SourcePort = 3390;
            PortForwardMac.Mode = PortForwardMac.AvailableModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)PortForwardMode.Local);
            ConnectionModel.TerminalMac.Host = string.Empty;
            ConnectionModel.TerminalMac.HostPort = 0;
            ConnectionModel.TerminalMac.Username = string.Empty;
            ConnectionModel.TerminalMac.Password = string.Empty;
            ConnectionModel.TerminalMac.InternetProtocolValue = ConnectionModel.TerminalMac.AvailableInternetProtocols.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)InternetProtocol.IPv4);
            ConnectionModel.TerminalMac.ShowLogs = true;
            ConnectionModel.TerminalMac.PrivateKeyPassPhrase = string.Empty;
            ConnectionModel.TerminalMac.PrivateKeyTypeValue = ConnectionModel.TerminalMac.AvailablePrivateKeyTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)PrivateKeyType.None);
            // PrivateKeyConnectionID lives on ConnectionModel, not on the terminal, so both halves
            // clear the same property.
            ConnectionModel.PrivateKeyConnectionID = string.Empty;
            ConnectionModel.TerminalMac.PrivateKeyFileName = string.Empty;
            ConnectionModel.TerminalMac.PrivateKeyData = string.Empty;
            ConnectionModel.TerminalMac.PrivateKeyPassPhrase = string.Empty;
        }

        /// <summary>
        /// Checks, in order, that the active port forward exists, its source is set, its
        /// destination is set unless it is Dynamic, ConnectionModel exists, and the right terminal
        /// has a host. A missing model returns false without a message; each other failure shows an
        /// error first.
        /// </summary>
        private bool OnBeforeOKClickCommon()
        {
            if (this._portForward == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(this._portForward.Source))
            {
                
                // The dialog result is not used. The method returns false whatever the user
                // answers.
                var showInfo = Kernel.UIService.ShowErrorMessage(MsgResources.TheLocalHostIsRequired, false);
                return false;
            }

            // A Dynamic forward skips the destination check, since it has no fixed remote host.
            if (this._portForward.PortForward.Mode != PortForwardMode.Dynamic)
            {
                if (string.IsNullOrEmpty(this._portForward.Destination))
                {
                    var showInfo = Kernel.UIService.ShowErrorMessage(MsgResources.TheRemoteHostIsRequired, false);
                    return false;
                }
            }

            if (this.ConnectionModel == null)
            {
                return false;
            }

            // Picks which host to require. For a VPN entry with UseUnifiedVPN false,
            // TerminalMac.Host must be set. In every other case, including a non-VPN entry,
            // Terminal.Host is checked.
            if (this.IsVpn && this.ConnectionModel.VPN.UseUnifiedVPN == false)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.TerminalMac.Host))
                {
                    var showInfo = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);

                    return false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Terminal.Host))
                {
                    var showInfo = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Called when the credential source mode changes. It uses the same rule as AwakeFromNib,
        /// so login is enabled only for value 0.
        /// </summary>
        private void Handler_ObserveValue(string keyPath, NSObject ofObject, NSDictionary change)
        {
            // The as cast yields null when the new value is missing or not an EnumValueModel. That
            // case disables login.
            var newCredentialSourceModeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
            this.LoginEnabled = (newCredentialSourceModeValue != null && newCredentialSourceModeValue.Value == 0);
        }

        /// <summary>
        /// Builds PortForwardUnified and PortForwardMac from the first stored forward of Terminal
        /// and TerminalMac. If a list is null or empty, a default forward is used instead.
        /// </summary>
        private void SetPortForwardProperty()
        {
            if (!ArrayUtils.IsNullOrEmpty(this.ConnectionModel.Connection.Terminal.PortForwards))
            {
                var port = this.ConnectionModel.Connection.Terminal.PortForwards[0];
                this.PortForwardUnified = new PortForwardModel(port);
                // A stored forward with an empty source falls back to localhost, which keeps the
                // local host check in OnBeforeOKClickCommon from failing on old data.
                if (string.IsNullOrEmpty(this.PortForwardUnified.Source))
                {
                    this.PortForwardUnified.Source = "localhost";
                }
            }
            else
            {
                // The fallback forward is localhost:3390 to an empty destination on port 3389, in
                // Local mode.
                var port = new PortForward("localhost", 3390, string.Empty, 3389, PortForwardMode.Local, string.Empty);
                this.PortForwardUnified = new PortForwardModel(port);
            }

            if (!ArrayUtils.IsNullOrEmpty(this.ConnectionModel.Connection.TerminalMac.PortForwards))
            {
                var port = this.ConnectionModel.Connection.TerminalMac.PortForwards[0];
                this.PortForwardMac = new PortForwardModel(port);
                if (string.IsNullOrEmpty(this.PortForwardMac.Source))
                {
                    this.PortForwardMac.Source = "localhost";
                }
            }
            else
            {
                var port = new PortForward("localhost", 3390, string.Empty, 3389, PortForwardMode.Local, string.Empty);
                this.PortForwardMac = new PortForwardModel(port);
            }

            // The active port forward is the unified one unless this is a VPN entry with separate
            // macOS values. Bindings read PortForward, so this choice decides which pair of values
            // the local and remote port fields edit. The setter is used, so a change
            // notification for portForward is raised here.
            this.PortForward = (this.ConnectionModel.VPN.UseUnifiedVPN || !this.IsVpn) ? this.PortForwardUnified : this.PortForwardMac;
        }

        /// <summary>
        /// Reads the mode from the PortForward object wrapped by the currently active model.
        /// </summary>
        private void OnChangePortForwardMode(String keyPath, NSObject ofObject, NSDictionary change)
        {
            // This throws if PortForward is still null. The dynamic mode hides the local and
            // remote port fields through the isDynamic bindings.
            this.IsDynamic = this.PortForward.PortForward.Mode == PortForwardMode.Dynamic;
        }

        /// <summary>
        /// Keeps the views in step with the unified flag. It updates both configuration objects and
        /// the active port forward, and then applies the same rule as the IsVpn setter to
        /// UnifiedPrivateKeyHidden.
        /// </summary>
        private void OnChangeUseUnifiedVPN(string keyPath, NSObject ofObject, NSDictionary change)
        {
            if (this.ConnectionModel.Connection.VPN.UseUnifiedVPN)
            {
                this.VpnConfiguration = this.ConnectionModel.VPN;
                this.VpnTerminalConfiguration = this.ConnectionModel.Terminal;
                // Assigning through the setter raises WillChangeValue and DidChangeValue, so the
                // port fields bound to PortForward.Source and PortForward.Destination are told
                // about the switch, and isDynamic is recomputed.
                this.PortForward = PortForwardUnified;
            }
            else
            {
                this.VpnConfiguration = this.ConnectionModel.VPNMac;
                this.VpnTerminalConfiguration = this.ConnectionModel.TerminalMac;
                // A non-unified but non-VPN entry keeps editing the unified forward, which matches
                // the selection rule in SetPortForwardProperty.
                this.PortForward = this.IsVpn ? PortForwardMac : PortForwardUnified;
            }

            this.UnifiedPrivateKeyHidden = !this.ConnectionModel.VPN.UseUnifiedVPN && this.IsVpn;
        }

        /// <summary>
        /// Runs once at registration because of the Initial option, and again when the observed
        /// AlgorithmSupportMode changes. Only Custom enables the browse button.
        /// </summary>
        private void OnChangeSupportMode()
        {
            this.BrowseAlgorithmSupportEnable = this.ConnectionModel.Connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom;
        }
    }
}
