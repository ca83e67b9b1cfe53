/*
 * Edits the VNC part of a connection. LoadSettings fills combos, text boxes, check boxes and the
 * port button from the connection. The handlers let the user browse for a host, pick or generate a
 * port, and generate passwords, and SaveInConnection validates and copies everything back. The
 * chosen port lives in the port field rather than in a widget, so the button label only mirrors it
 * and saving reads the field. OptionChanged enables or disables the credential widgets and the
 * host controls, and host edits are broadcast through OptionChangeManager so other views learn of
 * them.
 */
using System;

using Gtk;
using GLib;

using Client.Interfaces;
using Client.Utils;
using Client.Windows.Select;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(VNCConnectionTypeDescriptor))]
    public class VNCConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Standard VNC port. When the port equals this, the port button shows its localized
        /// default label instead of the number.
        /// </summary>
        private const int DEFAULT_PORT = 5900;
        
        [Builder.Object] private readonly Button btnPort;
        [Builder.Object] private readonly Button butHost;
        
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtProxy;
        
        [Builder.Object] private readonly CheckButton chkScaled;
        [Builder.Object] private readonly CheckButton chkViewOnly;
        [Builder.Object] private readonly CheckButton chkDisableClipboard;
        [Builder.Object] private readonly CheckButton chkEmulateThreeButton;
        [Builder.Object] private readonly CheckButton chkSwapMouseButtons;
        [Builder.Object] private readonly CheckButton chkTrackMouseMovement;
        
        [Builder.Object] private readonly ComboBox cbPreferredEncoding;
        [Builder.Object] private readonly ComboBox cbColorDepth;
        [Builder.Object] private readonly ComboBox cbMouseCursor;
        [Builder.Object] private readonly ComboBox cbRenderingEngine;
        
        [Builder.Object] private readonly ComboBox cbKeyboard;
        [Builder.Object] private readonly ComboBox cbAlt;
        [Builder.Object] private readonly ComboBox cbControl;
        [Builder.Object] private readonly ComboBox cbShift;
        [Builder.Object] private readonly ComboBox cbCommand;

        [Builder.Object] private readonly SpinButton sbCustomCompressionLevel;
        [Builder.Object] private readonly SpinButton sbJPEGCompressionLevel;
        
        /// <summary>
        /// Groups the credential widgets so OptionChanged can enable or disable them together.
        /// </summary>
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;
        
        private readonly PasswordEntry txtVNCPassword = null;
        private readonly PasswordEntry txtPassword = null;

        private readonly VNCKeySymbol[] availableVNCKeys;

        /// <summary>
        /// Current port. The button label is only a display of it, and SaveInConnection reads this
        /// field.
        /// </summary>
        private int port;

        /// <summary>
        /// Set from the UseHostRepository option, and lets SaveInConnection skip the host-required
        /// check.
        /// </summary>
        private bool UseHostRepository { get; set; }

        public void OptionChanged(string optionName, object option)
        {
            switch(optionName) {
                case "CredentialConnectionID": {
                    if (option is CredentialSourceMode credentialConnectionIdOption) {
                        // Every widget in the size group is enabled only for InstanceCredential;
                        // any other credential source disables them all.
                        foreach (var widget in grpCredentialConnectionID.Widgets) {
                            widget.Sensitive = credentialConnectionIdOption == CredentialSourceMode.InstanceCredential;
                        }
                    }
                    break;
                }
                case "UseHostRepository": {
                    if (option is bool useHostRepositoryOption) {
                        this.UseHostRepository = useHostRepositoryOption;
                        // With a host repository, the host box and its browse button are disabled,
                        // which also makes SaveInConnection store an empty host.
                        this.txtHost.Sensitive = !useHostRepositoryOption;
                        this.butHost.Sensitive = !useHostRepositoryOption;
                    }
                    break;
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // An empty host blocks saving only when adding a new connection without a host
            // repository. Edits of existing connections may still save an empty host.
            if (ConnectionEditMode == ConnectionEditMode.Add && string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // Blanks each disabled credential field in the form itself first. The values copied
            // into the connection below are then empty for any field the credential source
            // disabled.
            txtDomain.Text = this.txtDomain.Sensitive ? this.txtDomain.Text : string.Empty;
            txtUsername.Text = this.txtUsername.Sensitive ? this.txtUsername.Text : string.Empty;
            txtPassword.Password = this.txtPassword.Sensitive ? this.txtPassword.Password : string.Empty;
            txtVNCPassword.Password = this.txtVNCPassword.Sensitive ? this.txtVNCPassword.Password : string.Empty;

            connectionToSave.VNC.Host = this.txtHost.Sensitive ? this.txtHost.Text : string.Empty;
            // Taken from the port field, not from the button label.
            connectionToSave.VNC.Port = port;
            connectionToSave.VNC.Password = this.txtVNCPassword.Password;
            connectionToSave.VNC.MsUser = txtUsername.Text;
            connectionToSave.VNC.MsDomain = txtDomain.Text;
            connectionToSave.VNC.MsPassword = txtPassword.Password;

            connectionToSave.VNC.Scaled = chkScaled.Active;
            connectionToSave.VNC.ViewOnly = chkViewOnly.Active;
            connectionToSave.VNC.DisableClipboard = chkDisableClipboard.Active;
            connectionToSave.VNC.EmulateThreeButton = chkEmulateThreeButton.Active;
            connectionToSave.VNC.SwapMouseButtons = chkSwapMouseButtons.Active;
            connectionToSave.VNC.TrackMouseMovement = chkTrackMouseMovement.Active;

            connectionToSave.VNC.CustomCompressionLevel = sbCustomCompressionLevel.ValueAsInt;
            connectionToSave.VNC.JPEGCompressionLevel = sbJPEGCompressionLevel.ValueAsInt;

            connectionToSave.VNC.ProxyHost = txtProxy.Text;
            
            // Column 1 of each combo model holds the enum value. With no active row, the matching
            // connection setting keeps its previous value. The same iterator variable is reused
            // for every combo.
            if (cbColorDepth.GetActiveIter(out var iter)) {
                connectionToSave.VNC.ScreenColorDepth = (VNCColorDepth) cbColorDepth.Model.GetValue(iter, 1);
            }

            if (cbMouseCursor.GetActiveIter(out iter)) {
                connectionToSave.VNC.MouseCursorMode = (VNCCursorMode) cbMouseCursor.Model.GetValue(iter, 1);
            }

            if (cbPreferredEncoding.GetActiveIter(out iter)) {
                connectionToSave.VNC.PreferredEncoding = (VNCEncoding) cbPreferredEncoding.Model.GetValue(iter, 1);
            }

            if (cbKeyboard.GetActiveIter(out iter)) {
                // The keyboard hook is stored on the connection itself, not in its VNC settings.
                connectionToSave.KeyboardHook = (KeyboardHook) cbKeyboard.Model.GetValue(iter, 1);
            }

            if (cbAlt.GetActiveIter(out iter)) {
                var x = cbAlt.Model.GetValue(iter, 1);
                connectionToSave.VNC.AltKeySymbol = (VNCKeySymbol) x;
            }
            
            if (cbControl.GetActiveIter(out iter)) {
                connectionToSave.VNC.CtrlKeySymbol = (VNCKeySymbol) cbControl.Model.GetValue(iter, 1);
            }
            
            if (cbShift.GetActiveIter(out iter)) {
                connectionToSave.VNC.ShiftKeySymbol = (VNCKeySymbol) cbShift.Model.GetValue(iter, 1);
            }

            return true;
        }

        private void BrowseHosts(object sender, EventArgs args)
        {
            var host = UIService.SelectHost(Engine);
            
            // An empty or null selection leaves the current host text unchanged.
            if (!string.IsNullOrEmpty(host)) {
                txtHost.Text = host;
            }
        }
        
        private void LoadSettings(Connection connection)
        {
            // Each combo is filled with localized values, and the row matching the stored setting
            // is selected. The Alt, Control and Shift combos draw their entries from
            // availableVNCKeys.
            cbColorDepth.PopulateLocalized(value => value == connection.VNC.ScreenColorDepth);
            cbMouseCursor.PopulateLocalized(value => value == connection.VNC.MouseCursorMode);
            cbPreferredEncoding.PopulateLocalized(value => value == connection.VNC.PreferredEncoding);
            cbKeyboard.PopulateLocalized(value => value == Connection.KeyboardHook, new[] { KeyboardHook.Client });
            cbAlt.PopulateLocalizedFromList(availableVNCKeys, value => value == connection.VNC.AltKeySymbol, new[] { VNCKeySymbol.SuperL });
            cbControl.PopulateLocalizedFromList(availableVNCKeys, value => value == connection.VNC.CtrlKeySymbol, new[] { VNCKeySymbol.SuperL });
            cbShift.PopulateLocalizedFromList(availableVNCKeys, value => value == connection.VNC.ShiftKeySymbol, new[] { VNCKeySymbol.SuperL });
            
            txtHost.Text = connection.VNC.Host;

            // Only a non-default port replaces the button label; for 5900 the label from the
            // builder stays as it is. Example: port 5901 shows "5901".
            if (connection.VNC.Port != DEFAULT_PORT) {
                this.btnPort.Label = $"{connection.VNC.Port}";
            }

            port = connection.VNC.Port;

            this.txtVNCPassword.Password = connection.VNC.Password;
            this.txtUsername.Text = connection.VNC.MsUser;
            this.txtDomain.Text = connection.VNC.MsDomain;
            this.txtPassword.Password = connection.VNC.MsPassword;

            this.chkScaled.Active = connection.VNC.Scaled;
            this.chkViewOnly.Active = connection.VNC.ViewOnly;
            this.chkDisableClipboard.Active = connection.VNC.DisableClipboard;
            this.chkEmulateThreeButton.Active = connection.VNC.EmulateThreeButton;
            this.chkSwapMouseButtons.Active = connection.VNC.SwapMouseButtons;
            this.chkTrackMouseMovement.Active = connection.VNC.TrackMouseMovement;

            this.sbCustomCompressionLevel.Value = connection.VNC.CustomCompressionLevel;
            this.sbJPEGCompressionLevel.Value = connection.VNC.JPEGCompressionLevel;

            this.txtProxy.Text = connection.VNC.ProxyHost;
        }

        private void PortGenerator(object sender, EventArgs args)
        {
            // A result of -1 means no port was produced, so the current port is kept. The label
            // then shows the number, or the localized default text when the port is 5900.
            var generatedPort = UIService.GeneratePort(Engine, new[] { port });
            port = generatedPort == -1 ? port : generatedPort;
            btnPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture) : port.ToString();
        }

        private void SelectPort(object sender, EventArgs args)
        {
            var portChoice = new PortSelectionWindow(DEFAULT_PORT, port);
            // Looked up before the dialog runs so both result branches can use it.
            var defaultPortText = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);

            var result = portChoice.Run();

            // -10 and -3 match Gtk's ResponseType.Apply and ResponseType.Accept. Any other
            // response leaves both the port and the label unchanged.
            if (result == -10) { // Port Selected
                port = portChoice.Port;
                btnPort.Label = port == DEFAULT_PORT ? defaultPortText : port.ToString();
            } else if (result == -3) { // Default port
                port = portChoice.DefaultPort;
                btnPort.Label = defaultPortText;
            }

            // Disposed only after Port and DefaultPort have been read from the window.
            portChoice.Dispose();
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // Generates the account password with the connection's complexity rule. An empty or
            // null result keeps the current value.
            var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }
        
        private void ShowPasswordGeneratorVNC(object sender, EventArgs args)
        {
            // The VNC password generator runs without a complexity rule. An empty or null result
            // keeps the current VNC password.
            var password = UIManager.ShowPasswordGenerator(Engine, true);
            txtVNCPassword.Password = !string.IsNullOrEmpty(password) ? password : txtVNCPassword.Password;
        }

        private void OnHostChanged(object sender, EventArgs args)
        {
            // Broadcasts each host edit under the name "Host" so other option-aware views can
            // react to it.
            OptionChangeManager.SignalChanges(this, nameof(Connection.VNC.Host), txtHost.Text);
        }
    }
}
