/*
 * Edits the credentials part of a data entry: website, user name, domain, password and two flags.
 * The constructor builds the password entry, hands it to the strength meter, and only then calls
 * LoadSettings, which writes into that entry. SaveInConnection copies the widgets back, or blanks
 * the credential fields when the entry has no Credentials type. The equivalent-URL and
 * advanced-settings handlers write their results straight into this.Connection when their modal
 * window returns Ok, separately from the form fields copied at save time.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Views.Controls;
using Client.Windows;

namespace Client.Views.Connections.DataEntrySettings
{

    [EditorForTypeDescriptor(typeof(DataEntryCredentialConnectionTypeDescriptor))]
    public class CredentialDataEntrySettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Entry txtWebsite;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly CheckButton chkEnableBrowserExtensionLink;
        [Builder.Object] private readonly CheckButton chkAvailableAdmin;
        [Builder.Object] private readonly Button butNavigate;
        [Builder.Object] private readonly Button butEquivalentUrl;
        [Builder.Object] private readonly Button butAdvancedSettings;

        /// <summary>
        /// Filled by the builder, but it has no password source until the constructor links it to
        /// txtPassword.
        /// </summary>
        [Builder.Object] private readonly PasswordStrength txtPasswordStrength;

        /// <summary>
        /// Not bound by the builder; the constructor wraps the raw builder object in a
        /// PasswordEntry.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        public CredentialDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The wrapper instance is not kept; the same builder widget is fetched again as a
            // Button and passed to the password entry.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.Connection };
            // Must follow the creation of txtPassword, since the meter is given that exact entry.
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // No type info of kind Credentials means the entry no longer carries credentials. The
            // stored values are then cleared, the browser extension flag is reset to true, and
            // true is returned. Url and PasswordForAdministrator keep their old values.
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Credentials) == null)
            {
                connectionToSave.DataEntry.UserName = string.Empty;
                connectionToSave.DataEntry.Domain = string.Empty;
                connectionToSave.DataEntry.Password = string.Empty;
                connectionToSave.DataEntry.EnableWebBrowserExtension = true;
                connectionToSave.DataEntry.PasswordHtmlElementName = string.Empty;
                connectionToSave.DataEntry.UsernameHtmlElementName = string.Empty;
                return true;
            }

            // HTML element names, private session and equivalent URLs are not copied here; the
            // event handlers below have already written them to this.Connection.
            connectionToSave.DataEntry.Url = this.txtWebsite.Text;
            connectionToSave.DataEntry.UserName = this.txtUsername.Text;
            connectionToSave.DataEntry.Domain = this.txtDomain.Text;
            connectionToSave.DataEntry.Password = this.txtPassword.Password;
            connectionToSave.DataEntry.EnableWebBrowserExtension = this.chkEnableBrowserExtensionLink.Active;
            connectionToSave.DataEntry.PasswordForAdministrator = this.chkAvailableAdmin.Active;

            return true;
        }
        
        /// <summary>
        /// The base view-only handling runs first. These three buttons are then made sensitive
        /// again, so they stay usable; the windows they open receive IsViewMode.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            this.butNavigate.Sensitive = true;
            this.butEquivalentUrl.Sensitive = true;
            this.butAdvancedSettings.Sensitive = true;
        }

        private void LoadSettings()
        {
            this.txtWebsite.Text = this.Connection.DataEntry.Url;
            this.txtUsername.Text = this.Connection.DataEntry.UserName;
            this.txtDomain.Text = this.Connection.DataEntry.Domain;
            this.txtPassword.Password = this.Connection.DataEntry.Password;
            this.chkEnableBrowserExtensionLink.Active = this.Connection.DataEntry.EnableWebBrowserExtension;
            this.chkAvailableAdmin.Active = this.Connection.DataEntry.PasswordForAdministrator;
        }

        #region Events


        /// <summary>
        /// The generator is given the password complexity that the connection's security settings
        /// point to.
        /// </summary>
        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var newPassword = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.Connection.Security.PasswordComplexityId));
            // A null or empty result keeps the current password text.
            if (!string.IsNullOrEmpty(newPassword))
            {
                this.txtPassword.Password = newPassword;
            }
            else
            {
                this.txtPassword.Password = this.txtPassword.Password;
            }
        }

        /// <summary>
        /// Opens whatever is typed in the website field, which may not yet be saved in Url.
        /// </summary>
        private void OnVisitWebsite(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(this.txtWebsite.Text);
        }

        private void OnEquivalentUrls(object sender, EventArgs args)
        {
            var wnd = new EquivalentUrlsWindow(this.Connection.DataEntry.EquivalentUrlItems, this.IsViewMode);
            if (wnd.Run() == (int)ResponseType.Ok)
            {
                this.Connection.DataEntry.EquivalentUrlItems = wnd.EquivalentUrlItems;
            }
            wnd.Dispose();
        }

        private void OnAdvancedSettings(object sender, EventArgs args)
        {
            // The window shows Enabled when the PrivateSession flag is set, else the default mode.
            var wnd = new WebAdvancedSettingsWindow(this.txtWebsite.Text, this.Connection, this.IsViewMode)
            {
                CustomControlItems = null,
                WebBrowser = this.Connection.DataEntry.BrowserApplication,
                PrivateSessionMode = this.Connection.DataEntry.PrivateSession ? WebPrivateSessionMode.Enabled : WebPrivateSessionMode.Default,
                Username = this.Connection.DataEntry.UsernameHtmlElementName,
                Domain = this.Connection.DataEntry.DomainHtmlElementName,
                Password = this.Connection.DataEntry.PasswordHtmlElementName,
                Submit = this.Connection.DataEntry.SubmitHtmlElementName,
            };

            // Any response other than Ok leaves every advanced setting on the entry as it was.
            if (wnd.Run() == (int)ResponseType.Ok)
            {
                this.Connection.DataEntry.BrowserApplication = wnd.WebBrowser;
                this.Connection.DataEntry.UsernameHtmlElementName = wnd.Username;
                this.Connection.DataEntry.DomainHtmlElementName = wnd.Domain;
                this.Connection.DataEntry.PasswordHtmlElementName = wnd.Password;
                this.Connection.DataEntry.SubmitHtmlElementName = wnd.Submit;
                // The entry keeps the private session as its flag: set when Enabled is chosen.
                this.Connection.DataEntry.PrivateSession = wnd.PrivateSessionMode == WebPrivateSessionMode.Enabled;
            }

            wnd.Dispose();
        }
       
        #endregion
    }
}
