/*
 * Edits the settings of a native SSH shell connection through Cocoa bindings to ConnectionModel
 * and its Terminal model. AwakeFromNib fills the tab list, binds port, password, proxy and gateway
 * controls, and copies the post-login command strings into CommandString objects for the
 * acCommands table. It also starts key-value observers that keep loginEnabled, the font button and
 * the algorithm-browse switch current. OnBeforeOKClick validates the input, writes the commands
 * back as strings and clears gateway settings when no gateway is used. Action methods open
 * credential, proxy, file, font and algorithm pickers and write the results into the model.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Resources;
using Daldevel.Utils;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SshTerminalConnectionSettingsViewController")]
    [EditorForTypeDescriptorAttribute(typeof(NativeSshShellConnectionTypeDescriptor))]
    public partial class SshTerminalConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Exposes a KVC "name" key so the entries of acTabs can be shown through bindings.
        /// </summary>
        private class NamedNSObject : NSObject
        {
            private string _name;

            public NamedNSObject() { }

            [Export("name")]
            public string Name
            {
                get { return _name; }

                set { _name = value; }
            }
        }
        #region Fields

        private string _command;

        /// <summary>
        /// Text of the command being typed; raises change notifications so a bound field shows the
        /// value cleared after a command is added.
        /// </summary>
        [Export("command")]
        public string Command { 
            get{ return _command; }

            set{
                WillChangeValue("command");
                _command = value;
                DidChangeValue("command");
            }
        }

        /// <summary>
        /// Casts the base view, so it throws if the nib's view is of another class.
        /// </summary>
        public new SshTerminalConnectionSettingsView View
        {
            get { return (SshTerminalConnectionSettingsView)base.View; }
        }


        private bool _algorithmSupportEnabled;
        /// <summary>
        /// True only when the connection's algorithm support mode is Custom; set by the AlgoSupport
        /// observer.
        /// </summary>
        [Export("browseAlgorithmSupportEnable")]
        private bool browseAlgorithmSupportEnable
        {
            get { return _algorithmSupportEnabled; }
            set { WillChangeValue("browseAlgorithmSupportEnable"); _algorithmSupportEnabled = value; DidChangeValue("browseAlgorithmSupportEnable"); }
        }

        private bool _isMonospaced = true;
        /// <summary>
        /// Starts true and is recomputed by OnFontChanged from the chosen font's traits.
        /// </summary>
        [Export("isMonospaced")]
        private bool isMonospaced
        {
            get { return _isMonospaced; }
            set { WillChangeValue("isMonospaced"); _isMonospaced = value; DidChangeValue("isMonospaced"); }
        }


        /// <summary>
        /// True when the credential source mode value is 0; bound to the password view's enabled
        /// state.
        /// </summary>
        private bool _loginEnabled = true;
        [Export("loginEnabled")]
        private bool loginEnabled
        {
            get { return _loginEnabled; }
            set { WillChangeValue("loginEnabled"); _loginEnabled = value; DidChangeValue("loginEnabled"); }
        }


        // Options
        private OptionModel _options;
        [Export("options")]
        private OptionModel options
        {
            // Created on first read from OptionManager.Options and kept afterwards.
            get { return _options ?? (_options = new OptionModel(OptionManager.Options)); }
        }

        [Export("sharedPasswordEnabled")]
        private bool sharedPasswordEnabled
        {
            // Has no setter and raises no change notifications of its own; it is bound to the
            // password view's hidden state.
            get { return !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword; }
        }

        #endregion


        #region Constructors

        public SshTerminalConnectionSettingsViewController (nint handle) : base (handle)
		{
		}

        [Export ("initWithCoder:")]
        public SshTerminalConnectionSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle for the given descriptor.
        /// </summary>
        public SshTerminalConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(SshTerminalConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        #endregion


        #region Base Class Override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The array order is the order the tabs appear in, with General at index 0, which is
            // selected next.
            acTabs.AddRange(new[] { new NamedNSObject { Name = UIResources.gbGeneral },
                            new NamedNSObject { Name = UIResources.gbPrivateKey},
                            new NamedNSObject { Name = UIResources.gbProxy},
                            new NamedNSObject { Name = UIResources.gbGateway},
                            new NamedNSObject { Name = UIResources.gbPostLoginCommands},
                            new NamedNSObject { Name = UIResources.gbTerminal},
                            new NamedNSObject { Name = UIResources.gbKeyboard},
                            new NamedNSObject { Name = UIResources.gbX11Forwarding},
                            new NamedNSObject { Name = UIResources.gbAdvanced} });
            acTabs.SelectionIndex = 0;

            ConnectionModel.Terminal.IsSSH = true;
            // Private when the connection itself or its direct parent is private; only one level
            // of parent is checked.
            ConnectionModel.Terminal.IsPrivate = ConnectionModel?.Connection != null && (ConnectionModel.Connection.IsPrivate || (ConnectionModel.Connection.Parent != null && ConnectionModel.Connection.Parent.IsPrivate));

            // The key paths are relative to the private key view's own bound object.
            pkPrivateKeyView.Initialize(this, "../data/privatekey", "../data/passphrase", "../data/installpublickey");

            psPort.Bind("value", ConnectionModel.Terminal, "port", null);
            psPort.DefaultPortLabel = 22;

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            // Continuous updates push every keystroke into the model, not only on end of editing.
            pvPassword.TextField.Bind(AppkitConstants.StringValue, ConnectionModel.Terminal, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvPassword.Bind(AppkitConstants.EnableBindingName, this, "loginEnabled", null);
            pvPassword.Bind(AppkitConstants.HiddenBindingName, this, "sharedPasswordEnabled", null);
            // The negating transformer makes the password editable only while AlwaysAskForPassword
            // is false.
            pvPassword.Bind(AppkitConstants.CanEditBindingName, ConnectionModel.Terminal, "alwaysAskForPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            pvPassword.Bind(AppkitConstants.MaxLengthBindingName, ConnectionModel, "PasswordMaxLength", null);


            pvSmartcardPin.ShowOptionButton = true;
            pvSmartcardPin.ShowToggleButton = true;
            pvSmartcardPin.TextField.Bind(AppkitConstants.StringValue, this, "loginEnabled", null);
            pvSmartcardPin.Bind(AppkitConstants.EnableBindingName, this, "sharedPasswordEnabled", null);
            pvSmartcardPin.Bind(AppkitConstants.MaxLengthBindingName, ConnectionModel, "PasswordMaxLength", null);

            // Commands table view
            tvCommands.DataSource = new SshTerminalConnectionSettingsViewController_DataSource(this);
            // Registers the same "commands" type the data source writes, without which drops would
            // never be validated.
            tvCommands.RegisterForDraggedTypes(new string[1] { "commands" });

            psProxyPort.Bind("value", ConnectionModel.Terminal, "proxyPort", null);

            pvProxyPassword.ShowToggleButton = true;
            pvProxyPassword.ShowOptionButton = true;
            pvProxyPassword.TextField.Bind(AppkitConstants.StringValue, ConnectionModel.Terminal, "proxyPassword", null);
            // Enabled only while AlwaysAskForProxyPassword is false, through the negating
            // transformer.
            pvProxyPassword.Bind(AppkitConstants.EnableBindingName, ConnectionModel.Terminal, "AlwaysAskForProxyPassword", new AppKit.NSObjectExtensions.BindingOptions{ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});

            psGatewayPort.Bind("value", ConnectionModel.Terminal, "sSHGatewayPort", null);
            psGatewayPort.DefaultPortLabel = 22;
            // Gateway port, password and key controls are all enabled by the same
            // AlwaysAskForSSHGatewayPrivateKey flag.
            psGatewayPort.Bind(AppkitConstants.EnableBindingName, ConnectionModel.Terminal, "AlwaysAskForSSHGatewayPrivateKey", null);

            pvGatewayPassword.ShowToggleButton = true;
            pvGatewayPassword.ShowOptionButton = false;
            pvGatewayPassword.TextField.Bind(AppkitConstants.StringValue, ConnectionModel.Terminal, "sSHGatewayPassword", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            pvGatewayPassword.Bind(AppkitConstants.EnableBindingName, ConnectionModel.Terminal, "AlwaysAskForSSHGatewayPrivateKey", null);
            pvGatewayPassword.Bind(AppkitConstants.CanEditBindingName, ConnectionModel.Terminal, "AlwaysAskForSSHGatewayPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            pkGatewayPrivateKeyView.CanOverrideUsername = false;
            // Seeds the gateway key view with the key currently stored on the connection;
            // OnBeforeOKClick writes it back.
            pkGatewayPrivateKeyView.Initialize(ConnectionModel.Terminal.TerminalConnection.GetPrivateKeyGateway(), null, null);
            pkGatewayPrivateKeyView.Bind(AppkitConstants.EnableBindingName, ConnectionModel.Terminal, "AlwaysAskForSSHGatewayPrivateKey", null);

            // The table edits CommandString wrappers, so the stored strings are wrapped here and
            // unwrapped in OnBeforeOKClick; a null or empty list becomes an empty array so the
            // controller never sees null.
            if (!ConnectionModel.Connection.Terminal.AfterConnectMacros.IsNullOrEmpty())
            {
                ConnectionModel.Terminal.AfterConnectMacros = ConnectionModel.Connection.Terminal.AfterConnectMacros.Select(x => new CommandString(x)).ToArray();
            }
            else
            {
                ConnectionModel.Terminal.AfterConnectMacros = new CommandString[0];
            }

            // Listen the changes in order to update the login fields
            ObservingHandler.StartObserving(ConnectionModel, "credentialSourceModeValue", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
            {
                // The New option puts the changed value under the new-value key; anything other
                // than an EnumValueModel disables login.
                var mode = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                loginEnabled = mode != null && mode.Value == 0;
            });

            // The observer has no Initial option, so the current mode is applied here once.
            loginEnabled = (ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 0);

            // Sets the font button title and monospace flag before any change has been observed.
            OnFontChanged();

            // Listen the font changes in order to refresh the font button
            ObservingHandler.StartObserving(ConnectionModel.Terminal, "FontMac", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
            {
                OnFontChanged();
            });

            ObservingHandler.StartObserving(ConnectionModel.Terminal, "FontSizeMac", NSKeyValueObservingOptions.New, (keyPath, ofObject, change) =>
            {
                OnFontChanged();
            });

            // Seeds the font that changeFont: converts from.
            _font = FontHelper.GetFont(ConnectionModel.Terminal.FontMac, ConnectionModel.Terminal.FontSizeMac);

            // The Initial option runs the handler right away, so the browse switch reflects the
            // mode stored on the connection.
            ObservingHandler.StartObserving(ConnectionModel.Terminal, "AlgoSupport", NSKeyValueObservingOptions.Initial, () =>
            {
                browseAlgorithmSupportEnable = ConnectionModel.Connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom;
            });
        }

        #endregion


        #region Validation

        /// <summary>
        /// A null or empty host shows an error and blocks saving; no other field is checked here.
        /// </summary>
        public bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Terminal.Host))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Steps run in order and stop at the first false; the command list is written to the
        /// connection before the key, gateway and log checks, so it stays written even if a later
        /// check fails.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // Always call this base method first.
            if (!base.OnBeforeOKClick()) return false;

            if (!CanSaveFromControls())
            {
                return false;
            }

            // Reset the password whether this field is a secret.
            if (ConnectionModel.Terminal.AlwaysAskForPassword)
            {
                // When the password is prompted at connect time, the stored password is cleared.
                ConnectionModel.Terminal.Password = string.Empty;
            }

            // Save the post login commands
            if (!ConnectionModel.Terminal.AfterConnectMacros.IsNullOrEmpty())
            {
                // Unwraps each CommandString back to its text; an empty or null list is saved as
                // an empty array.
                ConnectionModel.Connection.Terminal.AfterConnectMacros = ConnectionModel.Terminal.AfterConnectMacros.Select(x => x.Command).ToArray();
            }
            else
            {
                ConnectionModel.Connection.Terminal.AfterConnectMacros = new string[0];
            }

            // The private key view validates and applies its own fields.
            if (!pkPrivateKeyView.OnBeforeOKClick()) return false;

            // Validate the SSH gateway
            if (ConnectionModel.Terminal.UseSSHGateway)
            {
                if (!pkGatewayPrivateKeyView.OnBeforeOKClick()) return false;

                // Stores the gateway key data from the gateway key view only after that view
                // validated.
                ConnectionModel.Terminal.TerminalConnection.SetPrivateKeyGateway(pkGatewayPrivateKeyView.PrivateKey.DataPrivateKey);
            }
            else
            {
                // Reset SSHGateway credential
                ConnectionModel.Terminal.SSHGatewayHost = string.Empty;
                // Without a gateway, every gateway field is reset: empty strings, port 0, Custom
                // credential source, no private key and prompting for a passphrase.
                ConnectionModel.Terminal.SSHGatewayPort = 0;
                ConnectionModel.Terminal.SSHGatewayUsername = string.Empty;
                ConnectionModel.Terminal.SSHGatewayPassword = string.Empty;
                ConnectionModel.Terminal.TerminalConnection.SSHGatewayCredentialSource = ToolCredentialSource.Custom;
                ConnectionModel.Terminal.SSHGatewayCredentialConnectionID = String.Empty;
                ConnectionModel.Terminal.SSHGatewayCredentialDynamicValue = String.Empty;
                ConnectionModel.Terminal.SSHGatewayCredentialDynamicDescription = String.Empty;
                ConnectionModel.Terminal.SSHGatewayCredentialConnectionGroup = String.Empty;
                ConnectionModel.Terminal.TerminalConnection.SSHGatewayPrivateKeyType = PrivateKeyType.NoKey;
                ConnectionModel.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
                ConnectionModel.Terminal.SSHGatewayPrivateKeyFileName = string.Empty;
                ConnectionModel.Terminal.SSHGatewayPrivateKeyData = string.Empty;
                ConnectionModel.Terminal.SSHGatewayPrivateKeyPassPhrase = string.Empty;
                ConnectionModel.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = true;
            }

            if (ConnectionModel.Terminal.EnableLogging)
            {
                // Logging needs a log file path; without one the dialog stays open.
                if (string.IsNullOrEmpty(ConnectionModel.Terminal.LogPath))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired, false);
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Action & IBOutlet

        [Action("BrowseAlgorithmSupport:")]
        private void BrowseAlgorithmSupport(NSObject sender)
        {
            // Shows the algorithm support editor as a sheet over this window for the current
            // connection.
            var res = DialogHelper.RunSheetForController(new SelectTerminalAlgorithmSupportSettingsViewController(ConnectionModel.Connection));
        }

        [Action ("butAddCommandClick:")]
        private void OnAddCommandClick(NSObject sender)
        {
            // An empty or null command is ignored, so blank rows are never added.
            if (string.IsNullOrEmpty(Command))
            {
                return;
            }

            acCommands.AddObject(new CommandString(Command));
            // Goes through the property so the bound text field empties too.
            Command = string.Empty;
        }

        [Action("butBrowseGatewayCredentialsClick:")]
        private void OnBrowseGatewayCredentials(NSObject sender)
        {
            NSButton button = sender as NSButton;
            // Only a button whose identifier is "privateVault" browses private vault entries; any
            // other sender passes null.
            bool isPrivateVault = button != null && button.Identifier == "privateVault";

            var con = Kernel.ActionService.BrowseCredentials(isPrivateVault ? EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries : null);

            if (con != null)
            {
                // Stores the picked credential entry wrapped in a new ConnectionModel; cancelling
                // leaves the current one.
                ConnectionModel.Terminal.GatewayCredentialConnection = new ConnectionModel(con);
            }
        }

        [Action ("butBrowseLogPath:")]
        private void OnBrowseLogPath(NSObject sender)
        {
            // The callback writes the chosen save path into LogPath.
            DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, null, true, true, filePath => ConnectionModel.Terminal.LogPath = filePath, true, null);
        }

        [Action("butBrowseProxyClick:")]
        private void OnBrowseProxyClick(NSObject sender)
        {
            var proxies = ConnectionModel.Terminal.AvailableProxies;

            // Lets the user pick among the connections behind the available proxies; null means
            // nothing was chosen.
            var con = Kernel.UIService.ShowSelectEntry(proxies.Select(x => x.Connection).ToArray(), false);

            if (con != null)
            {
                ConnectionModel.Terminal.SetSelectedProxy(con);
            }
        }

        /// <summary>
        /// Font shared by the font panel opener and changeFont:, so each conversion starts from the
        /// last chosen font.
        /// </summary>
        private NSFont _font;

        /// <summary>
        /// Sent by the font manager when the user changes the font in the panel; other senders are
        /// ignored.
        /// </summary>
        [Export ("changeFont:")]
        private void OnChangeFontClick(NSObject sender)
        {
            var fm = sender as NSFontManager;

            if (fm == null)
            {
                return;
            }

            // ConvertFont applies the user's change to the current font; the size is cut to an
            // int, so 12.5 pt is stored as 12, and the observers then call OnFontChanged.
            _font = fm.ConvertFont(_font);
            ConnectionModel.Terminal.FontMac = _font.FamilyName;
            ConnectionModel.Terminal.FontSizeMac = (int)_font.PointSize;
        }

      

        /// <summary>
        /// Reloads the font from the model, makes this controller the font manager's delegate so
        /// changeFont: arrives here, then shows the shared panel with that font selected.
        /// </summary>
        [Action ("butChangeFontClick:")]
        private void OnUpdateFontFamilyClick(NSObject sender)
        {
            _font = FontHelper.GetFont(ConnectionModel.Terminal.FontMac, ConnectionModel.Terminal.FontSizeMac);
            var theFontPanel = NSFontManager.SharedFontManager;
            theFontPanel.WeakDelegate = this;
            NSFontPanel fontPanel = theFontPanel.FontPanel(true);

            theFontPanel.SetSelectedFont(_font, false);
            fontPanel.MakeKeyAndOrderFront(this);
        }

        [Action ("butEditMyPersonalCredentialsClick:")]
        private void OnEditMyPersonalCredentialsClick(NSObject sender)
        {
            // Opens the personal credentials editor for the current Engine.
            Kernel.ActionService.EditMyPersonalCredentials(Engine);
        }

        [Action ("butOpenXAuthorityFileClick:")]
        private void OnBrowseXAuthorityFile(NSObject sender)
        {

            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filePaths =>
            {
                // Only the first selected file is used; an empty or null selection changes
                // nothing.
                if (filePaths != null && filePaths.Length > 0)
                {
                    ConnectionModel.Terminal.X11AuthorityFilePath = filePaths[0];
                }
            }, true, true);
        }

        [Action ("butRemoveCommandClick:")]
        private void OnRemoveCommandClick (NSObject sender)
        {
            // Does nothing when no command row is selected; otherwise each selected command is
            // removed.
            if (acCommands.SelectedObjects.Length == 0)
            {
                return;
            }

            acCommands.SelectedObjects.ForEach(x => acCommands.RemoveObject(x));
        }



        [Action ("butRestoreDefaultsClick:")]
		private void OnRestorePresetClick (NSObject sender)
		{
            // Restores the default color scheme: foreground, background, cursor and the sixteen
            // ANSI normal and bold colors.
            ConnectionModel.Terminal.ColorDefaultForeground = "silver";
            ConnectionModel.Terminal.ColorDefaultBackground = "black";
            ConnectionModel.Terminal.ColorCursorColor = "white";
            ConnectionModel.Terminal.ColorCursorText = "black";
            ConnectionModel.Terminal.ColorANSIBlack = "black";
            ConnectionModel.Terminal.ColorANSIRed = "maroon";
            ConnectionModel.Terminal.ColorANSIGreen = "green";
            ConnectionModel.Terminal.ColorANSIYellow = "olive";
            ConnectionModel.Terminal.ColorANSIBlue = "navy";
            ConnectionModel.Terminal.ColorANSIMagenta = "purple";
            ConnectionModel.Terminal.ColorANSICyan = "teal";
            ConnectionModel.Terminal.ColorANSIWhite = "silver";
            ConnectionModel.Terminal.ColorANSIBlackBold = "grey";
            ConnectionModel.Terminal.ColorANSIRedBold = "red";
            ConnectionModel.Terminal.ColorANSIGreenBold = "lime";
            ConnectionModel.Terminal.ColorANSIYellowBold = "yellow";
            ConnectionModel.Terminal.ColorANSIBlueBold = "blue";
            ConnectionModel.Terminal.ColorANSIMagentaBold = "fuchsia";
            ConnectionModel.Terminal.ColorANSICyanBold = "aqua";
            ConnectionModel.Terminal.ColorANSIWhiteBold = "white";
        }
        #endregion


        #region Methods

        private void OnFontChanged()
        {
            // Shows family and size, for example "Family, 12 pt", and resizes the button to fit.
            butChangeFont.Title = $"{ConnectionModel.Terminal.FontMac}, {ConnectionModel.Terminal.FontSizeMac} pt";
            butChangeFont.SizeToFit();

            // Check whether the selected font is monospaced
            var font = FontHelper.GetFont(ConnectionModel.Terminal.FontMac, ConnectionModel.Terminal.FontSizeMac);
            // Monospace is checked on a font rebuilt from the model values, not on _font.
            isMonospaced = font.HasTraits(NSFontSymbolicTraits.MonoSpaceTrait);
        }

        #endregion
    }
}
