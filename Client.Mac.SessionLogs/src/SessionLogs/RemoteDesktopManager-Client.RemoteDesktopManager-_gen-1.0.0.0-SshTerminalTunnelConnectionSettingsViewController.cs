/*
 * Edits an SSH tunnel connection that sets up one port forward over either a unified terminal
 * configuration or a Mac terminal configuration, choosing between them from the VPN settings.
 * AwakeFromNib binds the nib's key, port and password views to this controller's
 * key-value-observable properties and registers three observers. It then runs LoadPortForwards,
 * which builds one view model per terminal from that terminal's first stored forward. PortForward,
 * VpnConfiguration and VpnTerminalConfiguration point at either the unified or the Mac objects;
 * they are picked at load time and picked again by OnVpnModeChanged. ValidateSettings checks the
 * active forward and writes both view models back into the context's connection, while
 * PrepareConnection copies host, credential, key and forward data from the context's two terminals
 * into a target connection.
 */
namespace SessionLogs {
    /// <summary>
    /// Names SessionLogs.SshTerminalTunnelPanel as the panel type and registers the class with the
    /// Objective-C runtime under the given name, so a nib can create it by that name.
    /// </summary>
    [PanelAttribute(typeof(SessionLogs.SshTerminalTunnelPanel))]
    [Foundation.RegisterAttribute("SshTerminalTunnelConnectionSettingsViewController")]
    public sealed class SshTerminalTunnelConnectionSettingsViewController : ConnectionEditorController {
        /// <summary>
        /// Backing fields for the six nib outlets below; they are first used in AwakeFromNib, and
        /// ReleaseDesignerOutlets disposes and clears them.
        /// </summary>
        private PrivateKeyView macPrivateKeyView;
        private PrivateKeyView privateKeyView;
        private PortField localPortField;
        private PortField portField;
        private PortField remotePortField;
        private PasswordField passwordField;
        /// <summary>
        /// Mirrors whether the active forward's mode is Dynamic; OnPortForwardModeChanged keeps it
        /// in step through the IsDynamic setter.
        /// </summary>
        private bool isDynamic;
        private bool isVpn;
        /// <summary>
        /// The forward view model the editor currently works on. It is assigned only from
        /// portForwardUnified or portForwardMac, in LoadPortForwards and OnVpnModeChanged, and
        /// ValidatePortForward and ValidateSettings read it.
        /// </summary>
        private PortForwardViewModel portForward;
        private bool unifiedPrivateKeyHidden;
        /// <summary>
        /// Filled on first read of VpnConfiguration and VpnTerminalConfiguration, then kept until
        /// their setters replace them; OnVpnModeChanged does that on each VPN mode change.
        /// </summary>
        private Foundation.NSObject vpnConfiguration;
        private Foundation.NSObject vpnTerminalConfiguration;
        private PortForwardViewModel portForwardMac;
        private PortForwardViewModel portForwardUnified;
        /// <summary>
        /// Holds the three observations registered in AwakeFromNib; Dispose disposes it.
        /// </summary>
        private readonly KeyValueObserver observer = new KeyValueObserver();
        /// <summary>
        /// All three flags start true. AwakeFromNib recomputes loginEnabled at once, while the two
        /// VPN flags change only through their setters.
        /// </summary>
        private bool loginEnabled = true;
        private bool vpnEnabled = true;
        private bool vpnLoginEnabled = true;
        /// <summary>
        /// Used by the runtime to wrap a native instance that already exists.
        /// </summary>
        public SshTerminalTunnelConnectionSettingsViewController (System.IntPtr handle) : base (handle) {
        }
        /// <summary>
        /// Used when the controller is decoded from a nib or archive.
        /// </summary>
        [Foundation.ExportAttribute("initWithCoder:")]
        public SshTerminalTunnelConnectionSettingsViewController(Foundation.NSCoder coder) : base (coder) {
        }
        /// <summary>
        /// Creates the controller for an editor context, loading its view from the main bundle
        /// under a nib name read from the resource strings.
        /// </summary>
        public SshTerminalTunnelConnectionSettingsViewController(EditorContext context) : base (context, ResourceStrings.GetLocalizedString(5832), Foundation.NSBundle.MainBundle) {
        }
        /// <summary>
        /// Outlet properties the nib connects to; each only forwards to its backing field, so code
        /// here uses the fields and the properties interchangeably.
        /// </summary>
        [Foundation.OutletAttribute]
        private PrivateKeyView pkMacPrivateKeyView {
            get { return macPrivateKeyView; }
            set { macPrivateKeyView = value; }
        }
        [Foundation.OutletAttribute]
        private PrivateKeyView pkPrivateKeyView {
            get { return privateKeyView; }
            set { privateKeyView = value; }
        }
        [Foundation.OutletAttribute]
        private PortField psLocalPort {
            get { return localPortField; }
            set { localPortField = value; }
        }
        [Foundation.OutletAttribute]
        private PortField psPort {
            get { return portField; }
            set { portField = value; }
        }
        [Foundation.OutletAttribute]
        private PortField psRemotePort {
            get { return remotePortField; }
            set { remotePortField = value; }
        }
        [Foundation.OutletAttribute]
        private PasswordField pvPassword {
            get { return passwordField; }
            set { passwordField = value; }
        }
        /// <summary>
        /// Disposes each outlet that is set and nulls it. A second call finds every outlet null and
        /// does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets() {
            if ((object)pkMacPrivateKeyView != null) {
                ((Foundation.NSObject)pkMacPrivateKeyView).Dispose();
                pkMacPrivateKeyView = null;
            }
            if ((object)pkPrivateKeyView != null) {
                ((Foundation.NSObject)pkPrivateKeyView).Dispose();
                pkPrivateKeyView = null;
            }
            if ((object)psLocalPort != null) {
                ((Foundation.NSObject)psLocalPort).Dispose();
                psLocalPort = null;
            }
            if ((object)psPort != null) {
                ((Foundation.NSObject)psPort).Dispose();
                psPort = null;
            }
            if ((object)psRemotePort != null) {
                ((Foundation.NSObject)psRemotePort).Dispose();
                psRemotePort = null;
            }
            if ((object)pvPassword != null) {
                ((Foundation.NSObject)pvPassword).Dispose();
                pvPassword = null;
            }
        }
        /// <summary>
        /// Wraps the write in will and did change notifications. The key it announces is the same
        /// key psRemotePort binds with a negating transformer, so a true value here reaches that
        /// field as false.
        /// </summary>
        [Foundation.ExportAttribute("isDynamic")]
        public bool IsDynamic {
            get { return isDynamic; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(4976));
                isDynamic = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(4976));
            }
        }
        /// <summary>
        /// After announcing the change, recomputes UnifiedPrivateKeyHidden with the same rule
        /// AwakeFromNib and OnVpnModeChanged use. With UseUnifiedVpn false, setting true hides the
        /// unified key and setting false shows it; with UseUnifiedVpn true it stays shown.
        /// PortForward is not re-picked here.
        /// </summary>
        [Foundation.ExportAttribute("isVpn")]
        public bool IsVpn {
            get { return isVpn; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(4995));
                isVpn = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(4995));
                bool hidden;
                if (!base.Context.UnifiedVpn.UseUnifiedVpn) {
                    hidden = IsVpn;
                }
                else {
                    hidden = false;
                }
                UnifiedPrivateKeyHidden = hidden;
            }
        }
        /// <summary>
        /// Plain properties with no export and no change notification, so assigning them does not
        /// move PortForward or reach any binding; LoadPortForwards fills both.
        /// </summary>
        public PortForwardViewModel PortForwardMac {
            get { return portForwardMac; }
            set { portForwardMac = value; }
        }
        public PortForwardViewModel PortForwardUnified {
            get { return portForwardUnified; }
            set { portForwardUnified = value; }
        }
        /// <summary>
        /// Narrows the base connection settings to the tunnel settings view type; the cast throws
        /// if the base holds another type.
        /// </summary>
        public SshTerminalTunnelSettingsView ConnectionSettings {
            get { return (SshTerminalTunnelSettingsView)(object)base.ConnectionSettings; }
        }
        /// <summary>
        /// On the first read, picks the context's UnifiedVpn or MacVpn from
        /// Connection.VPN.UseUnifiedVPN and caches the pick; later reads return the cache until the
        /// setter replaces it.
        /// </summary>
        [Foundation.ExportAttribute("vpnConfiguration")]
        public Foundation.NSObject VpnConfiguration {
            get {
                if ((object)vpnConfiguration == null) {
                    if (base.Context.Connection.VPN.UseUnifiedVPN) {
                        vpnConfiguration = base.Context.UnifiedVpn;
                    }
                    else {
                        vpnConfiguration = base.Context.MacVpn;
                    }
                }
                return vpnConfiguration;
            }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(5006));
                vpnConfiguration = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(5006));
            }
        }
        /// <summary>
        /// The key this setter announces is bound by both key views, all three port fields and the
        /// password field in AwakeFromNib, so one change here reaches all six views.
        /// </summary>
        [Foundation.ExportAttribute("vpnEnabled")]
        public bool VpnEnabled {
            get { return vpnEnabled; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(4691));
                vpnEnabled = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(4691));
            }
        }
        /// <summary>
        /// Its key is bound only on the password field, under a binding name the other flags don't
        /// use.
        /// </summary>
        [Foundation.ExportAttribute("vpnLoginEnabled")]
        public bool VpnLoginEnabled {
            get { return vpnLoginEnabled; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(5039));
                vpnLoginEnabled = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(5039));
            }
        }
        /// <summary>
        /// Same lazy pick as VpnConfiguration, between the context's UnifiedTerminal and
        /// MacTerminal, with the same flag deciding.
        /// </summary>
        [Foundation.ExportAttribute("vpnTerminalConfiguration")]
        public Foundation.NSObject VpnTerminalConfiguration {
            get {
                if ((object)vpnTerminalConfiguration == null) {
                    if (base.Context.Connection.VPN.UseUnifiedVPN) {
                        vpnTerminalConfiguration = base.Context.UnifiedTerminal;
                    }
                    else {
                        vpnTerminalConfiguration = base.Context.MacTerminal;
                    }
                }
                return vpnTerminalConfiguration;
            }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(5070));
                vpnTerminalConfiguration = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(5070));
            }
        }
        /// <summary>
        /// Private but exported, so the password field's binding can still read it. It is true only
        /// while the context's selected session exists and has Kind 0.
        /// </summary>
        [Foundation.ExportAttribute("loginEnabled")]
        private bool LoginEnabled {
            get { return loginEnabled; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(712));
                loginEnabled = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(712));
            }
        }
        /// <summary>
        /// Announces the swap, so observers of this key see the other view model when
        /// OnVpnModeChanged or LoadPortForwards reassigns it.
        /// </summary>
        [Foundation.ExportAttribute("portForward")]
        private PortForwardViewModel PortForward {
            get { return portForward; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(5119));
                portForward = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(5119));
            }
        }
        /// <summary>
        /// Computed from the shared-password policy on each read; nothing here announces a change
        /// to it.
        /// </summary>
        [Foundation.ExportAttribute("sharedPasswordEnabled")]
        private bool SharedPasswordEnabled {
            get { return !AppSettings.Current.Policies.DisableSharedPassword; }
        }
        /// <summary>
        /// True only when the unified VPN is off and IsVpn is on; it is set by the IsVpn setter,
        /// AwakeFromNib and OnVpnModeChanged, all with that rule.
        /// </summary>
        [Foundation.ExportAttribute("unifiedPrivakeKeyHidden")]
        private bool UnifiedPrivateKeyHidden {
            get { return unifiedPrivateKeyHidden; }
            set {
                this.WillChangeValue(ResourceStrings.GetLocalizedString(5142));
                unifiedPrivateKeyHidden = value;
                this.DidChangeValue(ResourceStrings.GetLocalizedString(5142));
            }
        }
        /// <summary>
        /// Runs after the outlets are connected, so every binding and observer is set up here and
        /// not in the constructors. The order matters: observers are registered before the initial
        /// values are computed, and LoadPortForwards runs last.
        /// </summary>
        public override void AwakeFromNib() {
            base.AwakeFromNib();
            // BindTo hands each key view this controller and three key paths; the views share the
            // third path and differ in the first two. A further binding ties each view to the key
            // the VpnEnabled setter announces.
            pkPrivateKeyView.BindTo((Foundation.NSObject)this, ResourceStrings.GetLocalizedString(737), ResourceStrings.GetLocalizedString(786), ResourceStrings.GetLocalizedString(863));
            ((Foundation.NSObject)pkPrivateKeyView).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(966)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4691), BindingOptions.ValueBinding);
            pkMacPrivateKeyView.BindTo((Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5189), ResourceStrings.GetLocalizedString(5244), ResourceStrings.GetLocalizedString(863));
            ((Foundation.NSObject)pkMacPrivateKeyView).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(966)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4691), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psPort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(912)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5345), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psPort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(966)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4691), BindingOptions.ValueBinding);
            // psPort falls back to 22. Next, the password field may reveal and generate. Its text
            // field binds with continuous updates, so the bound value follows each keystroke
            // instead of waiting for editing to end. Its other bindings use the LoginEnabled,
            // VpnEnabled and VpnLoginEnabled keys, a negated key and a key on the context.
            psPort.DefaultPort = 22;
            ((SecureTextField)pvPassword).AllowReveal = true;
            ((SecureTextField)pvPassword).AllowGenerate = true;
            ((Foundation.NSObject)((SecureTextField)pvPassword).TextField).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(938)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5412), Foundation.NSDictionary.FromObjectAndKey((Foundation.NSObject)Foundation.NSNumber.FromBoolean(true), (Foundation.NSObject)ChangeKeys.ContinuouslyUpdatesValueOption));
            ((Foundation.NSObject)pvPassword).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(966)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(712), BindingOptions.ValueBinding);
            ((Foundation.NSObject)pvPassword).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(981)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(998), BindingOptions.ValueBinding);
            ((Foundation.NSObject)pvPassword).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(1041)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4691), BindingOptions.ValueBinding);
            ((Foundation.NSObject)pvPassword).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(5479)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5039), BindingOptions.ValueBinding);
            ((Foundation.NSObject)pvPassword).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(5496)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5513), Foundation.NSDictionary.FromObjectAndKey((Foundation.NSObject)ChangeKeys.NegateBooleanTransformer, (Foundation.NSObject)ChangeKeys.ValueTransformerNameOption));
            ((Foundation.NSObject)pvPassword).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(1099)), (Foundation.NSObject)base.Context, ResourceStrings.GetLocalizedString(1099), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psLocalPort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(912)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5604), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psLocalPort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(966)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4691), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psLocalPort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(5649)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5662), BindingOptions.ValueBinding);
            // 3390 and the 3389 below match the local and remote ports that
            // ResetPortForwardDefaults writes into both view models.
            psLocalPort.DefaultPort = 3390;
            ((Foundation.NSObject)psRemotePort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(912)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5725), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psRemotePort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(966)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4691), BindingOptions.ValueBinding);
            ((Foundation.NSObject)psRemotePort).Bind(new Foundation.NSString(ResourceStrings.GetLocalizedString(981)), (Foundation.NSObject)this, ResourceStrings.GetLocalizedString(4976), Foundation.NSDictionary.FromObjectAndKey((Foundation.NSObject)ChangeKeys.NegateBooleanTransformer, (Foundation.NSObject)ChangeKeys.ValueTransformerNameOption));
            // The remote port field's third binding reads the IsDynamic key through a negating
            // transformer, as set just above.
            psRemotePort.DefaultPort = 3389;
            // The observers use only the New option, so they report later changes but not the
            // current value; that is why LoginEnabled and UnifiedPrivateKeyHidden are computed by
            // hand right after their observers.
            observer.Observe((Foundation.NSObject)base.Context, ResourceStrings.GetLocalizedString(1327), Foundation.NSKeyValueObservingOptions.New, new KeyValueObserver.ObservationHandler(OnSelectedSessionChanged));
            // Same rule as OnSelectedSessionChanged: no selected session gives false, and a
            // session of Kind 0 gives true.
            bool canLogin;
            if ((object)base.Context.SelectedSession != null) {
                canLogin = base.Context.SelectedSession.Kind == 0;
            }
            else {
                canLogin = false;
            }
            LoginEnabled = canLogin;
            // Watches a key on the context's UnifiedVpn object; OnVpnModeChanged then picks the
            // VPN, terminal and forward objects again.
            observer.Observe((Foundation.NSObject)base.Context.UnifiedVpn, ResourceStrings.GetLocalizedString(4813), Foundation.NSKeyValueObservingOptions.New, new KeyValueObserver.ObservationHandler(OnVpnModeChanged));
            UnifiedPrivateKeyHidden = !base.Context.UnifiedVpn.UseUnifiedVpn && IsVpn;
            // Watches a key on this controller itself; its handler recomputes IsDynamic from the
            // active forward's mode.
            observer.Observe((Foundation.NSObject)this, ResourceStrings.GetLocalizedString(5780), Foundation.NSKeyValueObservingOptions.New, new KeyValueObserver.ObservationHandler(OnPortForwardModeChanged));
            // Builds the two view models and sets PortForward, which ValidatePortForward,
            // ValidateSettings and the handlers read.
            LoadPortForwards();
        }
        /// <summary>
        /// Stops at the first failed check in this order: base validation, the forward check with
        /// its dialogs, then the key views. Every write to the context between those checks has
        /// already happened if a key view check fails.
        /// </summary>
        public override bool ValidateSettings() {
            if (!base.ValidateSettings()) {
                return false;
            }
            if (!ValidatePortForward()) {
                return false;
            }
            // Outside VPN mode, the unified VPN is switched off on the context.
            if (!IsVpn) {
                base.Context.UnifiedVpn.IsEnabled = false;
            }
            // Each terminal is left with exactly one forward, taken from its view model. A
            // connection loaded with three forwards saves back only the first one, which is the
            // one that was edited.
            base.Context.Connection.Terminal.PortForwards = new Daldevel.RemoteDesktopManager.Business.PortForward[]{ PortForwardUnified.PortForward };
            ((Daldevel.RemoteDesktopManager.Business.TerminalConnection)base.Context.Connection.TerminalMac).PortForwards = new Daldevel.RemoteDesktopManager.Business.PortForward[]{ PortForwardMac.PortForward };
            // When the unified terminal prompts for its password, no stored password is kept.
            if (base.Context.UnifiedTerminal.PromptForPassword) {
                base.Context.UnifiedTerminal.Password = string.Empty;
            }
            // A Dynamic forward keeps no remote host and a remote port of 0.
            if ((object)PortForward != null) {
                if (PortForward.PortForward.Mode == Daldevel.RemoteDesktopManager.PortForwardMode.Dynamic) {
                    PortForward.RemoteHost = string.Empty;
                    PortForward.RemotePort = 0;
                }
            }
            // The Mac key view is checked only in VPN mode; the unified key view's result is
            // always the final answer.
            if (IsVpn) {
                if (!pkMacPrivateKeyView.ValidateSettings()) {
                    return false;
                }
            }
            return pkPrivateKeyView.ValidateSettings();
        }
        /// <summary>
        /// After the base and forward checks pass, copies the context's unified terminal into
        /// connection.Terminal and the Mac terminal into connection.TerminalMac, each under the
        /// same private key rules, and always returns true.
        /// </summary>
        public override bool PrepareConnection(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.ConnectionType connectionType, string name) {
            if (!base.PrepareConnection(connection, connectionType, name)) {
                return false;
            }
            if (!ValidatePortForward()) {
                return false;
            }
            var source = base.Context.Connection.Terminal;
            var target = connection.Terminal;
            // Forces the unified view model's own mode to Local before copying it, so a Dynamic
            // mode chosen in the editor is changed in the view model too.
            PortForwardUnified.PortForward.Mode = Daldevel.RemoteDesktopManager.PortForwardMode.Local;
            target.PortForwards = new Daldevel.RemoteDesktopManager.Business.PortForward[]{ PortForwardUnified.PortForward };
            target.Host = source.Host;
            target.HostPort = source.HostPort;
            target.Username = source.Username;
            target.Password = source.Password;
            target.InternetProtocol = source.InternetProtocol;
            target.ShowLogs = source.ShowLogs;
            // The passphrase is cleared first; only the File and Data cases copy it back, and only
            // when the source does not prompt for it.
            target.PrivateKeyPassPhrase = string.Empty;
            target.PrivateKeyType = source.PrivateKeyType;
            // Each case fixes which key fields survive. For example, File with PromptForPassPhrase
            // false keeps the file name and passphrase and clears the data, while with the prompt
            // on the passphrase stays empty. A type not listed leaves the file name, data and
            // connection-level key ID as they were.
            switch (target.PrivateKeyType) {
                case Daldevel.RemoteDesktopManager.PrivateKeyType.NoKey: {
                    target.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.NoKey;
                    connection.PrivateKeyConnectionID = string.Empty;
                    target.PrivateKeyFileName = string.Empty;
                    target.PrivateKeyData = string.Empty;
                    target.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.File: {
                    target.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.File;
                    connection.PrivateKeyConnectionID = string.Empty;
                    target.PrivateKeyFileName = source.PrivateKeyFileName;
                    target.PrivateKeyData = string.Empty;
                    target.PrivateKeyPassPhrase = (source.PrivateKeyPromptForPassPhrase ? string.Empty : source.PrivateKeyPassPhrase);
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.Data: {
                    target.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Data;
                    connection.PrivateKeyConnectionID = string.Empty;
                    target.PrivateKeyFileName = source.PrivateKeyFileName;
                    target.PrivateKeyData = source.PrivateKeyData;
                    target.PrivateKeyPassPhrase = (source.PrivateKeyPromptForPassPhrase ? string.Empty : source.PrivateKeyPassPhrase);
                    break;
                }
                // The link cases take the key ID from pkPrivateKeyView, not from the source
                // terminal: the selected connection ID for Link and the selected credential ID for
                // PrivateVaultLink.
                case Daldevel.RemoteDesktopManager.PrivateKeyType.Link: {
                    target.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Link;
                    connection.PrivateKeyConnectionID = pkPrivateKeyView.SelectedConnectionId;
                    target.PrivateKeyFileName = string.Empty;
                    target.PrivateKeyData = string.Empty;
                    target.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.Agent: {
                    target.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Agent;
                    connection.PrivateKeyConnectionID = string.Empty;
                    target.PrivateKeyFileName = string.Empty;
                    target.PrivateKeyData = string.Empty;
                    target.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.PrivateVaultLink: {
                    target.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.PrivateVaultLink;
                    connection.PrivateKeyConnectionID = pkPrivateKeyView.SelectedCredentialId;
                    target.PrivateKeyFileName = string.Empty;
                    target.PrivateKeyData = string.Empty;
                    target.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
            }
            // Same steps for the Mac terminal, but the key ID goes to
            // connection.TerminalMac.PrivateKeyConnectionID and comes from pkMacPrivateKeyView.
            PortForwardMac.PortForward.Mode = Daldevel.RemoteDesktopManager.PortForwardMode.Local;
            var macSource = (Daldevel.RemoteDesktopManager.Business.TerminalConnection)base.Context.Connection.TerminalMac;
            var macTarget = (Daldevel.RemoteDesktopManager.Business.TerminalConnection)connection.TerminalMac;
            macTarget.PortForwards = new Daldevel.RemoteDesktopManager.Business.PortForward[]{ PortForwardMac.PortForward };
            macTarget.Host = macSource.Host;
            macTarget.HostPort = macSource.HostPort;
            macTarget.Username = macSource.Username;
            macTarget.Password = macSource.Password;
            macTarget.InternetProtocol = macSource.InternetProtocol;
            macTarget.ShowLogs = macSource.ShowLogs;
            macTarget.PrivateKeyPassPhrase = string.Empty;
            macTarget.PrivateKeyType = macSource.PrivateKeyType;
            switch (macTarget.PrivateKeyType) {
                case Daldevel.RemoteDesktopManager.PrivateKeyType.NoKey: {
                    macTarget.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.NoKey;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    macTarget.PrivateKeyFileName = string.Empty;
                    macTarget.PrivateKeyData = string.Empty;
                    macTarget.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.File: {
                    macTarget.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.File;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    macTarget.PrivateKeyFileName = macSource.PrivateKeyFileName;
                    macTarget.PrivateKeyData = string.Empty;
                    macTarget.PrivateKeyPassPhrase = (macSource.PrivateKeyPromptForPassPhrase ? string.Empty : macSource.PrivateKeyPassPhrase);
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.Data: {
                    macTarget.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Data;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    macTarget.PrivateKeyFileName = macSource.PrivateKeyFileName;
                    macTarget.PrivateKeyData = macSource.PrivateKeyData;
                    macTarget.PrivateKeyPassPhrase = (macSource.PrivateKeyPromptForPassPhrase ? string.Empty : macSource.PrivateKeyPassPhrase);
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.Link: {
                    macTarget.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Link;
                    connection.TerminalMac.PrivateKeyConnectionID = pkMacPrivateKeyView.SelectedConnectionId;
                    macTarget.PrivateKeyFileName = string.Empty;
                    macTarget.PrivateKeyData = string.Empty;
                    macTarget.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.Agent: {
                    macTarget.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.Agent;
                    connection.TerminalMac.PrivateKeyConnectionID = string.Empty;
                    macTarget.PrivateKeyFileName = string.Empty;
                    macTarget.PrivateKeyData = string.Empty;
                    macTarget.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
                case Daldevel.RemoteDesktopManager.PrivateKeyType.PrivateVaultLink: {
                    macTarget.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.PrivateVaultLink;
                    connection.TerminalMac.PrivateKeyConnectionID = pkMacPrivateKeyView.SelectedCredentialId;
                    macTarget.PrivateKeyFileName = string.Empty;
                    macTarget.PrivateKeyData = string.Empty;
                    macTarget.PrivateKeyPassPhrase = string.Empty;
                    break;
                }
            }
            return true;
        }
        /// <summary>
        /// Resets both view models and both terminal configurations to empty hosts and credentials,
        /// remote port 3389 and local port 3390. It uses the same local address resource that
        /// LoadPortForwards falls back to.
        /// </summary>
        public void ResetPortForwardDefaults() {
            PortForwardUnified.RemoteHost = string.Empty;
            PortForwardUnified.RemotePort = 3389;
            PortForwardUnified.LocalAddress = ResourceStrings.GetLocalizedString(5813);
            PortForwardUnified.LocalPort = 3390;
            // Picks the first available mode with Kind 0; FirstOrDefault yields null when there is
            // none, and that null is assigned as is.
            CandidateSession[] unifiedModes = ArrayConverter.ToArray<CandidateSession>(PortForwardUnified.AvailableModes);
            PortForwardUnified.SelectedMode = System.Linq.Enumerable.FirstOrDefault<CandidateSession>(unifiedModes, session => session.Kind == 0);
            var unifiedTerminal = base.Context.UnifiedTerminal;
            unifiedTerminal.Host = string.Empty;
            // The terminal port is reset to 0, unlike the forward ports above.
            unifiedTerminal.Port = 0;
            unifiedTerminal.Username = string.Empty;
            unifiedTerminal.Password = string.Empty;
            CandidateSession[] unifiedCredentialOptions = ArrayConverter.ToArray<CandidateSession>(unifiedTerminal.CredentialOptions);
            unifiedTerminal.SelectedCredentialOption = System.Linq.Enumerable.FirstOrDefault<CandidateSession>(unifiedCredentialOptions, session => session.Kind == 0);
            unifiedTerminal.PromptForPassPhrase = true;
            unifiedTerminal.PrivateKeyFileName = string.Empty;
            CandidateSession[] unifiedPrivateKeyOptions = ArrayConverter.ToArray<CandidateSession>(unifiedTerminal.PrivateKeyOptions);
            unifiedTerminal.SelectedPrivateKeyOption = System.Linq.Enumerable.FirstOrDefault<CandidateSession>(unifiedPrivateKeyOptions, session => session.Kind == 0);
            // PrivateKeyEntryId is one field on the context shared by both halves, so the Mac half
            // clears it again below.
            base.Context.PrivateKeyEntryId = string.Empty;
            unifiedTerminal.PrivateKeyData = string.Empty;
            unifiedTerminal.PassPhrase = string.Empty;
            unifiedTerminal.PrivateKeyFileName = string.Empty;
            // Mirrors the unified reset for the Mac view model and the context's MacTerminal.
            PortForwardMac.RemoteHost = string.Empty;
            PortForwardMac.RemotePort = 3389;
            PortForwardMac.LocalAddress = ResourceStrings.GetLocalizedString(5813);
            PortForwardMac.LocalPort = 3390;
            PortForwardMac.SelectedMode = System.Linq.Enumerable.FirstOrDefault<CandidateSession>(ArrayConverter.ToArray<CandidateSession>(PortForwardMac.AvailableModes), session => session.Kind == 0);
            var macTerminal = base.Context.MacTerminal;
            macTerminal.Host = string.Empty;
            macTerminal.Port = 0;
            macTerminal.Username = string.Empty;
            macTerminal.Password = string.Empty;
            CandidateSession[] macCredentialOptions = ArrayConverter.ToArray<CandidateSession>(macTerminal.CredentialOptions);
            macTerminal.SelectedCredentialOption = System.Linq.Enumerable.FirstOrDefault<CandidateSession>(macCredentialOptions, session => session.Kind == 0);
            macTerminal.PromptForPassPhrase = true;
            macTerminal.PrivateKeyFileName = string.Empty;
            CandidateSession[] macPrivateKeyOptions = ArrayConverter.ToArray<CandidateSession>(macTerminal.PrivateKeyOptions);
            macTerminal.SelectedPrivateKeyOption = System.Linq.Enumerable.FirstOrDefault<CandidateSession>(macPrivateKeyOptions, session => session.Kind == 0);
            base.Context.PrivateKeyEntryId = string.Empty;
            macTerminal.PrivateKeyData = string.Empty;
            macTerminal.PassPhrase = string.Empty;
            macTerminal.PrivateKeyFileName = string.Empty;
        }
        /// <summary>
        /// Disposes the observer ahead of the base teardown, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            ((Foundation.NSObject)observer).Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Returns false without a dialog when no forward is active or the context is null, and
        /// with a dialog for each missing field. For example, a Local forward with address set but
        /// an empty remote host fails. A Dynamic forward with the same values passes that step and
        /// goes on to the host check.
        /// </summary>
        private bool ValidatePortForward() {
            if ((object)PortForward == null) {
                return false;
            }
            if (string.IsNullOrEmpty(PortForward.LocalAddress)) {
                AppSettings.MessageDialogs.ShowMessage(MessageKey.TheLocalAddressIsRequired, false);
                return false;
            }
            if (PortForward.PortForward.Mode != Daldevel.RemoteDesktopManager.PortForwardMode.Dynamic) {
                if (string.IsNullOrEmpty(PortForward.RemoteHost)) {
                    AppSettings.MessageDialogs.ShowMessage(MessageKey.TheRemoteHostIsRequired, false);
                    return false;
                }
            }
            if ((object)base.Context == null) {
                return false;
            }
            // In VPN mode without the unified VPN, only the Mac terminal's host is required and
            // the unified host is not checked. In every other case, the unified terminal's host is
            // required.
            if (IsVpn) {
                if (!base.Context.UnifiedVpn.UseUnifiedVpn) {
                    if (string.IsNullOrEmpty(base.Context.MacTerminal.Host)) {
                        AppSettings.MessageDialogs.ShowMessage(MessageKey.TheHostIsRequired, false);
                        return false;
                    }
                    return true;
                }
            }
            if (string.IsNullOrEmpty(base.Context.UnifiedTerminal.Host)) {
                AppSettings.MessageDialogs.ShowMessage(MessageKey.TheHostIsRequired, false);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the new value from the change dictionary. Anything that is not a CandidateSession,
        /// including an empty entry, becomes null and turns LoginEnabled off.
        /// </summary>
        private void OnSelectedSessionChanged(string keyPath, Foundation.NSObject target, Foundation.NSDictionary change) {
            CandidateSession session = (object)change[ChangeKeys.NewKey] as CandidateSession;
            bool canLogin;
            if ((object)session != null) {
                canLogin = session.Kind == 0;
            }
            else {
                canLogin = false;
            }
            LoginEnabled = canLogin;
        }
        /// <summary>
        /// Wraps the first stored forward of each terminal in a new view model and ignores any
        /// further forwards. A missing address is filled from the resource string.
        /// </summary>
        private void LoadPortForwards() {
            if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty((System.Array)base.Context.Connection.Terminal.PortForwards)) {
                Daldevel.RemoteDesktopManager.Business.PortForward unified = base.Context.Connection.Terminal.PortForwards[0];
                PortForwardUnified = new PortForwardViewModel(unified);
                if (string.IsNullOrEmpty(PortForwardUnified.LocalAddress)) {
                    PortForwardUnified.LocalAddress = ResourceStrings.GetLocalizedString(5813);
                }
            }
            else {
                // With no stored forward, starts from a Local forward with that address, ports 0
                // and an empty remote host.
                PortForwardUnified = new PortForwardViewModel(new Daldevel.RemoteDesktopManager.Business.PortForward(ResourceStrings.GetLocalizedString(5813), 0, string.Empty, 0, Daldevel.RemoteDesktopManager.PortForwardMode.Local));
            }
            if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty((System.Array)((Daldevel.RemoteDesktopManager.Business.TerminalConnection)base.Context.Connection.TerminalMac).PortForwards)) {
                Daldevel.RemoteDesktopManager.Business.PortForward mac = ((Daldevel.RemoteDesktopManager.Business.TerminalConnection)base.Context.Connection.TerminalMac).PortForwards[0];
                PortForwardMac = new PortForwardViewModel(mac);
                if (string.IsNullOrEmpty(PortForwardMac.LocalAddress)) {
                    PortForwardMac.LocalAddress = ResourceStrings.GetLocalizedString(5813);
                }
            }
            else {
                PortForwardMac = new PortForwardViewModel(new Daldevel.RemoteDesktopManager.Business.PortForward(ResourceStrings.GetLocalizedString(5813), 0, string.Empty, 0, Daldevel.RemoteDesktopManager.PortForwardMode.Local));
            }
            // Picks the unified view model unless this is VPN mode without the unified VPN. For
            // example, IsVpn true with UseUnifiedVpn false picks the Mac one, and IsVpn false
            // picks the unified one.
            if (base.Context.UnifiedVpn.UseUnifiedVpn || !IsVpn) {
                PortForward = PortForwardUnified;
            }
            else {
                PortForward = PortForwardMac;
            }
        }
        /// <summary>
        /// Expects PortForward to be set; it sets IsDynamic, and through it the negated binding on
        /// psRemotePort.
        /// </summary>
        private void OnPortForwardModeChanged(string keyPath, Foundation.NSObject target, Foundation.NSDictionary change) {
            IsDynamic = PortForward.PortForward.Mode == Daldevel.RemoteDesktopManager.PortForwardMode.Dynamic;
        }
        /// <summary>
        /// The branch reads Connection.VPN.UseUnifiedVPN, while the hidden flag at the end reads
        /// the context's UnifiedVpn.UseUnifiedVpn. When the unified VPN is off, the Mac forward is
        /// chosen only in VPN mode, matching LoadPortForwards.
        /// </summary>
        private void OnVpnModeChanged(string keyPath, Foundation.NSObject target, Foundation.NSDictionary change) {
            if (base.Context.Connection.VPN.UseUnifiedVPN) {
                VpnConfiguration = base.Context.UnifiedVpn;
                VpnTerminalConfiguration = base.Context.UnifiedTerminal;
                PortForward = PortForwardUnified;
            }
            else {
                VpnConfiguration = base.Context.MacVpn;
                VpnTerminalConfiguration = base.Context.MacTerminal;
                PortForward = (IsVpn ? PortForwardMac : PortForwardUnified);
            }
            UnifiedPrivateKeyHidden = !base.Context.UnifiedVpn.UseUnifiedVpn && IsVpn;
        }
    }
}
