/*
 * Edits the Apple Remote Desktop settings of a connection. Widgets bound from the builder hold the
 * values, and SaveInConnection copies them into the connection's VNC section and keyboard hook. It
 * refuses to save a new connection with no host unless the host comes from the repository. The
 * port lives in a field rather than a widget, is changed only through the port dialog or
 * generator, and is mirrored on the port button's label. OptionChanged reacts to other views by
 * toggling which credential and host widgets are editable, and that sensitivity later decides at
 * save time whether those values are kept or blanked. Host edits are published back through
 * OptionChangeManager.
 */
using System;
using System.Collections.Generic;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using GtkSharp;
using KeyboardHook = Daldevel.RemoteDesktopManager.KeyboardHook;
using CredentialEntry = Daldevel.RemoteDesktopManager.CredentialEntry;
using VNCAuthentificationType = Daldevel.RemoteDesktopManager.VNCAuthentificationType;
using VNCCursorMode = Daldevel.RemoteDesktopManager.VNCCursorMode;
using VNCEncoding = Daldevel.RemoteDesktopManager.VNCEncoding;
using VNCKeySymbol = Daldevel.RemoteDesktopManager.VNCKeySymbol;
using VNCResolutionQuality = Daldevel.RemoteDesktopManager.VNCResolutionQuality;
using VNCSelectDisplayMode = Daldevel.RemoteDesktopManager.VNCSelectDisplayMode;
using ARDSessionSelectRequestType = Daldevel.RemoteDesktopManager.ARDSessionSelectRequestType;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor))]
    public class ARDConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
#pragma warning disable CS0169, CS0649
        [UI] Button btnPort;
        [UI] Button butPasswordGenerator;
        [UI] Button butRevealPassword;
        [UI] Button butBrowseHost;
        [UI] Entry txtHost;
        [UI] Entry txtUsername;
        [UI] CheckButton chkScaled;
        [UI] CheckButton chkViewOnly;
        [UI] CheckButton chkRequestSharedSession;
        [UI] CheckButton chkDisableClipboard;
        [UI] CheckButton chkEmulateThreeButton;
        [UI] CheckButton chkSwapMouseButtons;
        [UI] ComboBox cbScreen;
        [UI] ComboBox cbAuthenticationType;
        [UI] ComboBox cbPreferredEncoding;
        [UI] ComboBox cbMouseCursor;
        [UI] ComboBox cbKeyboard;
        [UI] ComboBox cbAlt;
        [UI] ComboBox cbControl;
        [UI] ComboBox cbShift;
        [UI] ComboBox cbCommand;
        [UI] ComboBox cbResolutionQuality;
        [UI] ListStore storeResolutionQuality;
        [UI] SpinButton sbDisplayNo;
        [UI] RadioButton rbAskOtherLoginToShareDisplay;
        [UI] RadioButton rbShareTheDisplay;
        [UI] RadioButton rbConnectToVirtualDisplay;
        [UI] Box boxPort;
        [UI] Label lblDisplayNo;

#pragma warning restore CS0169, CS0649

        private readonly global::Client.Views.Controls.PasswordEntry txtPassword;
        private readonly VNCKeySymbol[] availableVNCKeys;
        private readonly Dictionary<VNCKeySymbol, string> translatedKeys;
        private readonly VNCAuthentificationType[] rejectListAuthTypes;
        /// <summary>
        /// Standard VNC port; when the chosen port equals it, the port button shows its localized
        /// default label instead of the number.
        /// </summary>
        private const int DEFAULT_PORT = 5900;
        /// <summary>
        /// Port written to the connection on save; SelectPort and PortGenerator are the methods
        /// here that change it.
        /// </summary>
        private int port;

        /// <summary>
        /// Set through the UseHostRepository option; when true, an empty host no longer blocks
        /// saving a new connection.
        /// </summary>
        private bool UseHostRepository { get; set; }

        public void OptionChanged(string optionName, object option)
        {
            // The type pattern guards the cast, so an option of another type arriving under this
            // name is ignored.
            if (optionName == "CredentialConnectionID" && option is CredentialSourceMode)
            {
                var value = (CredentialSourceMode)option;
                // Credential widgets are editable only when the source mode is Inherit; any other
                // mode disables them, and SaveInConnection then blanks the username and password.
                var credential = value == Daldevel.RemoteDesktopManager.CredentialSourceMode.Inherit;
                txtUsername.Sensitive = credential;
                txtPassword.Sensitive = credential;
                butPasswordGenerator.Sensitive = credential;
                butRevealPassword.Sensitive = credential;
            }
            else if (optionName == "UseHostRepository" && option is bool)
                SetUseRepository((bool)option);

            // Taking the host from the repository disables manual entry and browsing, so the host
            // is saved as empty.
            void SetUseRepository(bool useRepository)
            {
                UseHostRepository = useRepository;
                txtHost.Sensitive = !useRepository;
                butBrowseHost.Sensitive = !useRepository;
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Only a new connection is checked; editing or cloning with an empty host still saves.
            if (ConnectionEditMode == ConnectionEditMode.Create && string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheHostIsRequired);
                return false;
            }

            // Disabled credential widgets are cleared in the UI as well, so what is shown matches
            // what gets saved.
            txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
            txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;

            connectionToSave.VNC.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
            connectionToSave.VNC.Port = port;
            connectionToSave.VNC.MsUser = txtUsername.Text;
            connectionToSave.VNC.MsPassword = txtPassword.Password;
            connectionToSave.VNC.Scaled = chkScaled.Active;

            // Each combo stores its enum value in column 1; with no active row, the connection
            // keeps its existing value for that setting.
            if (cbScreen.GetActiveIter(out TreeIter iter))
                connectionToSave.VNC.SelectDisplayMode = (VNCSelectDisplayMode)cbScreen.Model.GetValue(iter, 1);

            connectionToSave.VNC.SelectDisplayIndex = sbDisplayNo.ValueAsInt;
            connectionToSave.VNC.ViewOnly = chkViewOnly.Active;
            connectionToSave.VNC.RequestSharedSession = chkRequestSharedSession.Active;
            connectionToSave.VNC.DisableClipboard = chkDisableClipboard.Active;

            if (cbAuthenticationType.GetActiveIter(out iter))
                connectionToSave.VNC.AuthentificationType = (VNCAuthentificationType)cbAuthenticationType.Model.GetValue(iter, 1);
            
            // Radio buttons are tested in order, and any state other than the first two counts as
            // ConnectToVirtualDisplay.
            var selectRequestType = rbAskOtherLoginToShareDisplay.Active ? ARDSessionSelectRequestType.AskOtherLoginToShareDisplay : rbShareTheDisplay.Active ? ARDSessionSelectRequestType.ShareTheDisplay : ARDSessionSelectRequestType.ConnectToVirtualDisplay;
            connectionToSave.VNC.ARDSessionSelectRequestType = selectRequestType;


            if (cbMouseCursor.GetActiveIter(out iter))
                connectionToSave.VNC.MouseCursorMode = (VNCCursorMode)cbMouseCursor.Model.GetValue(iter, 1);

            connectionToSave.VNC.EmulateThreeButton = chkEmulateThreeButton.Active;
            connectionToSave.VNC.SwapMouseButtons = chkSwapMouseButtons.Active;

            if (cbPreferredEncoding.GetActiveIter(out iter))
                connectionToSave.VNC.PreferredEncoding = (VNCEncoding)cbPreferredEncoding.Model.GetValue(iter, 1);

            // Unlike the other combos, this goes through the GetSelectedValue helper with no
            // active-row check.
            connectionToSave.VNC.ResolutionQuality = cbResolutionQuality.GetSelectedValue<VNCResolutionQuality>();

            // The keyboard hook is stored on the connection itself, not in its VNC section.
            if (cbKeyboard.GetActiveIter(out iter))
                connectionToSave.KeyboardHook = (KeyboardHook)cbKeyboard.Model.GetValue(iter, 1);

            if (cbAlt.GetActiveIter(out iter))
            {
                var value = cbAlt.Model.GetValue(iter, 1);
                connectionToSave.VNC.AltKeySymbol = (VNCKeySymbol)value;
            }

            if (cbControl.GetActiveIter(out iter))
                connectionToSave.VNC.CtrlKeySymbol = (VNCKeySymbol)cbControl.Model.GetValue(iter, 1);

            if (cbShift.GetActiveIter(out iter))
                connectionToSave.VNC.ShiftKeySymbol = (VNCKeySymbol)cbShift.Model.GetValue(iter, 1);

            return true;
        }

        private void BrowseHosts(object sender, EventArgs args)
        {
            // A null or empty result, such as a cancelled picker, leaves the current host
            // unchanged.
            var host = UIService.SelectHost(Engine, null);
            if (!string.IsNullOrEmpty(host))
                txtHost.Text = host;
        }

        private void PortGenerator(object sender, EventArgs args)
        {
            // The current port is passed in an array, and a result of -1 keeps it. For example, a
            // result of 5901 sets the label to 5901, while 5900 restores the localized default
            // label.
            var altPort = UIService.GeneratePort(Engine, new[] { port }, null);
            port = altPort == -1 ? port : altPort;
            btnPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture) : port.ToString();
        }

        private void OnScreenChoiceChange(object sender, EventArgs args)
        {
            if (cbScreen.GetActiveIter(out TreeIter iter))
            {
                // The display number controls are shown only when the mode is Index; the number
                // itself is saved whatever the mode.
                var hideShowDisableScreen = (VNCSelectDisplayMode)cbScreen.Model.GetValue(iter, 1) == VNCSelectDisplayMode.Index;
                lblDisplayNo.Visible = hideShowDisableScreen;
                sbDisplayNo.Visible = hideShowDisableScreen;
            }
        }

        private void SelectPort(object sender, EventArgs args)
        {
            // The dialog is given DEFAULT_PORT as its default and the current port as its starting
            // value.
            var window = new PortSelectionWindow(DEFAULT_PORT, port);
            var defaultLabel = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);
            var value = window.Run();

            // Apply takes the chosen port and Accept resets to the default; any other response
            // leaves both the port and the label unchanged.
            if (value == (int)ResponseType.Apply)
            {
                port = window.Port;
                btnPort.Label = port == DEFAULT_PORT ? defaultLabel : port.ToString();
            }
            else if (value == (int)ResponseType.Accept)
            {
                port = window.DefaultPort;
                btnPort.Label = defaultLabel;
            }
            // Disposed after every response, including the ones that change nothing.
            window.Dispose();
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            // An empty result keeps the existing password.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        private void OnHostChanged(object sender, EventArgs args)
        {
            // Publishes each host edit under the Host option name so that OptionChangeManager
            // listeners can react.
            OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
        }
    }
}
