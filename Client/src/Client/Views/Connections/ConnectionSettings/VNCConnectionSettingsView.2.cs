/*
 * Edits the VNC section of a Connection, plus its keyboard hook, through GTK widgets loaded from a
 * builder. The constructor wraps the two password entries, caches every VNCKeySymbol value, and
 * calls LoadSettings, which fills the combos and copies the stored values into the widgets and
 * into the port field. The port is kept in a field rather than an entry: PortGenerator and
 * SelectPort change it and relabel btnPort. OptionChanged enables or disables the credential and
 * host widgets, OnHostChanged reports host edits through OptionChangeManager, and SaveInConnection
 * checks the host on new connections, then writes every value back, blanking those from disabled
 * widgets.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;
using VNCCursorMode = Daldevel.Hub.Interoperability.Common.VNCCursorMode;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(VNCConnectionTypeDescriptor))]
    public class VNCConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// When the port equals this value, btnPort shows its localized default label instead of a
        /// number.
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
        [Builder.Object] private readonly ComboBox cbWindows;
        [Builder.Object] private readonly ComboBox cbCommand;
        [Builder.Object] private readonly SpinButton sbCustomCompressionLevel;
        [Builder.Object] private readonly SpinButton sbJPEGCompressionLevel;
        /// <summary>
        /// Used as a list of credential widgets whose enabled state is switched together in
        /// OptionChanged.
        /// </summary>
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;
        private readonly PasswordEntry txtVNCPassword;
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Every defined VNCKeySymbol value; the same list fills the Alt, Control, Shift and
        /// Windows combos.
        /// </summary>
        private readonly VNCKeySymbol[] availableVNCKeys;
        /// <summary>
        /// The port that is saved; LoadSettings copies it from the connection, and SaveInConnection
        /// stores it unchanged.
        /// </summary>
        private int port;

        public VNCConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassword"));
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butShowPassword") as Button) { TouchConnection = Connection };
            // The VNC password has its own show button; the strength entry below tracks only
            // txtPassword.
            this.txtVNCPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtVNCPassword"), Builder.GetObject("butShowPasswordVNC") as Button) { TouchConnection = Connection };
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);//make instance so Strength Entry Can't be Garbage collected
            // Must be filled before LoadSettings, which passes it to the modifier combos.
            this.availableVNCKeys = (VNCKeySymbol[])Enum.GetValues(typeof(VNCKeySymbol));
            LoadSettings(connection);
        }

        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID":
                    if (option is CredentialSourceMode credentialSourceMode)
                    {
                        foreach (var widget in grpCredentialConnectionID.Widgets)
                        {
                            // Only the Self credential source enables the grouped widgets; any
                            // other mode disables every widget in the group.
                            widget.Sensitive = credentialSourceMode is CredentialSourceMode.Self;
                        }
                    }

                    break;
                // Callers must signal the exact name "UseHostRepository"; disabling the host entry
                // and browse button makes SaveInConnection store an empty host.
                case nameof(UseHostRepository):
                    if (option is bool useCredential)
                    {
                        UseHostRepository = useCredential;
                        this.txtHost.Sensitive = !useCredential;
                        this.butHost.Sensitive = !useCredential;
                    }
                    break;
            }
        }

        private bool UseHostRepository { get; set; }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A host is required only when creating a connection without the host repository; on
            // failure nothing in connectionToSave is changed and false is returned.
            if (ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(this.txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }
            // Blanks are written into the disabled widgets themselves first, so the copies into
            // connectionToSave below pick up the blanked values; these lines must stay ahead of
            // those copies.
            txtDomain.Text = txtDomain.Sensitive ? txtDomain.Text : string.Empty;
            txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
            txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
            txtVNCPassword.Password = txtVNCPassword.Sensitive ? txtVNCPassword.Password : string.Empty;
            // A disabled host entry saves an empty host even though the entry may still show text.
            connectionToSave.VNC.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
            // The port comes from the field, not from the button label.
            connectionToSave.VNC.Port = port;
            connectionToSave.VNC.Password = txtVNCPassword.Password;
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

            // Column 1 of each combo model holds the enum value; a combo with no selection leaves
            // its property unchanged, and the same iter variable is reused for each one.
            if (cbColorDepth.GetActiveIter(out var iter))
            {
                connectionToSave.VNC.ScreenColorDepth = (VNCColorDepth)cbColorDepth.Model.GetValue(iter, 1);
            }
            if (cbMouseCursor.GetActiveIter(out iter))
            {
                connectionToSave.VNC.MouseCursorMode = (VNCCursorMode)cbMouseCursor.Model.GetValue(iter, 1);
            }
            if (cbPreferredEncoding.GetActiveIter(out iter))
            {
                connectionToSave.VNC.PreferredEncoding = (VNCEncoding)cbPreferredEncoding.Model.GetValue(iter, 1);
            }
            if (cbKeyboard.GetActiveIter(out iter))
            {
                // The keyboard hook belongs to the Connection itself, not to its VNC section.
                connectionToSave.KeyboardHook = (KeyboardHook)cbKeyboard.Model.GetValue(iter, 1);
            }
            if (cbAlt.GetActiveIter(out iter))
            {
                var val = this.cbAlt.Model.GetValue(iter, 1);
                connectionToSave.VNC.AltKeySymbol = (VNCKeySymbol)val;
            }
            if (cbControl.GetActiveIter(out iter))
            {
                connectionToSave.VNC.CtrlKeySymbol = (VNCKeySymbol)cbControl.Model.GetValue(iter, 1);
            }
            if (cbShift.GetActiveIter(out iter))
            {
                connectionToSave.VNC.ShiftKeySymbol = (VNCKeySymbol)cbShift.Model.GetValue(iter, 1);
            }
            if (cbWindows.GetActiveIter(out iter))
            {
                connectionToSave.VNC.WindowskeySymbol = (VNCKeySymbol)cbWindows.Model.GetValue(iter, 1);
            }
            return true;
        }

        #region Private Methods
        private void BrowseHosts(object sender, EventArgs args)
        {
            // A null or empty result from the host picker leaves the current host text unchanged.
            var host = UIService.SelectHost();
            if (!string.IsNullOrEmpty(host))
            {
                txtHost.Text = host;
            }
        }

        private void LoadSettings(Connection connection)
        {
            // Each call fills a combo with localized values, and the predicate selects the entry
            // equal to the stored value.
            WidgetUtils.PopulateLocalized<VNCColorDepth>(cbColorDepth,
                value => value == connection.VNC.ScreenColorDepth);
            WidgetUtils.PopulateLocalized<VNCCursorMode>(cbMouseCursor,
                value => value == connection.VNC.MouseCursorMode);
            WidgetUtils.PopulateLocalized<VNCEncoding>(cbPreferredEncoding,
                value => value == connection.VNC.PreferredEncoding);
            WidgetUtils.PopulateLocalized(cbKeyboard, value => value == Connection.KeyboardHook, new[] { KeyboardHook.OnTheLocalComputer });
            // The four modifier combos share one key list and differ only in which stored symbol
            // they select.
            WidgetUtils.PopulateLocalizedFromList(cbAlt, availableVNCKeys,
                value => value == connection.VNC.AltKeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbControl, availableVNCKeys,
                value => value == connection.VNC.CtrlKeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbShift, availableVNCKeys,
                value => value == connection.VNC.ShiftKeySymbol);
            WidgetUtils.PopulateLocalizedFromList(cbWindows, availableVNCKeys,
                value => value == connection.VNC.WindowskeySymbol);

            this.txtHost.Text = connection.VNC.Host;
            // At the default port the button keeps the label it was loaded with; any other port is
            // shown as a number, e.g. 5901 shows "5901".
            if (connection.VNC.Port != DEFAULT_PORT)
            {
                this.btnPort.Label = connection.VNC.Port.ToString();
            }
            // The field is set even at the default port, so saving without changes keeps 5900.
            this.port = connection.VNC.Port;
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
            // The current port is passed in an array; a result of -1 keeps it, e.g. a stored 5901
            // stays 5901 and its label stays "5901".
            var port = UIService.GeneratePort(new[] { this.port });

            this.port = port == -1 ? this.port : port;
            // The default port takes the translation keyed by the button's name; any other value
            // is shown as its number.
            this.btnPort.Label = this.port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture) : this.port.ToString();
        }
        private void SelectPort(object sender, EventArgs args)
        {
            // The dialog starts with both the default and the current port.
            var window = new PortSelectionWindow(DEFAULT_PORT, port);
            // The default label is looked up once, before the dialog runs, so both branches below
            // can use it.
            var defaultPortLabel = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);
            var result = window.Run();
            // Apply takes the chosen port, and Accept resets to the dialog's default; any other
            // response leaves the port and label unchanged.
            if (result == (int)ResponseType.Apply)
            {
                port = window.Port;
                this.btnPort.Label = port == DEFAULT_PORT ? defaultPortLabel : port.ToString();
            }
            else if (result == (int) ResponseType.Accept)
            {
                port = window.DefaultPort;
                this.btnPort.Label = defaultPortLabel;
            }
            // The dialog is disposed after whichever response is returned.
            window.Dispose();
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // Same rule as for the VNC password: an empty generator result keeps the existing
            // password.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }

        private void ShowPasswordGeneratorVNC(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // Fills the VNC password entry, not the account password, and keeps it when the
            // generator returns nothing.
            this.txtVNCPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtVNCPassword.Password;
        }

        private void OnHostChanged(object sender, EventArgs args)
        {
            // Each host edit is signalled under the option name "Host", with this view as the
            // source and the current text as the value.
            OptionChangeManager.SignalChanges(this, "Host", this.txtHost.Text);
        }
        #endregion
    }
}
