/*
 * Edits the VNC settings of a remote desktop connection entry through widgets bound from a UI
 * builder. The constructor fills every widget from the connection, and SaveInConnection copies
 * them back once the user confirms. The port is kept in a field rather than a widget and is
 * changed only through the port dialog or the port generator. OptionChanged receives notifications
 * from other views about credential and host sources and greys out the matching widgets.
 * SaveInConnection then blanks any greyed-out user, password or host values, so what gets saved
 * depends on the last notification received.
 */
using System;
using Client.Interfaces;
using Client.Manager;
using Client.Utils;
using Client.Views.Connections.Helper;
using Client.Views.Controls;
using Client.Windows.Generate.PasswordGenerator;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using VNCCursorMode = Daldevel.Hub.Interoperability.Common.VNCCursorMode;
using Utils = Daldevel.RemoteDesktopManager.Utils;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Registers this view as the editor for connections described by the named type descriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor))]
    public class ARDConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// The standard VNC port; while the port equals it, the port button shows its localized
        /// default text instead of a number.
        /// </summary>
        private const int DEFAULT_PORT = 5900;
        [UI] private readonly Button btnPort;
        [UI] private readonly Button butPasswordGenerator;
        [UI] private readonly Button butRevealPassword;
        [UI] private readonly Button butBrowseHost;
        [UI] private readonly Entry txtHost;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly CheckButton chkScaled;
        [UI] private readonly CheckButton chkViewOnly;
        [UI] private readonly CheckButton chkRequestSharedSession;
        [UI] private readonly CheckButton chkDisableClipboard;
        [UI] private readonly CheckButton chkEmulateThreeButton;
        [UI] private readonly CheckButton chkSwapMouseButtons;
        [UI] private readonly ComboBox cbScreen;
        [UI] private readonly ComboBox cbAuthenticationType;
        [UI] private readonly ComboBox cbPreferredEncoding;
        [UI] private readonly ComboBox cbMouseCursor;
        [UI] private readonly ComboBox cbKeyboard;
        [UI] private readonly ComboBox cbAlt;
        [UI] private readonly ComboBox cbControl;
        [UI] private readonly ComboBox cbShift;
        [UI] private readonly ComboBox cbWindows;
        [UI] private readonly ComboBox cbCommand;
        [UI] private readonly ComboBox cbResolutionQuality;
        [UI] private readonly ListStore storeResolutionQuality;
        [UI] private readonly SpinButton sbDisplayNo;
        [UI] private readonly RadioButton rbAskOtherLoginToShareDisplay;
        [UI] private readonly RadioButton rbShareTheDisplay;
        [UI] private readonly RadioButton rbConnectToVirtualDisplay;
        [UI] private readonly Box boxPort;
        [UI] private readonly Label lblDisplayNo;
        /// <summary>
        /// Created in the constructor over the builder-owned entry rather than bound by the UI
        /// attribute, so it can be paired with the reveal button.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Every value of the key-symbol enum, shared as the item list of the Alt, Control, Shift,
        /// Windows and Command combos.
        /// </summary>
        private readonly VNCKeySymbol[] availableVNCKeys;
        private readonly VNCAuthentificationType[] rejectListAuthTypes;
        /// <summary>
        /// Current port, held here because no widget stores it; SaveInConnection writes it
        /// unchanged.
        /// </summary>
        private int port;

        /// <summary>
        /// Set only by OptionChanged; when true, the host-required check in SaveInConnection is
        /// skipped.
        /// </summary>
        private bool UseHostRepository { get; set; }

        public ARDConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // Wraps the builder-owned reveal button before the password entry is built against
            // that same button.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
            // The password entry is touched with the edited connection.
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), butRevealPassword) { TouchConnection = Connection };
            // Casting GetValues to the enum array gives the list in enum order.
            this.availableVNCKeys = (VNCKeySymbol[])Enum.GetValues(typeof(VNCKeySymbol));
            LoadSettings(connection);
        }

        /// <summary>
        /// Shows the entry's VNC settings as SaveInConnection writes them back: the Apple Remote
        /// Desktop sign-in is the Ms user and password.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            // Each lambda compares a candidate value with the stored setting, and SaveInConnection
            // later reads the chosen value back from model column 1.
            WidgetUtils.PopulateLocalized<VNCSelectDisplayMode>(cbScreen, value => value == connection.VNC.SelectDisplayMode);
            WidgetUtils.PopulateLocalized<VNCAuthentificationType>(cbAuthenticationType, value => value == connection.VNC.AuthentificationType, rejectListAuthTypes);
            WidgetUtils.PopulateLocalized<VNCCursorMode>(cbMouseCursor, value => value == connection.VNC.MouseCursorMode);
            WidgetUtils.PopulateLocalized<VNCEncoding>(cbPreferredEncoding, value => value == connection.VNC.PreferredEncoding);
            WidgetUtils.PopulateLocalized<VNCResolutionQuality>(cbResolutionQuality, value => value == connection.VNC.ResolutionQuality);
            WidgetUtils.PopulateLocalized<KeyboardHook>(cbKeyboard, value => value == Connection.KeyboardHook);
            WidgetUtils.PopulateLocalizedFromList(cbAlt, availableVNCKeys, value => value == connection.VNC.AltKeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbControl, availableVNCKeys, value => value == connection.VNC.CtrlKeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbShift, availableVNCKeys, value => value == connection.VNC.ShiftKeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbWindows, availableVNCKeys, value => value == connection.VNC.WindowskeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbCommand, availableVNCKeys, value => value == connection.VNC.CommandKeySymbol);

            this.txtHost.Text = connection.VNC.Host;
            this.port = connection.VNC.Port;
            // At the default port the button keeps its builder label; for example, port 5901 makes
            // the label read "5901".
            if (this.port != DEFAULT_PORT)
            {
                this.btnPort.Label = this.port.ToString();
            }
            this.txtUsername.Text = connection.VNC.MsUser;
            this.txtPassword.Password = connection.VNC.MsPassword;
            this.chkScaled.Active = connection.VNC.Scaled;
            this.sbDisplayNo.Value = connection.VNC.SelectDisplayIndex;
            this.chkViewOnly.Active = connection.VNC.ViewOnly;
            this.chkRequestSharedSession.Active = connection.VNC.RequestSharedSession;
            this.chkDisableClipboard.Active = connection.VNC.DisableClipboard;
            this.chkEmulateThreeButton.Active = connection.VNC.EmulateThreeButton;
            this.chkSwapMouseButtons.Active = connection.VNC.SwapMouseButtons;
            // As the save reads the radios: any mode but the first two shows the virtual screen.
            var sessionSelectRequestType = connection.VNC.ARDSessionSelectRequestType;
            (sessionSelectRequestType == ARDSessionSelectRequestType.PromptOtherUser ? this.rbAskOtherLoginToShareDisplay
                : sessionSelectRequestType == ARDSessionSelectRequestType.ShareTheVirtualScreen ? this.rbShareTheDisplay
                : this.rbConnectToVirtualDisplay).Active = true;
            // Called once directly so the display-number label and spinner match the loaded screen
            // mode before the user changes anything.
            OnScreenChoiceChange(this, EventArgs.Empty);
        }

        #region Events

        /// <summary>
        /// Handles option changes sent by other views; option names this switch doesn't list, and
        /// options of an unexpected type, are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID":
                    if (option is CredentialSourceMode mode)
                    {
                        // Only a Local credential source leaves the user name, password, generator
                        // and reveal widgets editable; any other source disables them all.
                        bool isLocalCredential = mode == CredentialSourceMode.Local;
                        txtUsername.Sensitive = isLocalCredential;
                        txtPassword.Sensitive = isLocalCredential;
                        butPasswordGenerator.Sensitive = isLocalCredential;
                        butRevealPassword.Sensitive = isLocalCredential;
                    }
                    break;
                case "UseHostRepository":
                    if (option is bool value)
                    {
                        UseHostRepository = value;
                        // A host repository disables both the typed host and the host browser;
                        // SaveInConnection then stores an empty host.
                        txtHost.Sensitive = !value;
                        butBrowseHost.Sensitive = !value;
                    }
                    break;
            }
        }
                
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The host is required only when creating a connection, and only if no host repository
            // supplies it; editing may leave it empty.
            if (ConnectionEditMode == ConnectionEditMode.Creation && string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }
            
            // The greyed-out fields are cleared in the widgets themselves before they are copied,
            // so a disabled user name saves as empty instead of its old value.
            txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
            txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
            
            // The host is saved empty whenever the entry is disabled by the host repository
            // option.
            connectionToSave.VNC.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
            connectionToSave.VNC.Port = port;
            connectionToSave.VNC.MsUser = txtUsername.Text;
            connectionToSave.VNC.MsPassword = txtPassword.Password;
            connectionToSave.VNC.Scaled = chkScaled.Active;
            // Each combo with no active row leaves its stored setting unchanged instead of
            // overwriting it.
            if (cbScreen.GetActiveIter(out var selectedComboBoxScreenOption))
            {
                connectionToSave.VNC.SelectDisplayMode = (VNCSelectDisplayMode)cbScreen.Model.GetValue(selectedComboBoxScreenOption, 1);
            }
            connectionToSave.VNC.SelectDisplayIndex = sbDisplayNo.ValueAsInt;
            connectionToSave.VNC.ViewOnly = chkViewOnly.Active;
            connectionToSave.VNC.RequestSharedSession = chkRequestSharedSession.Active;
            connectionToSave.VNC.DisableClipboard = chkDisableClipboard.Active;
            
            if (cbAuthenticationType.GetActiveIter(out var selectedComboBoxAuthenticationTypeOption))
            {
                connectionToSave.VNC.AuthentificationType =(VNCAuthentificationType)cbAuthenticationType.Model.GetValue(selectedComboBoxAuthenticationTypeOption, 1);
            }

            // Session Session Shared Type
            ARDSessionSelectRequestType ardSessionSelectRequestType;
            // The radios are checked in order, so CreateVirtualScreen is what gets saved whenever
            // neither of the first two is active.
            if (rbAskOtherLoginToShareDisplay.Active)
                ardSessionSelectRequestType = ARDSessionSelectRequestType.PromptOtherUser;
            else if (rbShareTheDisplay.Active)
                ardSessionSelectRequestType = ARDSessionSelectRequestType.ShareTheVirtualScreen;
            else
                ardSessionSelectRequestType = ARDSessionSelectRequestType.CreateVirtualScreen;

            connectionToSave.VNC.ARDSessionSelectRequestType = ardSessionSelectRequestType;

            // Cursor Mode
            if (cbMouseCursor.GetActiveIter(out var selectedComboBoxMouseCursorOption))
            {
                connectionToSave.VNC.MouseCursorMode = (VNCCursorMode)cbMouseCursor.Model.GetValue(selectedComboBoxMouseCursorOption, 1);
            }

            //Input
            connectionToSave.VNC.EmulateThreeButton = chkEmulateThreeButton.Active;
            connectionToSave.VNC.SwapMouseButtons = chkSwapMouseButtons.Active;

            // Preferred Encoding
            if (cbPreferredEncoding.GetActiveIter(out var ipcPreferredEncodingIterator))
            {
                connectionToSave.VNC.PreferredEncoding = (VNCEncoding)cbPreferredEncoding.Model.GetValue(ipcPreferredEncodingIterator, 1);
            }

            // Resolution Quality
            connectionToSave.VNC.ResolutionQuality = WidgetUtils.GetSelectedValue<VNCResolutionQuality>(cbResolutionQuality);

            // Keyboard hook
            if (cbKeyboard.GetActiveIter(out var selectedComboBoxKeyboardHookOption))
            {
                // The keyboard hook lives on the connection itself, not on its VNC settings.
                connectionToSave.KeyboardHook = (KeyboardHook)cbKeyboard.Model.GetValue(selectedComboBoxKeyboardHookOption, 1);
            }

            // Keyboard - Alt key symbol
            if (cbAlt.GetActiveIter(out var selectedComboBoxAltHookOption))
            {
                var cbAltHookSelectedOption = cbAlt.Model.GetValue(selectedComboBoxAltHookOption, 1);
                connectionToSave.VNC.AltKeySymbol = (VNCKeySymbol)cbAltHookSelectedOption ;
            }
            

            // Keyboard - Control key symbol
            if (cbControl.GetActiveIter(out var selectedComboBoxControlHookOption))
            {
                connectionToSave.VNC.CtrlKeySymbol = (VNCKeySymbol)cbControl.Model.GetValue(selectedComboBoxControlHookOption, 1);
            }

            // Keyboard - Shift key symbol
            if (cbShift.GetActiveIter(out var selectedComboBoxShiftHookOption))
            {
                connectionToSave.VNC.ShiftKeySymbol = (VNCKeySymbol) cbShift.Model.GetValue(selectedComboBoxShiftHookOption, 1);
            }

            // Keyboard - Windows key symbol
            if (cbWindows.GetActiveIter(out var selectedComboBoxWindowsHookOption))
            {
                connectionToSave.VNC.WindowskeySymbol = (VNCKeySymbol)cbWindows.Model.GetValue(selectedComboBoxWindowsHookOption, 1);
            }

            // Returning true tells the caller every value was copied; false is returned only by
            // the missing-host check above.
            return true;
        }

        private void BrowseHosts(object sender, EventArgs args)
        {
            // An empty or null result from the host picker leaves the current host text in place.
            string selectedHost = UIService.SelectHost();
            if (!string.IsNullOrEmpty(selectedHost))
            {
                txtHost.Text = selectedHost;
            }
        }

        private void PortGenerator(object sender, EventArgs args)
        {
            // The current port is passed to the generator, and a result of -1 keeps it unchanged.
            int newPort = UIService.GeneratePort(new[] { port });
            port = newPort == -1 ? port : newPort;
            // The default label is looked up as a translation keyed by the button's widget name,
            // the same text SelectPort uses.
            btnPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture) : port.ToString();
        }

        private void OnScreenChoiceChange(object sender, EventArgs args)
        {
            if (cbScreen.GetActiveIter(out var selectedComboBoxOption))
            {
                bool show = (VNCSelectDisplayMode)cbScreen.Model.GetValue(selectedComboBoxOption, 1) == VNCSelectDisplayMode.ScreenNumber;
                lblDisplayNo.Visible = show;
                sbDisplayNo.Visible = show;
            }
        }

        private void SelectPort(object sender, EventArgs args)
        {
            // The dialog opens with both the default port and the current port.
            PortSelectionWindow portSelectionWindow = new PortSelectionWindow(DEFAULT_PORT, port);
            string defaultStr = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);
            int result = portSelectionWindow.Run();
            // A result of -10 takes the port chosen in the dialog, and -3 resets to the dialog's
            // default port; any other result leaves the port and label as they were.
            if (result == -10)
            {
                port = portSelectionWindow.Port;
                btnPort.Label = port == DEFAULT_PORT ? defaultStr : port.ToString();
            }
            else if (result == -3)
            {
                port = portSelectionWindow.DefaultPort;
                btnPort.Label = defaultStr;
            }
            // Disposed after every result, including a cancelled dialog.
            portSelectionWindow.Dispose();
        }
        
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
          
            string generatedPassword = UIManager.ShowPasswordGenerator(true);
            // An empty result from the generator keeps the password already entered.
            txtPassword.Password = !string.IsNullOrEmpty(generatedPassword) ? generatedPassword : txtPassword.Password;
        }

        private void OnHostChanged(object sender, EventArgs args)
        {
            // Broadcasts each edit of the host text under the "Host" option name so that other
            // option-aware views can react.
            OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
        }

        #endregion
    }
}
