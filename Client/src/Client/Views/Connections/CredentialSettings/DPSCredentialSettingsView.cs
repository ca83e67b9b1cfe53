/*
 * Edits the password-server credential settings of a connection in a GTK form whose widgets are
 * bound from a builder definition. The constructor fills the controls from the connection's
 * credentials. SaveInConnection validates them and writes them back. The repository and credential
 * browse handlers each build a temporary data source through SetupDataSource to query the server.
 * In practice the repository browse comes first, since it stores the repository id that the
 * credential browse requires. The credential browse in turn stores the entry id that saving under
 * the Password method requires. Check and combo changes call SetControlStates to enable or show
 * the controls that match the chosen method and certificate mode.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Utils;
using System.Security.Cryptography.X509Certificates;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Registers this view as the editor for connections described by the DPS credential resolver
    /// type descriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DPSCredentialResolverConnectionTypeDescriptor))]
    public class DPSCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Constants

        /// <summary>
        /// Index of the model column that holds each combo row's enum value; all four Current*
        /// properties read and cast the value from this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Fields

        [Builder.ObjectAttribute] private readonly Label lblUserName;
        [Builder.ObjectAttribute] private readonly CheckButton chkUseMyAccount;
        [Builder.ObjectAttribute] private readonly Entry txtUsername;

        [Builder.ObjectAttribute] private readonly Entry txtServer;
        [Builder.ObjectAttribute] private readonly Entry txtVault;

        [Builder.ObjectAttribute] private readonly Frame frameDefault;
        [Builder.ObjectAttribute] private readonly Frame frameNameFiltering;

        [Builder.ObjectAttribute] private readonly Button butBrowseCredentials;

        [Builder.ObjectAttribute] private readonly Entry txtCredential;
        [Builder.ObjectAttribute] private readonly Entry txtDPSFilter;

        [Builder.ObjectAttribute] private readonly ComboBox cbDPSMethod;

        [Builder.ObjectAttribute] private readonly ComboBox cbNameFilteringMode;

        [Builder.ObjectAttribute] private readonly ComboBox cbNameFilteringCaseSensitive;

        // Certificate authentication.
        [Builder.ObjectAttribute] private readonly Label lblClientCertificateAuthenticationMode;
        [Builder.ObjectAttribute] private readonly Label lblCertificateThumbprint;

        [Builder.ObjectAttribute] private readonly Button butBrowseCertificate;

        [Builder.ObjectAttribute] private readonly Entry txtCertificateThumbprint;

        [Builder.ObjectAttribute] private readonly ComboBox cbCertificateMode;

        /// <summary>
        /// Id of the repository picked in OnBrowseVault or loaded from the connection, kept apart
        /// from the displayed name; OnBrowseCredentials refuses to run while it is empty.
        /// </summary>
        private string repositoryId;
        /// <summary>
        /// Id of the credential entry chosen in OnBrowseCredentials or loaded from the connection;
        /// SaveInConnection rejects the Password method while it is null or empty.
        /// </summary>
        private string selectedConnectionId;

        #endregion

        public DPSCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/DPSCredentialSettingsView.cs")
        {
            this.LoadSettings(connection);
        }

        /// <summary>
        /// Reads the method from the active row's value column; with no active row it falls back to
        /// Password, so validation, saving and control states then all treat the form as the
        /// Password method.
        /// </summary>
        private DPSMethod CurrentDPSMethod
        {
            get
            {
                if (!cbDPSMethod.GetActiveIter(out var value))
                    return DPSMethod.Password;

                return (DPSMethod)cbDPSMethod.Model.GetValue(value, COMBOBOX_COLUMN_VALUE);
            }
        }
        
        /// <summary>
        /// Same pattern as CurrentDPSMethod, falling back to Contains when no row is active.
        /// </summary>
        private DpsNameFilteringMode CurrentNameFilteringMode
        {
            get
            {
                if (!cbNameFilteringMode.GetActiveIter(out var value))
                    return DpsNameFilteringMode.Contains;

                return (DpsNameFilteringMode)cbNameFilteringMode.Model.GetValue(value, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Falls back to Default when no row is active.
        /// </summary>
        private DefaultBoolean CurrentNameFilteringCaseSensitive
        {
            get
            {
                if (!cbNameFilteringCaseSensitive.GetActiveIter(out var value))
                    return DefaultBoolean.Default;

                return (DefaultBoolean)cbNameFilteringCaseSensitive.Model.GetValue(value, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Falls back to UsernamePassword when no row is active, which hides the thumbprint
        /// controls in SetControlStates and clears the thumbprint on save.
        /// </summary>
        private ClientCertificateAuthentication CurrentCertificateMode
        {
            get
            {
                if (!cbCertificateMode.GetActiveIter(out var value))
                    return ClientCertificateAuthentication.UsernamePassword;

                return (ClientCertificateAuthentication)cbCertificateMode.Model.GetValue(value, COMBOBOX_COLUMN_VALUE);
            }
        }

        /// <summary>
        /// Returns false after showing an error, leaving connectionToSave untouched, in four cases:
        /// the server URL is empty, the repository name is empty, the Password method has no
        /// credential id, or the NameFiltering method has an empty filter. The repository id itself
        /// is not checked here.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (string.IsNullOrEmpty(txtServer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtVault.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheRepositoryIsRequired);
                return false;
            }

            var method = this.CurrentDPSMethod;
            if (method == DPSMethod.Password && string.IsNullOrEmpty(this.selectedConnectionId))
            {
                UIManager.ShowErrorMessage(MsgResources.CredentialIsRequired);
                return false;
            }

            if (method == DPSMethod.NameFiltering && string.IsNullOrEmpty(this.txtDPSFilter.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.ANameMustBeEnteredForTheNameFilteringMethod);
                return false;
            }

            connectionToSave.Credentials.DPSServer = this.txtServer.Text;
            connectionToSave.Credentials.DPSUsername = this.txtUsername.Text;
            connectionToSave.Credentials.DPSRepositoryName = this.txtVault.Text;
            connectionToSave.Credentials.DPSRepositoryID = this.repositoryId;
            // My Account settings are stored as on only when the box is checked, enabled and not
            // disabled by policy.
            connectionToSave.Credentials.DPSUseMyAccountSettings = this.chkUseMyAccount.Active && this.chkUseMyAccount.Sensitive && !PolicyManager.Policy.DisableMyAccountSettings;
            // Credential id and name are kept only for the Password method and saved empty
            // otherwise, so switching methods drops a previously chosen entry.
            connectionToSave.Credentials.DPSCredentialId = method == DPSMethod.Password ? this.selectedConnectionId : string.Empty;
            connectionToSave.Credentials.DPSCredentialName = method == DPSMethod.Password ? this.txtCredential.Text : string.Empty;

            var certMode = this.CurrentCertificateMode;
            connectionToSave.Credentials.DPSClientCertificateAuthentication = certMode;
            // The thumbprint is kept only in CertificateThumbprint mode and saved empty in any
            // other mode.
            connectionToSave.Credentials.DPSClientCertificateThumbprint = certMode == ClientCertificateAuthentication.CertificateThumbprint
                ? this.txtCertificateThumbprint.Text
                : string.Empty;

            connectionToSave.Credentials.DPSMethod = method;
            // Filter text, mode and case setting are kept for NameFiltering only; other methods
            // reset them to empty, Contains and Default.
            connectionToSave.Credentials.DPSFilter = method == DPSMethod.NameFiltering ? this.txtDPSFilter.Text : string.Empty;
            connectionToSave.Credentials.DPSNameFilteringMode = method == DPSMethod.NameFiltering ? this.CurrentNameFilteringMode : DpsNameFilteringMode.Contains;
            connectionToSave.Credentials.DPSNameFilteringCaseSensitive = method == DPSMethod.NameFiltering ? this.CurrentNameFilteringCaseSensitive : DefaultBoolean.Default;

            return true;
        }
        
        /// <summary>
        /// Copies the stored credentials into the controls and fills the combos, each selecting the
        /// row whose value equals the stored setting. The My Account box starts unchecked when
        /// policy disables My Account settings, even if the connection has it enabled.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            txtServer.Text = connection.Credentials.DPSServer;
            
            chkUseMyAccount.Active = connection.Credentials.DPSUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            txtUsername.Text = connection.Credentials.DPSUsername;

            txtVault.Text = connection.Credentials.DPSRepositoryName;
            repositoryId = connection.Credentials.DPSRepositoryID;

            this.txtCredential.Text = connection.Credentials.DPSCredentialName;
            this.selectedConnectionId = connection.Credentials.DPSCredentialId;

            WidgetUtils.PopulateLocalized<ClientCertificateAuthentication>(cbCertificateMode, value => value == connection.Credentials.DPSClientCertificateAuthentication);
            txtCertificateThumbprint.Text = connection.Credentials.DPSClientCertificateThumbprint;

            WidgetUtils.PopulateLocalized<DPSMethod>(cbDPSMethod, value => value == connection.Credentials.DPSMethod);
            txtDPSFilter.Text = connection.Credentials.DPSFilter;
            
            WidgetUtils.PopulateLocalized(cbNameFilteringMode, value => value == connection.Credentials.DPSNameFilteringMode, new[] { DpsNameFilteringMode.StartsWith}, new Dictionary<DpsNameFilteringMode, string>
            {
                { DpsNameFilteringMode.Contains, BusinessResources.DpsNameFilteringMode_Contains }
            });
            
            WidgetUtils.PopulateLocalized(cbNameFilteringCaseSensitive, value => value == connection.Credentials.DPSNameFilteringCaseSensitive, new[] { DefaultBoolean.False}, new Dictionary<DefaultBoolean, string>
            {
                { DefaultBoolean.Default, BusinessResources.DefaultBoolean_False }
            });
        }

        /// <summary>
        /// Derives visibility and sensitivity from the current check and combo values. For example,
        /// choosing NameFiltering disables the credential entry and its browse button, hides the
        /// default frame and shows the name-filtering frame. The username field and its label are
        /// disabled while My Account is checked.
        /// </summary>
        private void SetControlStates()
        {
            this.chkUseMyAccount.Visible = !PolicyManager.Policy.DisableMyAccountSettings;

            this.txtUsername.Sensitive = !this.chkUseMyAccount.Active;
            this.lblUserName.Sensitive = this.txtUsername.Sensitive;

            var method = this.CurrentDPSMethod;

            this.txtCredential.Sensitive = method == DPSMethod.Password;
            this.butBrowseCredentials.Sensitive = method == DPSMethod.Password;

            // Show/Hide Certificate UI Elements.
            var certificateMode = this.CurrentCertificateMode;
            this.lblCertificateThumbprint.Visible = certificateMode == ClientCertificateAuthentication.CertificateThumbprint;
            this.txtCertificateThumbprint.Visible = certificateMode == ClientCertificateAuthentication.CertificateThumbprint;
            this.butBrowseCertificate.Visible = certificateMode == ClientCertificateAuthentication.CertificateThumbprint;

            // Show/Hide Name Filtering elements
            this.frameNameFiltering.Visible = method == DPSMethod.NameFiltering;

            this.frameDefault.Visible = method == DPSMethod.Password;
        }

        /// <summary>
        /// Setup a DPS datasource.
        /// </summary>
        /// <param name="saveCertificate">Flag specifying if the certificate info should be saved in the DPS datasource.</param>
        /// <returns>The new RDMSConnectionDataSource.</returns>
        private RDMSConnectionDataSource SetupDataSource(bool saveCertificate = false)
        {
            // Returns null in two cases, and both callers then stop without further messages: the
            // user cancels the My Account dialog, or no username is available while My Account is
            // unchecked. Certificate fields are copied only when saveCertificate is true; both
            // browse handlers pass true.
            RDMSConnectionDataSource ds = new RDMSConnectionDataSource
                                          {
                                              Server = this.txtServer.Text, 
                                              IsDynamicInstance = true
                                          };
            string username;
            if (this.chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // The My Account dialog opens only when both the stored username and password are
                // empty; a stored username alone, or a password alone, skips it.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.DPSUsername) && string.IsNullOrEmpty(DataSourceManager.UserSettings.DPSPassword))
                {
                    // Need to fill in user settings.
                    var myAccount = UIService.ShowMyAccountSettings(MyAccountSettingsType.PasswordServer, Engine);
                    if (!myAccount)
                    {
                        return null;
                    }
                }

                username = DataSourceManager.UserSettings.DPSUsername;
            }
            else
            {
                username = this.txtUsername.Text;
            }

            // With My Account checked, an empty username passes this check and is set on the data
            // source as is.
            if (string.IsNullOrEmpty(username) && !this.chkUseMyAccount.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return null;
            }

            ds.UserName = username;

            // For certificate.
            if (saveCertificate)
            {
                ds.ClientCertificateAuthentication = this.CurrentCertificateMode;
                ds.ClientCertificateThumbprint = this.txtCertificateThumbprint.Text;
            }

            return ds;
        }

        #region Events

        /// <summary>
        /// Needs the server URL plus both the repository name and id, so a repository must have
        /// been chosen through OnBrowseVault or loaded from the connection.
        /// </summary>
        private void OnBrowseCredentials(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtServer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return;
            }

            if (string.IsNullOrEmpty(this.txtVault.Text) || string.IsNullOrEmpty(this.repositoryId))
            {
                UIManager.ShowErrorMessage(MsgResources.TheRepositoryIsRequired);
                return;
            }

            var ds = this.SetupDataSource(true);
            if (ds == null)
            {
                return;
            }

            try
            {
                // If the repository id is not a valid GUID, no window opens and no message is
                // shown.
                if (Guid.TryParse(repositoryId, out Guid id))
                {
                    var win = new SelectDPSCredentialEntryWindow(ds, id);
                    try
                    {
                        // Only an OK response replaces the displayed name and the stored id; any
                        // other response keeps the previous selection.
                        if (win.Run() == (int)ResponseType.Ok)
                        {
                            this.txtCredential.Text = win.SelectedEntry.Name;
                            this.selectedConnectionId = win.SelectedEntry.Id.ToString();
                        }
                    }
                    finally
                    {
                        // Disposal also happens if Run throws, as in the certificate browser below.
                        win.Dispose();
                    }
                }
            }
            catch (Exception ex1)
            {
                // A user cancel ends quietly; other failures are logged and shown as the
                // connection error text followed by the exception message after a blank line.
                if (ex1.IsException<UserCancelConnectionException>())
                {
                    return;
                }

                LogManager.LogDebug(ex1, false, true);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex1.Message);
            }
        }

        private void OnBrowseCertificate(object sender, System.EventArgs args)
        {
            // Lists certificates from the current user's personal store; only OK copies the chosen
            // thumbprint into the field, and the window is disposed whether Run returns or throws.
            var win = new SelectCertificateThumbprintWindow(StoreName.My, StoreLocation.CurrentUser, true);
            try
            {
                if (win.Run() == (int)ResponseType.Ok)
                {
                    this.txtCertificateThumbprint.Text = win.Thumbprint;
                }
            }
            finally
            {
                win.Dispose();
            }
        }

        private void OnBrowseVault(object sender, EventArgs args)
        {
            // Unlike the other server checks in this view, whitespace-only text is rejected here
            // too.
            if (string.IsNullOrWhiteSpace(txtServer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return;                
            }

            var ds = this.SetupDataSource(true);
            if (ds == null)
            {
                return;
            }

            try
            {
                // A null repository means nothing was selected, and the current name and id stay
                // as they were.
                var repo = ds.SelectRepository(true);
                if (repo == null)
                {
                    return;
                }

                this.txtVault.Text = repo.Name;
                // Stores the id next to the name so OnBrowseCredentials and SaveInConnection work
                // with the same repository.
                this.repositoryId = repo.IDString;
            }
            catch (Exception ex1)
            {
                if (ex1.IsException<UserCancelConnectionException>())
                {
                    return;
                }

                LogManager.LogDebug(ex1, false, true);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex1.Message);
            }
        }

        /// <summary>
        /// This handler and the others below only refresh control states after their widget
        /// changes.
        /// </summary>
        private void OnUseMyCredentials(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnAlwaysAskPassword(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnUseWindowsAuthentication(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnDPSMethodChanged(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnCertificateModeChanged(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion
    }
    
}
