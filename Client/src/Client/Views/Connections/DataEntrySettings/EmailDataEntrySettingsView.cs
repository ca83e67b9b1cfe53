/*
 * Edits an email account's general, POP3, IMAP and SMTP settings by copying values between the
 * connection's DataEntry and widgets bound from the Gtk builder. The constructor wraps the three
 * password widgets and then calls LoadSettings, which fills every widget and authentication combo
 * from the stored connection; SaveInConnection later copies the widgets back into whichever
 * connection it is given. Ports are not typed into entries: each protocol's port lives in an int
 * field that the select and generate handlers update through a ref parameter, and the port
 * button's label only displays that value. OnSMTPToggle keeps the SMTP credential widgets enabled
 * only while authentication is required and not shared with the incoming account.
 */
using System;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryEmailAccountConnectionTypeDescriptor))]
    public class EmailDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// A port of 0 means no explicit port: LoadSettings leaves the button's builder label in
        /// place, and the select and generate paths show the localized default text instead of a
        /// number.
        /// </summary>
        private const int DEFAULT_PORT = 0;


        [UI] private readonly Entry txtName = null;
        [UI] private readonly Entry txtEmail = null;
        [UI] private readonly CheckButton chkUseSMIME = null;

        // POP 3 settings

        [UI] private readonly Entry txtHostPOP3 = null;
        [UI] private readonly Button butPortPOP3 = null;
        [UI] private readonly Button butPortGeneratorPOP3 = null;
        [UI] private readonly Entry txtUsernamePOP3 = null;
        [UI] private readonly CheckButton chkSSLPOP3 = null;

        [UI] private readonly ComboBox cbAuthenticationPOP3 = null;
        /// <summary>
        /// Column 1 of this store holds the EmailAuthenticationType value that SaveInConnection
        /// reads back from the active row.
        /// </summary>
        [UI] private readonly ListStore storeAuthenticationPOP3 = null;

        /// <summary>
        /// Not builder-bound, so it has no [UI] attribute; the constructor creates it from the raw
        /// builder object.
        /// </summary>
        private readonly PasswordEntry txtPasswordPOP3;


        // IMAP settings

        [UI] private readonly Entry txtHostIMAP = null;
        [UI] private readonly Button butPortIMAP = null;
        [UI] private readonly Button butPortGeneratorIMAP = null;
        [UI] private readonly Entry txtUsernameIMAP = null;
        [UI] private readonly CheckButton chkSSLIMAP = null;

        [UI] private readonly ComboBox cbAuthenticationIMAP = null;
        [UI] private readonly ListStore storeAuthenticationIMAP = null;

        private readonly PasswordEntry txtPasswordIMAP;


        // SMTP settings

        [UI] private readonly Entry txtHostSMTP = null;
        [UI] private readonly Button butPortSMTP = null;
        [UI] private readonly Button butPortGeneratorSMTP = null;
        [UI] private readonly CheckButton chkRequiresAuthenticationSMTP = null;
        [UI] private readonly CheckButton chkUseSameAsIncomingSTMP = null;
        [UI] private readonly Entry txtUsernameSMTP = null;
        [UI] private readonly CheckButton chkSSLSMTP = null;

        [UI] private readonly ComboBox cbAuthenticationSMTP = null;
        [UI] private readonly ListStore storeAuthenticationSMTP = null;

        /// <summary>
        /// Every widget in this size group has its sensitivity set at once by OnSMTPToggle.
        /// </summary>
        [UI] private readonly SizeGroup sgCredentialsSMTP = null;

        private readonly PasswordEntry txtPasswordSMTP;


        /// <summary>
        /// These fields, not the button labels, are the port values that SaveInConnection writes;
        /// the handlers change them by reference.
        /// </summary>
        private int portPOP3;
        private int portIMAP;
        private int portSMTP;

        public EmailDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            var passwordVisibilityPOP3 = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityPOP3"));
            var passwordVisibilityIMAP = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilityIMAP"));
            var passwordVisibilitySMTP = new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibilitySMTP"));

            // Each PasswordEntry pairs the raw password widget with its visibility button from the
            // builder and is given the edited connection.
            this.txtPasswordPOP3 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPasswordPOP3"), this.Builder.GetObject("butVisibilityPOP3") as Button) {TouchConnection = this.Connection};
            this.txtPasswordIMAP = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPasswordIMAP"), this.Builder.GetObject("butVisibilityIMAP") as Button) {TouchConnection = this.Connection};
            this.txtPasswordSMTP = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPasswordSMTP"), this.Builder.GetObject("butVisibilitySMTP") as Button) {TouchConnection = this.Connection};

            // Must run after the three PasswordEntry fields are assigned, because LoadSettings
            // writes their Password property.
            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // When the connection has no EmailAccount type info, nothing is written and the save
            // still reports success.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(t => t.DataEntryConnectionType == DataEntryConnectionType.EmailAccount) == null)
            {
                return true;
            }

            // General Settings
            connectionToSave.DataEntry.EmailYourName = this.txtName.Text;
            connectionToSave.DataEntry.Email = this.txtEmail.Text;
            connectionToSave.DataEntry.EmailSMIME = this.chkUseSMIME.Active;

            // POP 3 Settings
            connectionToSave.DataEntry.EmailPOP3HostName = this.txtHostPOP3.Text;
            connectionToSave.DataEntry.EmailPOP3Port = this.portPOP3;
            connectionToSave.DataEntry.EmailPOP3UserName = this.txtUsernamePOP3.Text;
            connectionToSave.DataEntry.EmailPOP3Password = this.txtPasswordPOP3.Password;
            connectionToSave.DataEntry.EmailPOP3SSL = this.chkSSLPOP3.Active;
            // Returning false here stops the save partway: the general and POP3 values above have
            // already been written to connectionToSave, while the IMAP and SMTP values are not.
            if (this.cbAuthenticationPOP3.GetActiveIter(out TreeIter iterPOP3) == false)
            {
                return false;
            }
            // The active row's column 1 is cast back to the enum; the same read is repeated for
            // IMAP and SMTP.
            connectionToSave.DataEntry.EmailPOP3Authentication = (EmailAuthenticationType)this.storeAuthenticationPOP3.GetValue(iterPOP3, 1);


            // IMAP Settings
            connectionToSave.DataEntry.EmailIMAPHostName = this.txtHostIMAP.Text;
            connectionToSave.DataEntry.EmailIMAPPort = this.portIMAP;
            connectionToSave.DataEntry.EmailIMAPUserName = this.txtUsernameIMAP.Text;
            connectionToSave.DataEntry.EmailIMAPPassword = this.txtPasswordIMAP.Password;
            connectionToSave.DataEntry.EmailIMAPSSL = this.chkSSLIMAP.Active;
            if (this.cbAuthenticationIMAP.GetActiveIter(out TreeIter iterIMAP) == false)
            {
                return false;
            }
            connectionToSave.DataEntry.EmailIMAPAuthentication = (EmailAuthenticationType)this.storeAuthenticationIMAP.GetValue(iterIMAP, 1);


            // SMTP Settings
            connectionToSave.DataEntry.EmailSMTPHostName = this.txtHostSMTP.Text;
            connectionToSave.DataEntry.EmailSMTPPort = this.portSMTP;
            connectionToSave.DataEntry.EmailSMTPRequiresAuthentication = this.chkRequiresAuthenticationSMTP.Active ;
            connectionToSave.DataEntry.EmailSMTPUseSamesAsIncoming = this.chkUseSameAsIncomingSTMP.Active;
            connectionToSave.DataEntry.EmailSMTPUserName = this.txtUsernameSMTP.Text;
            connectionToSave.DataEntry.EmailSMTPPassword = this.txtPasswordSMTP.Password;
            connectionToSave.DataEntry.EmailSMTPSSL = this.chkSSLSMTP.Active;
            if (this.cbAuthenticationSMTP.GetActiveIter(out TreeIter iterSMTP) == false)
            {
                return false;
            }
            connectionToSave.DataEntry.EmailSMTPAuthentication = (EmailAuthenticationType)this.storeAuthenticationSMTP.GetValue(iterSMTP, 1);

            return true;
        }

        private void LoadSettings()
        {
            this.txtName.Text = this.Connection.DataEntry.EmailYourName;
            this.txtEmail.Text = this.Connection.DataEntry.Email;
            this.chkUseSMIME.Active = this.Connection.DataEntry.EmailSMIME;

            // POP 3 Settings
            this.txtHostPOP3.Text = this.Connection.DataEntry.EmailPOP3HostName;
            this.portPOP3 = this.Connection.DataEntry.EmailPOP3Port;
            // A stored port of 995 sets the label to "995"; a stored 0 keeps the default label
            // from the builder.
            if (this.portPOP3 != DEFAULT_PORT)
            {
                this.butPortPOP3.Label = this.Connection.DataEntry.EmailPOP3Port.ToString();
            }
            this.txtUsernamePOP3.Text = this.Connection.DataEntry.EmailPOP3UserName;
            this.txtPasswordPOP3.Password = this.Connection.DataEntry.EmailPOP3Password;
            this.chkSSLPOP3.Active = this.Connection.DataEntry.EmailPOP3SSL;
            // The predicate is true only for the stored POP3 authentication type, tying the
            // combo's choice to the saved value.
            WidgetUtils.PopulateLocalized<EmailAuthenticationType>(cbAuthenticationPOP3, value => value == this.Connection.DataEntry.EmailPOP3Authentication);

            // IMAP Settings
            this.txtHostIMAP.Text = this.Connection.DataEntry.EmailIMAPHostName;
            this.portIMAP = this.Connection.DataEntry.EmailIMAPPort;
            if (this.portIMAP != DEFAULT_PORT)
            {
                this.butPortIMAP.Label = this.Connection.DataEntry.EmailIMAPPort.ToString();
            }
            this.txtUsernameIMAP.Text = this.Connection.DataEntry.EmailIMAPUserName;
            this.txtPasswordIMAP.Password = this.Connection.DataEntry.EmailIMAPPassword;
            this.chkSSLIMAP.Active = this.Connection.DataEntry.EmailIMAPSSL;
            WidgetUtils.PopulateLocalized<EmailAuthenticationType>(cbAuthenticationIMAP, value => value == this.Connection.DataEntry.EmailIMAPAuthentication);

            // SMTP Settings
            this.txtHostSMTP.Text = this.Connection.DataEntry.EmailSMTPHostName;
            this.portSMTP = this.Connection.DataEntry.EmailSMTPPort;
            if (this.portSMTP != DEFAULT_PORT)
            {
                this.butPortSMTP.Label = this.Connection.DataEntry.EmailSMTPPort.ToString();
            }
            this.chkRequiresAuthenticationSMTP.Active = this.Connection.DataEntry.EmailSMTPRequiresAuthentication;
            this.chkUseSameAsIncomingSTMP.Active = this.Connection.DataEntry.EmailSMTPUseSamesAsIncoming;
            this.txtUsernameSMTP.Text = this.Connection.DataEntry.EmailSMTPUserName;
            this.txtPasswordSMTP.Password = this.Connection.DataEntry.EmailSMTPPassword;
            this.chkSSLSMTP.Active = this.Connection.DataEntry.EmailSMTPSSL;
            WidgetUtils.PopulateLocalized<EmailAuthenticationType>(cbAuthenticationSMTP, value => value == this.Connection.DataEntry.EmailSMTPAuthentication);
        }

        /// <summary>
        /// Opens the port dialog seeded with the default 0 and the current port, then writes the
        /// result through the ref parameter into whichever port field the caller passed. Apply
        /// stores the chosen port, and a chosen 0 shows the localized default text; Accept resets
        /// the port to the dialog's DefaultPort and shows the default text. Any other response
        /// leaves both the port and the label unchanged, and the dialog is disposed in every case.
        /// </summary>
        private void SelectPort(Button button, ref int port)
        {
            PortSelectionWindow portSelectionWindow = new PortSelectionWindow(DEFAULT_PORT, port);
            // The button's widget name is the translation key for its default label, so each
            // protocol's button gets its own text.
            string defaultPortStr = LocalizationManager.Source.GetTranslationWithNull(button.Name, LocalizationManager.UICulture);
            switch (portSelectionWindow.Run())
            {
                case (int)ResponseType.Apply:
                    port = portSelectionWindow.Port;
                    button.Label = port == DEFAULT_PORT ? defaultPortStr : port.ToString();
                    break;

                case (int)ResponseType.Accept:
                    port = portSelectionWindow.DefaultPort;
                    button.Label = defaultPortStr;
                    break;
            }

            portSelectionWindow.Dispose();
        }

        private void GeneratePort(Button button, ref int port)
        {
            // A result of -1 means no port was produced, so the field keeps its previous value;
            // for example, a current 0 stays 0 and the label goes back to the default text.
            int retPort = UIManager.GeneratePort(port);
            port = retPort == -1 ? port : retPort;
            button.Label = port == DEFAULT_PORT
                ? LocalizationManager.Source.GetTranslationWithNull(button.Name, LocalizationManager.UICulture)
                : port.ToString();
        }


        /// <summary>
        /// With authentication required and "same as incoming" unchecked, the credential widgets
        /// are enabled; if authentication is not required, "same as incoming" and all credentials
        /// are disabled whatever the second box holds.
        /// </summary>
        private void OnSMTPToggle(object sender, EventArgs args)
        {
            this.chkUseSameAsIncomingSTMP.Sensitive = this.chkRequiresAuthenticationSMTP.Active;

            this.sgCredentialsSMTP.Widgets.ForEach(widget =>
            {
                widget.Sensitive = (this.chkRequiresAuthenticationSMTP.Active && !this.chkUseSameAsIncomingSTMP.Active);
            });
        }

        /// <summary>
        /// Passing the field by ref lets SelectPort update this protocol's port directly; the other
        /// five handlers follow the same pattern.
        /// </summary>
        private void OnSelectPortPOP3(object sender, EventArgs args)
        {
            SelectPort(this.butPortPOP3, ref this.portPOP3);
        }

        private void OnSelectPortIMAP(object sender, EventArgs args)
        {
            SelectPort(this.butPortIMAP, ref this.portIMAP);
        }

        private void OnSelectPortSMTP(object sender, EventArgs args)
        {
            SelectPort(this.butPortSMTP, ref this.portSMTP);
        }

        /// <summary>
        /// Generated ports go into the same field and button as those chosen through the dialog, so
        /// the later of the two actions is the one saved.
        /// </summary>
        private void OnPortGeneratorPOP3(object sender, EventArgs args)
        {
            GeneratePort(this.butPortPOP3, ref this.portPOP3);
        }

        private void OnPortGeneratorIMAP(object sender, EventArgs args)
        {
            GeneratePort(this.butPortIMAP, ref this.portIMAP);
        }

        private void OnPortGeneratorSMTP(object sender, EventArgs args)
        {
            GeneratePort(this.butPortSMTP, ref this.portSMTP);
        }
    }
}
