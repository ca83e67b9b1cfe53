/*
 * Edits the credential part of a data entry connection. The constructor wraps the builder's
 * password widget in a PasswordEntry with a strength meter, then LoadSettings copies the stored
 * Url, user name, domain, password and two flags into the widgets. SaveInConnection copies them
 * back, unless the Credential type is no longer in the entry's type list, in which case it blanks
 * the credential values instead of reading the widgets. The handlers open the password generator,
 * the website and two dialogs. On OK, those dialogs write equivalent URLs or browser and HTML
 * element settings straight into Connection.DataEntry, outside SaveInConnection.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryCredentialConnectionTypeDescriptor))]
    public class CredentialDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Website address: saved as DataEntry.Url and also read live by OnVisitWebsite and
        /// OnAdvancedSettings, so unsaved edits are used there.
        /// </summary>
        [Builder.Object] private readonly Entry txtWebsite;
        
        [Builder.Object] private readonly Entry txtUsername;
        
        [Builder.Object] private readonly Entry txtDomain;
        
        /// <summary>
        /// Bound to DataEntry.EnableWebBrowserExtension.
        /// </summary>
        [Builder.Object] private readonly CheckButton chkEnableBrowserExtensionLink;
        
        /// <summary>
        /// Bound to DataEntry.PasswordForAdministrator.
        /// </summary>
        [Builder.Object] private readonly CheckButton chkAvailableAdmin;
        
        /// <summary>
        /// These three buttons are re-enabled in SetViewOnly.
        /// </summary>
        [Builder.Object] private readonly Button butNavigate;
        
        [Builder.Object] private readonly Button butEquivalentUrl;
        
        [Builder.Object] private readonly Button butAdvancedSettings;
        
        /// <summary>
        /// Built in the constructor rather than injected, so it is only usable after that point.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        
        public CredentialDataEntrySettingsView(Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode)
            : base(connection, connectionEditMode)
        {
            var butPasswordVisibility = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            // Wraps the builder's txtPassword widget and pairs it with the builder's visibility
            // button.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection,
            };
            
            // The strength widget is bound to txtPassword, and no reference to it is kept in a
            // field.
            var _ = new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
            // Must run after txtPassword is assigned, because LoadSettings writes
            // txtPassword.Password.
            LoadSettings();
        }

        /// <summary>
        /// Always returns true and writes into connectionToSave, not into the view's own
        /// Connection.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // FirstOrDefault yields null when no type info has DataEntryConnectionType.Credential.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Credential) ==
                null)
            {
                // Credential has been deleted from the type list, so clear the values
                connectionToSave.DataEntry.UserName = string.Empty;
                connectionToSave.DataEntry.Domain = string.Empty;
                connectionToSave.DataEntry.Password = string.Empty;
                // The extension flag is reset to true, not false. Url and PasswordForAdministrator
                // keep their stored values in this branch.
                connectionToSave.DataEntry.EnableWebBrowserExtension = true;
                connectionToSave.DataEntry.PasswordHtmlElementName = string.Empty;
                connectionToSave.DataEntry.UsernameHtmlElementName = string.Empty;
                return true;
            }
            
            // The Credential type is present, so every widget value is copied over the stored one,
            // including empty text.
            connectionToSave.DataEntry.Url = txtWebsite.Text;
            connectionToSave.DataEntry.UserName = txtUsername.Text;
            connectionToSave.DataEntry.Domain = txtDomain.Text;
            connectionToSave.DataEntry.Password = txtPassword.Password;
            connectionToSave.DataEntry.EnableWebBrowserExtension = chkEnableBrowserExtensionLink.Active;
            connectionToSave.DataEntry.PasswordForAdministrator = chkAvailableAdmin.Active;
            return true;
        }
        
        
        /// <summary>
        /// Runs the base view-only setup, then re-enables the three dialog and navigation buttons;
        /// the dialogs themselves receive IsViewMode.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            butNavigate.Sensitive = true;
            butEquivalentUrl.Sensitive = true;
            butAdvancedSettings.Sensitive = true;
        }
        
        /// <summary>
        /// Reads from Connection, the connection the view was built with.
        /// </summary>
        private void LoadSettings()
        {
            txtWebsite.Text = Connection.DataEntry.Url;
            txtUsername.Text = Connection.DataEntry.UserName;
            txtDomain.Text = Connection.DataEntry.Domain;
            txtPassword.Password = Connection.DataEntry.Password;
            chkEnableBrowserExtensionLink.Active = Connection.DataEntry.EnableWebBrowserExtension;
            chkAvailableAdmin.Active = Connection.DataEntry.PasswordForAdministrator;
        }

        void OnPasswordGenerator(object sender, EventArgs args)
        {
            var password = Daldevel.RemoteDesktopManager.Managers.UIManager.ShowPasswordGenerator();
            // A null or empty generator result leaves the current password unchanged.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        void OnVisitWebsite(object sender, EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Kernel.WebBrowserService.OpenBrowser(txtWebsite.Text);
        }

        void OnEquivalentUrls(object sender, EventArgs args)
        {
            // The dialog starts from the stored items and is told whether the view is read-only.
            var window = new Client.Windows.EquivalentUrlsWindow(Connection.DataEntry.EquivalentUrlItems, IsViewMode);
            // Items are replaced only when the dialog returns Ok; any other response discards its
            // changes.
            if (window.Run() == (int)ResponseType.Ok)
            {
                Connection.DataEntry.EquivalentUrlItems = window.EquivalentUrlItems;
            }

            // Disposed on every response, after its items have been read.
            window.Dispose();
        }

        void OnAdvancedSettings(object sender, EventArgs args)
        {
            // A true PrivateSession flag is shown as PrivateSessionMode.PrivateSession; otherwise
            // the stored PrivateSessionMode is used.
            var window = new Client.Windows.WebAdvancedSettingsWindow(txtWebsite.Text, Connection, IsViewMode)
            {
                CustomControlItems = null,
                WebBrowser = Connection.DataEntry.BrowserApplication,
                PrivateSessionMode = Connection.DataEntry.PrivateSession ? Daldevel.RemoteDesktopManager.WebPrivateSessionMode.PrivateSession : Connection.DataEntry.PrivateSessionMode,
                Username = Connection.DataEntry.UsernameHtmlElementName,
                Domain = Connection.DataEntry.DomainHtmlElementName,
                Password = Connection.DataEntry.PasswordHtmlElementName,
                Submit = Connection.DataEntry.SubmitHtmlElementName
            };

            if (window.Run() == (int)ResponseType.Ok)
            {
                Connection.DataEntry.BrowserApplication = window.WebBrowser;
                Connection.DataEntry.PrivateSessionMode = window.PrivateSessionMode;
                Connection.DataEntry.UsernameHtmlElementName = window.Username;
                Connection.DataEntry.DomainHtmlElementName = window.Domain;
                Connection.DataEntry.PasswordHtmlElementName = window.Password;
                Connection.DataEntry.SubmitHtmlElementName = window.Submit;
                // PrivateSessionMode now holds the choice, so the older flag is cleared to keep it
                // from overriding the mode on the next load.
                Connection.DataEntry.PrivateSession = false; // Reset the deprecated value
            }
            
            window.Dispose();
        }
    }
}
