/*
 * Provides the settings editor for SSH terminal connections on macOS. AwakeFromNib fills the tab
 * list, binds the password, port, proxy and gateway views to ConnectionModel.Terminal, and starts
 * key-value observers that keep the login, agent and algorithm controls in step with the model.
 * Action handlers edit the same model through dialogs, the font panel, a color-scheme import and a
 * command list. OnBeforeOKClick validates the input and then copies the editable copies (commands,
 * gateways) back into ConnectionModel.Connection. The nested data source lets the user reorder
 * post-login commands by dragging rows in tvCommands.
 */
using System;
using System.Globalization;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using System.IO;
using Client.Controls;
using Client.Scaffolds;
using Client;


namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SshTerminalConnectionSettingsViewController))]
    [EditorForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
    public partial class SshTerminalConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Field, Property & Constructor

        /// <summary>
        /// Row object for the acTabs array controller; NSObject with an exported property so
        /// bindings can read each tab title through key-value coding.
        /// </summary>
        private class TabName : NSObject
        {
            /// <summary>
            /// The export name "name" is the key the interface binds to; renaming it breaks the tab
            /// labels.
            /// </summary>
            [Export("name")]
            public string Name { get; set; }
        }
        
        /// <summary>
        /// Private drag type for command rows. ValidateDrop only accepts drags that carry this
        /// type, so only rows written by WriteRows can be dropped.
        /// </summary>
        const string PasteboardType = "sshTerminalConnectionsSettings";
        
        [Outlet]
        NSArrayController acCommands { get; set; }
        [Outlet]
        NSArrayController acTabs { get; set; }
        [Outlet]
        NSButton butChangeFont { get; set; }
        [Outlet]
        SSHGatewayListView gatewayListView { get; set; }
        [Outlet]
        PrivateKeyView pkPrivateKeyView { get; set; }
        [Outlet]
        PortSelectorView psPort { get; set; }
        [Outlet]
        PortSelectorView psProxyPort { get; set; }
        [Outlet]
        RDMPasswordView pvPassword { get; set; }
        [Outlet]
        RDMPasswordView pvProxyPassword { get; set; }
        [Outlet]
        RDMPasswordView pvSmartcardPin { get; set; }
        [Outlet]
        NSTableView tvCommands { get; set; }

        /// <summary>
        /// Font being edited. It must be set before the font panel sends changeFont:, because
        /// OnChangeFont converts this value rather than reading the panel.
        /// </summary>
        NSFont font;

        /// <summary>
        /// Backing field for the "browseAlgorithmSupportEnable" binding; set by the
        /// AlgorithmSupportMode observer in AwakeFromNib.
        /// </summary>
        bool browseAlgorithmSupportEnable;
        [Export("browseAlgorithmSupportEnable")]
        bool isBrowseAlgorithmSupportEnable {
            get => browseAlgorithmSupportEnable;
            // Assign through this property, not the field, so the Will/DidChangeValue pair
            // notifies bound controls; the key string must match the Export name.
            set {
                WillChangeValue("browseAlgorithmSupportEnable");
                browseAlgorithmSupportEnable = value;
                DidChangeValue("browseAlgorithmSupportEnable");
            }
        }
        
        
        /// <summary>
        /// Text of the command being typed, bound under the "command" key.
        /// </summary>
        string command;
        
        [Export("command")]
        public string Command
        {
            get => command;
            // Notifies observers so OnAddCommandClicked clearing it to an empty string also clears
            // the bound field.
            set
            {
                WillChangeValue("command");
                command = value;
                DidChangeValue("command");
            }
        }
        
        public new SshTerminalConnectionSettingsView View => (SshTerminalConnectionSettingsView) base.View;
        
        /// <summary>
        /// Backing field exposed as "isMonospaced"; starts as true.
        /// </summary>
        bool isMonospaced = true;
        [Export("isMonospaced")]
        bool isMonospacedMac {
            get => isMonospaced;
            set {
                WillChangeValue("isMonospaced");
                isMonospaced = value;
                DidChangeValue("isMonospaced");
            }
        }
        
        /// <summary>
        /// Starts true and is recomputed in AwakeFromNib from the credential source mode. It drives
        /// the Enabled and Required bindings of the password views and the gateway list.
        /// </summary>
        bool loginEnabled = true;
        /// <summary>
        /// Set through loginEnabledMac so the change notification reaches those bindings.
        /// </summary>
        [Export("loginEnabled")]
        bool loginEnabledMac {
            get => loginEnabled;
            set {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }
        
        /// <summary>
        /// Created on first access from OptionManager.Options and reused afterwards.
        /// </summary>
        OptionModel options;
        [Export("options")]
        OptionModel Options => options ?? (options = new OptionModel(OptionManager.Options));
        
        #region Overrides

        /// <summary>
        /// True unless the data-source settings disable shared passwords; it is read each time the
        /// binding asks.
        /// </summary>
        [Export("sharedPasswordEnabled")]
        bool EnableSharedPassword => !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;
        #endregion

        /// <summary>
        /// Native-handle constructor used when the runtime wraps an existing Objective-C object.
        /// </summary>
        public SshTerminalConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is loaded from an archived interface file.
        /// </summary>
        [Export("initWithCoder:")]
        public SshTerminalConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Programmatic constructor: it passes the connection type descriptor and the terminal
        /// settings title to the base controller and loads from the main bundle.
        /// </summary>
        public SshTerminalConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Resources.TerminalConnectionSettingsView_Title, NSBundle.MainBundle)
        {

        }

        #endregion

        #region IB Action

        [Action("BrowseAlgorithmSupport:")]
        void OnBrowseAlgorithmSupport(NSObject sender)
        {
            // Opens the algorithm support editor as a sheet for the current connection; enabling
            // the button is handled by the AlgorithmSupportMode observer.
            var editor = new SelectTerminalAlgorithmSupportSettingsViewController(ConnectionModel.Connection);
            DialogHelper.RunSheetForController(editor);
        }
        
        [Action("butAddCommandClick:")]
        void OnAddCommandClicked(NSObject sender)
        {
            // Null or empty text is ignored, so the list never gets an empty command.
            if (string.IsNullOrEmpty(Command))
            {
                return;
            }

            // Each entry is wrapped in a CommandString, the same wrapper type AwakeFromNib uses
            // when it loads AfterConnectMacros.
            acCommands.AddObject((NSObject) new CommandString(Command));
            // Resetting through the property empties the bound text field for the next entry.
            Command = string.Empty;
        }
        
        [Action("butBrowseLogPath:")]
        void OnBrowseLogPath(NSObject sender)
        {
            // The callback stores the chosen path directly in Terminal.LogPath; OnBeforeOKClick
            // later requires this path when logging is enabled.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, null, true, true, value => ConnectionModel.Terminal.LogPath = value, true, null);
        }
        
        [Action("butBrowseProxyClick:")]
        void OnBrowseProxyClick(NSObject sender)
        {
            // Offers the connections behind AvailableProxies; single selection is requested.
            var entry = Kernel.UIService.ShowSelectEntry(ConnectionModel.Terminal.AvailableProxies.Select(i => i.Connection).ToArray(), false);
            // A null result means nothing was picked, and the current proxy is left as it was.
            if (entry != null)
            {
                ConnectionModel.Terminal.SetSelectedProxy(entry);
            }
        }
        
        [Action("butChangeFontClick:")]
        void OnChangeFontClick(NSObject sender)
        {
            // Rebuilds the font from the stored family and size so the panel opens on the saved
            // font.
            font = FontHelper.GetFont(ConnectionModel.Terminal.FontMac, (float) ConnectionModel.Terminal.FontSizeMac);

            var fontManager = NSFontManager.SharedFontManager;
            // Makes this controller the font manager's delegate so it receives changeFont: when
            // the user picks a font.
            fontManager.WeakDelegate = this;
            NSFontPanel fontPanel = fontManager.FontPanel(true);

            // Loads the current font into the panel. The false argument marks it as a single font,
            // not a multiple selection.
            fontManager.SetSelectedFont(font, false);
            fontPanel.MakeKeyAndOrderFront(this);
        }
        
        [Action("butOpenXAuthorityFileClick:")]
        void OnOpenXAuthorityFileClick(NSObject sender)
        {
            // Only the first selected path is used; a null or empty result leaves
            // X11AuthorityFilePath unchanged.
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, value =>
            {
                if (value != null && value.Length != 0)
                {
                    ConnectionModel.Terminal.X11AuthorityFilePath = value[0];
                }
            }, true, true);
        }
        
        [Action("butRemoveCommandClick:")]
        void OnRemoveCommandClick(NSObject sender)
        {
            // When nothing is selected, the handler returns before removing anything.
            if (acCommands.SelectedObjects.Length == 0)
            {
                return;
            }

            // Removes every selected command from the array controller.
            var removed = acCommands.SelectedObjects.ForEach(c => acCommands.RemoveObject(c));
        }
        
        [Action("butRestoreDefaultsClick:")]
        void OnRestoreDefaultsClick(NSObject sender)
        {
            ConnectionModel.Terminal.ColorDefaultForeground = "FFFFFF";
            ConnectionModel.Terminal.ColorDefaultBackground = "000000";

            ConnectionModel.Terminal.ColorCursorColor = "00FF00";
            ConnectionModel.Terminal.ColorCursorText = "000000";

            ConnectionModel.Terminal.ColorANSIBlack = "000000";
            ConnectionModel.Terminal.ColorANSIRed = "800000";
            ConnectionModel.Terminal.ColorANSIGreen = "008000";
            ConnectionModel.Terminal.ColorANSIYellow = "808000";
            ConnectionModel.Terminal.ColorANSIBlue = "000080";
            ConnectionModel.Terminal.ColorANSIMagenta = "800080";
            ConnectionModel.Terminal.ColorANSICyan = "008080";
            ConnectionModel.Terminal.ColorANSIWhite = "FFFFFF";
            ConnectionModel.Terminal.ColorANSIBlackBold = "808080";
            ConnectionModel.Terminal.ColorANSIRedBold = "FF0000";
            ConnectionModel.Terminal.ColorANSIGreenBold = "00FF00";
            ConnectionModel.Terminal.ColorANSIYellowBold = "FFFF00";
            ConnectionModel.Terminal.ColorANSIBlueBold = "0000FF";
            ConnectionModel.Terminal.ColorANSIMagentaBold = "FF00FF";
            ConnectionModel.Terminal.ColorANSICyanBold = "00FFFF";
            ConnectionModel.Terminal.ColorANSIWhiteBold = "FFFFFF";
        }
        
        [Action("ImportColorScheme:")]
        void OnImportColorScheme(NSObject sender)
        {
            // Filled by the open-panel callback and checked after ShowOpenPanel returns. If the
            // callback has not stored a file, the null check below skips the whole import.
            NSDictionary dictionary = null;
            Kernel.UIService.ShowOpenPanel(FilterConsts.COLOR_FILTER, false, values =>
            {
                // The path must be non-empty and point to an existing file before it is read as a
                // property-list dictionary.
                if (values != null && !string.IsNullOrEmpty(values[0]) && File.Exists(values[0]))
                {
                    dictionary = NSDictionary.FromFile(values[0]);
                }
            }, false, true);
            if (dictionary != null)
            {
                // Each top-level key names a color slot, and each value is a dictionary of
                // component floats.
                foreach (var kvp in dictionary)
                {
                    // Components missing from the entry stay at 0. For example, an entry without
                    // "Alpha Component" yields alpha 0, and one with only "Red Component" 1.0
                    // becomes opaque-less pure red.
                    nfloat red = 0F, green = 0F, blue = 0F, alpha = 0F;

                    foreach (var kvp2 in kvp.Value as NSDictionary)
                    {
                        switch (kvp2.Key.ToString())
                        {
                            case "Alpha Component":
                                // Parsing with the invariant culture reads "0.5" as one half on
                                // every system locale. A decimal comma such as "0,5" does not
                                // parse that way.
                                alpha = float.Parse(kvp2.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "Blue Component":
                                blue = float.Parse(kvp2.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "Green Component":
                                green = float.Parse(kvp2.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "Red Component":
                                red = float.Parse(kvp2.Value.ToString(), CultureInfo.InvariantCulture);
                                break;
                        }
                    }

                    // "Ansi 0 Color" to "Ansi 7 Color" fill the normal palette and 8 to 15 the
                    // bold one, in the same black, red, green, yellow, blue, magenta, cyan, white
                    // order. Keys not listed here are ignored, so only slots present in the file
                    // change.
                    switch (kvp.Key.ToString())
                    {
                        case "Ansi 0 Color":
                            // The components are treated as calibrated RGBA and converted to the
                            // hex string form the terminal settings store.
                            ConnectionModel.Terminal.ColorANSIBlack = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 1 Color":
                            ConnectionModel.Terminal.ColorANSIRed = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 2 Color":
                            ConnectionModel.Terminal.ColorANSIGreen = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 3 Color":
                            ConnectionModel.Terminal.ColorANSIYellow = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 4 Color":
                            ConnectionModel.Terminal.ColorANSIBlue = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 5 Color":
                            ConnectionModel.Terminal.ColorANSIMagenta = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 6 Color":
                            ConnectionModel.Terminal.ColorANSICyan = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 7 Color":
                            ConnectionModel.Terminal.ColorANSIWhite = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;

                        case "Ansi 8 Color":
                            ConnectionModel.Terminal.ColorANSIBlackBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 9 Color":
                            ConnectionModel.Terminal.ColorANSIRedBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 10 Color":
                            ConnectionModel.Terminal.ColorANSIGreenBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 11 Color":
                            ConnectionModel.Terminal.ColorANSIYellowBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 12 Color":
                            ConnectionModel.Terminal.ColorANSIBlueBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 13 Color":
                            ConnectionModel.Terminal.ColorANSIMagentaBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 14 Color":
                            ConnectionModel.Terminal.ColorANSICyanBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Ansi 15 Color":
                            ConnectionModel.Terminal.ColorANSIWhiteBold = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;

                        case "Background Color":
                            ConnectionModel.Terminal.ColorDefaultBackground = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Foreground Color":
                            ConnectionModel.Terminal.ColorDefaultForeground = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Cursor Color":
                            ConnectionModel.Terminal.ColorCursorColor = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                        case "Cursor Text Color":
                            ConnectionModel.Terminal.ColorCursorText = NSColor.FromCalibratedRgba(red, green, blue, alpha).ToHexString();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The font manager sends this selector to its delegate after SetSelectedFont and every
        /// panel change.
        /// </summary>
        [Export("changeFont:")]
        void OnChangeFont(NSObject sender)
        {
            // Messages that do not come from an NSFontManager are ignored.
            var fontManager = sender as NSFontManager;
            if (fontManager == null)
            {
                return;
            }

            // ConvertFont applies the panel's latest change to the stored font. For example,
            // choosing only a new size keeps the current family.
            font = fontManager.ConvertFont(font);
            ConnectionModel.Terminal.FontMac = font.FamilyName;
            // The point size is truncated to an integer, so 12.5 pt is stored as 12.
            ConnectionModel.Terminal.FontSizeMac = (int) font.PointSize;
        }
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Tab titles in display order. Selection index 0 below makes the general tab the first
            // one shown.
            acTabs.AddRange(new[]{
                new TabName {
                    Name = UIResources.gbGeneral
                },
                new TabName {
                    Name = UIResources.gbPrivateKey
                },
                new TabName {
                    Name = UIResources.gbProxy
                },
                new TabName {
                    Name = UIResources.gbGateway
                },
                new TabName {
                    Name = UIResources.gbPostLoginCommands
                },
                new TabName {
                    Name = UIResources.gbTerminal
                },
                new TabName {
                    Name = UIResources.gbKeyboard
                },
                new TabName {
                    Name = UIResources.gbX11Forwarding
                },
                new TabName {
                    Name = UIResources.gbAdvanced
                }
            });

            acTabs.SelectionIndex = 0;

            // Marks the shared terminal model as SSH for this editor.
            ConnectionModel.Terminal.IsSSH = true;
            // A connection counts as private when it or its direct parent is private. Without a
            // connection it is not private.
            ConnectionModel.Terminal.IsPrivate = ConnectionModel?.Connection != null && (ConnectionModel.Connection.IsPrivate || (ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate));

            // Keeps the macOS-specific terminal model in step with the private flag computed
            // above.
            ConnectionModel.TerminalMac.IsPrivate = ConnectionModel.Terminal.IsPrivate;

            // The private key view receives property names rather than values so it can bind to
            // those Terminal properties itself.
            pkPrivateKeyView.Initialize(this, nameof(ConnectionModel.Terminal.PrivateKeyData), nameof(ConnectionModel.Terminal.PrivateKeyFileName),
                nameof(ConnectionModel.Terminal.PrivateKeyType), nameof(ConnectionModel.Terminal.PrivateKeyPassPhrase));

            // Binds the port selector to Terminal.Port; 22 is the port label it displays as the
            // default.
            psPort.Bind(Extensions.ToNSString("connectionModel"), ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.Port), ObjectHelper.NSDictionaryEmpty);
            psPort.DefaultPortLabel = 22;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            // Continuous updates push each keystroke into Terminal.Password instead of waiting for
            // the field to end editing.
            pvPassword.TextField.Bind(AppkitConstants.Value, ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.Password),
                NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Enabled and Required both follow loginEnabled, so the password is only editable and
            // demanded when the credential mode allows login.
            pvPassword.Bind(AppkitConstants.Enabled, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            pvPassword.Bind(AppkitConstants.Required, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
            // The password field is hidden while AlwaysAskForPassword is true; the flag drives
            // the Hidden binding directly.
            pvPassword.Bind(AppkitConstants.Hidden, ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.AlwaysAskForPassword), ObjectHelper.NSDictionaryEmpty);
            // Passes the model's handler to the password view through the custom "handler"
            // binding.
            pvPassword.Bind(Extensions.ToNSString("handler"), ConnectionModel, "handler", ObjectHelper.NSDictionaryEmpty);

            pvSmartcardPin.ShowOptionButton = true;
            pvSmartcardPin.ShowToggleButton = true;

            pvSmartcardPin.TextField.Bind(AppkitConstants.Value, this, nameof(Command), null);
            pvSmartcardPin.Bind(AppkitConstants.Enabled, this, "loginEnabled", null);
            pvSmartcardPin.Bind("handler", ConnectionModel, "handler", null);

            // The custom data source supplies drag and drop for the command table. The table must
            // register the private pasteboard type to receive those drags.
            tvCommands.DataSource = new TableViewDataSource(this);
            tvCommands.RegisterForDraggedTypes(new[] { PasteboardType });

            // Binds the proxy port selector to Terminal.ProxyPort.
            psProxyPort.Bind("connectionModel", ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.ProxyPort), null);

            pvProxyPassword.ShowToggleButton = true;
            pvProxyPassword.ShowOptionButton = true;
            pvProxyPassword.TextField.Bind(AppkitConstants.Value, ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.ProxyPassword), null);
            // The proxy password is enabled through the UseProxy value, so Enabled follows
            // UseProxy.
            pvProxyPassword.Bind(AppkitConstants.Enabled, ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.UseProxy), ObjectHelper.NSDictionaryEmpty);

            // Lets the gateway list keep its frame-based layout inside the constraint-based view.
            gatewayListView.TranslatesAutoresizingMaskIntoConstraints = true;
            gatewayListView.Bind(AppkitConstants.Enabled, this, "loginEnabled", null);

            // The gateway list is loaded only when the gateway option is on; otherwise it stays
            // empty.
            if (ConnectionModel.Terminal.UseSSHGateway)
            {
                // When a list of gateways is already stored, it is loaded as is.
                if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.Terminal.SSHGateways))
                {
                    gatewayListView.LoadGateways(ConnectionModel.Terminal.TerminalConnection.SSHGateways, ConnectionModel.Connection);
                }
                else
                {
                    // Otherwise a single gateway is built from the flat SSHGateway* fields, using
                    // a new GUID as its ID. OnBeforeOKClick saves the list and blanks those
                    // fields, so after a save the settings live only in SSHGateways.
                    var gateway = new SSHGateway()
                    {
                        ID = Guid.NewGuid().ToString(),
                        Host = ConnectionModel.Connection.Terminal.SSHGatewayHost,
                        Port = ConnectionModel.Connection.Terminal.SSHGatewayPort,
                        PublicKeyValue = ConnectionModel.Connection.Terminal.SSHGatewayPublicKeyValue,
                        PublicKeyComment = ConnectionModel.Connection.Terminal.SSHGatewayPublicKeyComment,
                        Password = ConnectionModel.Connection.Terminal.SSHGatewayPassword,
                        Username = ConnectionModel.Connection.Terminal.SSHGatewayUsername,
                        CredentialSource = ConnectionModel.Connection.Terminal.SSHGatewayCredentialSource,
                        PromptForCredentials = ConnectionModel.Connection.Terminal.SSHGatewayPromptForCredentials,
                        CredentialDynamicValue = ConnectionModel.Connection.Terminal.SSHGatewayCredentialDynamicValue,
                        CredentialConnectionID = ConnectionModel.Connection.Terminal.SSHGatewayCredentialConnectionID,
                        CredentialDynamicDescription = ConnectionModel.Connection.Terminal.SSHGatewayCredentialDynamicDescription,
                        CredentialConnectionGroup = ConnectionModel.Connection.Terminal.SSHGatewayCredentialConnectionGroup,
                        PrivateVaultString = ConnectionModel.Connection.Terminal.SSHGatewayPrivateVaultString,
                        PrivateKeyConnectionID = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyConnectionID,
                        PrivateKeyData = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyData,
                        PrivateKeyFileName = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyFileName,
                        PrivateKeyType = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyType,
                        PrivateKeyPassPhrase = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyPassPhrase,
                        PrivateKeyPromptForPassPhrase = ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase
                    };

                    gatewayListView.LoadGateways(new[] { gateway }, ConnectionModel.Connection);
                }
            }

            // Stored commands are plain strings; they are wrapped in CommandString for the array
            // controller, and OnBeforeOKClick unwraps them through Command.
            if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Connection.Terminal.AfterConnectMacros))
            {
                ConnectionModel.Terminal.AfterConnectMacros = ConnectionModel.Connection.Terminal.AfterConnectMacros.Select(s => new CommandString(s)).ToArray();
            }
            else
            {
                // An empty array rather than null, so the bound command list always has a
                // collection.
                ConnectionModel.Terminal.AfterConnectMacros = new CommandString[]{};
            }

            ObservingHandler.StartObserving(ConnectionModel, nameof(ConnectionModel.CredentialSourceMode), NSKeyValueObservingOptions.New, (key, first, second) =>
            {
                // Login is enabled only when the new mode is an EnumValueModel whose value is 0. A
                // null value or any other mode disables it.
                if (second[AppkitConstants.NSKeyValueChangeNewKey] is EnumValueModel model && model.Value == 0)
                {
                    loginEnabledMac = true;
                }
                else
                {
                    loginEnabledMac = false;
                }
            });

            // Same rule as the observer, applied once to the current mode.
            loginEnabledMac = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0;

            // Applies the agent state now, and again whenever either agent flag below changes.
            BindAgentSshActiveState();

            ObservingHandler.StartObserving(ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.UseAgentSshPageant), NSKeyValueObservingOptions.New, (k,f,s) => BindAgentSshActiveState());
            ObservingHandler.StartObserving(ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.UseAgentSshNamedPipe), NSKeyValueObservingOptions.New, (k,f,s) => BindAgentSshActiveState());

            // Loads the current font so a changeFont: that arrives before the button is used still
            // has a font to convert.
            font = FontHelper.GetFont(ConnectionModel.Terminal.FontMac, (float) ConnectionModel.Terminal.FontSizeMac);

            // The Initial option runs the callback at once, so the browse button starts enabled
            // only when the mode is Customized.
            ObservingHandler.StartObserving(ConnectionModel.Terminal, nameof(ConnectionModel.Terminal.AlgorithmSupportMode), NSKeyValueObservingOptions.Initial, () => isBrowseAlgorithmSupportEnable = ConnectionModel.Connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Customized);
        }
        
        /// <summary>
        /// The host is required unless the connection takes its host from the host repository; an
        /// error is shown before returning false.
        /// </summary>
        public bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Terminal.Host) && !ConnectionModel.UseHostRepository)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Runs checks and write-back in order. Any false result stops the OK action.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // The base controller is checked first; if it declines, nothing here runs.
            if (!base.OnBeforeOKClick())
                return false;
            
            if (!CanSaveFromControls())
            {
                return false;
            }
            // With always-ask on, the stored password is cleared so none is saved with the
            // connection.
            if (ConnectionModel.Terminal.AlwaysAskForPassword)
            {
                ConnectionModel.Terminal.Password = string.Empty;
            }
            
            // Commands are unwrapped back to plain strings. An empty or null list is saved as an
            // empty array, never null.
            if (!ArrayUtils.IsNullOrEmpty(ConnectionModel.Terminal.AfterConnectMacros))
            {
                ConnectionModel.Connection.Terminal.AfterConnectMacros = ConnectionModel.Terminal.AfterConnectMacros.Select(cs => cs.Command).ToArray();
            }
            else
            {
                ConnectionModel.Connection.Terminal.AfterConnectMacros = new string[]{};
            }

            // The private key view validates and stores its own fields; a false result aborts the
            // save.
            if (!pkPrivateKeyView.OnBeforeOKClick()) {
                return false;
            }

            // With the gateway option off, an empty array is saved instead of the list's contents.
            ConnectionModel.Connection.Terminal.SSHGateways = ConnectionModel.Terminal.UseSSHGateway ? gatewayListView.GetGateways() : new SSHGateway[0];

            // delete legacy value
            ConnectionModel.Connection.Terminal.SSHGatewayHost = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPort = 0;
            ConnectionModel.Connection.Terminal.SSHGatewayUsername = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPassword = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayCredentialSource = ToolCredentialSource.Inherit_from_the_connection;
            ConnectionModel.Connection.Terminal.SSHGatewayCredentialConnectionID = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayCredentialDynamicValue = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayCredentialDynamicDescription = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayCredentialConnectionGroup = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyType = PrivateKeyType.PrivateKey;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyFileName = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyData = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyPassPhrase = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = true;
            ConnectionModel.Connection.Terminal.SSHGatewayPrivateVaultString = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPublicKeyValue = string.Empty;
            ConnectionModel.Connection.Terminal.SSHGatewayPublicKeyComment = string.Empty;

            // This check runs after the writes above, so those values are already on the
            // connection when it returns false. Logging requires a non-empty path.
            if (ConnectionModel.Terminal.EnableLogging && string.IsNullOrEmpty(ConnectionModel.Terminal.LogPath))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired, false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes each outlet and sets it to null. The null checks make repeated calls do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acCommands != null)
            {
                acCommands.Dispose();
                acCommands = null;
            }

            if (acTabs != null)
            {
                acTabs.Dispose();
                acTabs = null;
            }

            if (butChangeFont != null)
            {
                butChangeFont.Dispose();
                butChangeFont = null;
            }

            if (gatewayListView != null)
            {
                gatewayListView.Dispose();
                gatewayListView = null;
            }

            if (pkPrivateKeyView != null)
            {
                pkPrivateKeyView.Dispose();
                pkPrivateKeyView = null;
            }

            if (psPort != null)
            {
                psPort.Dispose();
                psPort = null;
            }

            if (psProxyPort != null)
            {
                psProxyPort.Dispose();
                psProxyPort = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvProxyPassword != null)
            {
                pvProxyPassword.Dispose();
                pvProxyPassword = null;
            }

            if (pvSmartcardPin != null)
            {
                pvSmartcardPin.Dispose();
                pvSmartcardPin = null;
            }

            if (tvCommands != null)
            {
                tvCommands.Dispose();
                tvCommands = null;
            }
        }
        #endregion

        /// <summary>
        /// Drag-and-drop source and target for the command table. It holds the controller so it can
        /// edit acCommands directly.
        /// </summary>
        private class TableViewDataSource : NSTableViewDataSource
        {
            readonly SshTerminalConnectionSettingsViewController controller;

            public TableViewDataSource(SshTerminalConnectionSettingsViewController controller)
            {
                this.controller = controller;
            }

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                // Reads back the row index set that WriteRows archived. Data of any other shape
                // gives null and the drop is refused.
                var rowIndexes = NSKeyedUnarchiver.UnarchiveObject(info.DraggingPasteboard.GetDataForType(PasteboardType)) as NSIndexSet;
                if (rowIndexes == null)
                {
                    return false;
                }

                // oldOffset counts rows already taken from above the drop point, because each
                // removal shifts the later source rows up by one. newOffset counts rows already
                // inserted below it, so each next row goes after the previous one.
                nint oldOffset = 0;
                nint newOffset = 0;

                // Worked example with list A,B,C,D,E and rows 1 and 2 dropped at row 4, taking
                // indexes lowest first. B moves to index 3, giving A,C,D,B,E. Then C is read at
                // 2-1=1 and inserted at 3, giving A,D,B,C,E.
                var moved = rowIndexes.ForEach(index =>
                {
                    // Rows above the drop point: removing one first moves the target up, so
                    // insertion uses row - 1.
                    if ((nint) index < row)
                    {
                        var item = controller.acCommands.ArrangedObjects()[(long) ((int) index + oldOffset)];
                        controller.acCommands.RemoveAt((int) index + oldOffset);
                        controller.acCommands.Insert(item, row - 1);
                        oldOffset--;
                    }
                    else
                    {
                        // Rows at or below the drop point do not shift earlier sources. For
                        // example, rows 3 and 4 dropped at row 1 of A,B,C,D,E give A,D,B,C,E and
                        // then A,D,E,B,C.
                        var item = controller.acCommands.ArrangedObjects()[(int) index];
                        controller.acCommands.RemoveAt((int) index);
                        controller.acCommands.Insert(item, row + newOffset);
                        newOffset++;
                    }
                });

                return true;
            }

            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var pasteboard = info.DraggingPasteboard;
                // Only drops between rows carrying this table's drag type are accepted, and only
                // as a move. Drops onto a row, or from other sources, are refused.
                if (dropOperation == NSTableViewDropOperation.Above && pasteboard != null && pasteboard.Types.Contains(PasteboardType))
                {
                    return NSDragOperation.Move;
                }

                return NSDragOperation.None;
            }

            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                // Archives the dragged row indexes and declares only the private type, which
                // ValidateDrop and AcceptDrop then look for.
                var data = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);
                pboard.DeclareTypes(new[] { PasteboardType }, this);
                pboard.SetDataForType(data, PasteboardType);
                return true;
            }
        }
    }
}
