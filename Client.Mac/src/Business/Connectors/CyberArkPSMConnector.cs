/*
 * Opens a session through a CyberArk PSM jump server by building a new connection from a template
 * and launching it in place of the entry. Connect first checks the license, then finds and
 * prepares the jump entry named in the entry's CyberArkPSM settings, and creates the launched
 * connection from that jump entry's template. Credentials for the PSM server come from one of
 * three sources: the user's My Account settings, the jump entry itself, or an AAM credential entry
 * resolved at connect time. The launch result is then tagged with the original entry's ID through
 * PrepareConnectionResult.
 */
using System;
using System.Diagnostics;

using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor))]
    public class CyberArkPSMConnector : BaseConnector
    {
        public CyberArkPSMConnector()
        {
        }

        #region Override

        public override Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // The license gate comes first. Without a Site-or-better registration, the user gets a
            // message with a help action, the attempt is logged as an invalid CyberArk license,
            // and nothing opens.
            if (!Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsSiteOrBetter(RegistrationManager.Serial))
            {
                Kernel.UIService.ShowMessageWithAction(UIResources.FrmCyberArkInvalidLicense_WizardTitle, MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense, UIResources.butHelp, (sender, e) => System.Diagnostics.Process.Start("http://docs.example/rdm_manual.aspx#cyberark_integration"));
                LogManager.LogInvalidLicense(connection, ProductLicense.ProductTypes.CyberArk);

                return null;
            }

            if (connection == null)
            {
                return null;
            }

            //we make sure all references are loaded
            var prepareJump = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.CyberArkPSM.CyberArkJumpConnectionID);

            // The jump entry is looked up by the ID stored on the entry being opened. If it is
            // missing, a settings message is shown and the connect ends.
            if (prepareJump == null)
            {
                MessageBox.Show(MsgResources.UnableToFindTheCyberArkPSMServerPleaseCheckYourSettings);
                return null;
            }

            prepareJump = ConnectionManager.Prepare(prepareJump);
            // A null from Prepare ends the attempt without showing a message here.
            if (prepareJump == null)
            {
                return null;
            }

            // The template ID is read from the prepared jump entry, not from the entry being
            // opened, so every entry using this jump server shares its template.
            Connection cyberArk = TemplateManager.CreateFromTemplate(prepareJump.CyberArkPSM.TemplateID, true);

            if (cyberArk == null)
            {
                MessageBox.Show(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                return null;
            }

            // ID, group and check-out settings are copied from the original entry, so the launched
            // session carries that entry's identity and rules. The entry's Host becomes the
            // display Name, while the real Host is the PSM server.
            cyberArk.ID = connection.ID;
            cyberArk.Group = connection.Group;
            cyberArk.Security.CheckOutCommentMode = connection.Security.CheckOutCommentMode;
            cyberArk.Security.AllowOffline = connection.Security.AllowOffline;
            cyberArk.Security.CheckOutMode = connection.Security.CheckOutMode;
            cyberArk.Name = connection.Host;
            cyberArk.Host = prepareJump.CyberArkPSM.CyberArkServer;
            // An empty AAM connection ID means credentials come from My Account settings or the
            // jump entry. Any other value means they are fetched through that AAM entry's
            // credential resolver.
            if (String.IsNullOrEmpty(prepareJump.CyberArkPSM.CyberArkAAMConnectionID))
            {
                // Use My Account settings
                if (prepareJump.CyberArkPSM.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    // A dialog is shown when either the username or the password is missing from
                    // user settings, and cancelling it ends the connect. Afterwards the values are
                    // read from UserSettings, so the dialog's input only counts if it lands there.
                    if (String.IsNullOrEmpty(DataSourceManager.UserSettings.CyberArkPSMServerUsername) || String.IsNullOrEmpty(DataSourceManager.UserSettings.CyberArkPSMServerPassword))
                    {
                        var dlg = new CyberArkPSMServerMyAccountSettingsViewController();
                        try
                        {
                            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                            {
                                return null;
                            }
                        }
                        finally
                        {
                            // Release sits in finally, so the dialog is released on the cancel
                            // return as well as on success.
                            dlg.Release();
                        }
                    }

                    cyberArk.HostUserName = DataSourceManager.UserSettings.CyberArkPSMServerUsername;
                    cyberArk.HostDomain = DataSourceManager.UserSettings.CyberArkPSMServerDomain;
                    cyberArk.HostPassword = DataSourceManager.UserSettings.CyberArkPSMServerPassword;
                }
                else
                {
                    // This branch runs when the jump entry does not use My Account settings or
                    // policy disables them. In that case the jump entry's own host credentials are
                    // used.
                    cyberArk.HostUserName = prepareJump.HostUserName;
                    cyberArk.HostDomain = prepareJump.HostDomain;
                    cyberArk.HostPassword = prepareJump.HostPassword;
                }
            }
            else
            {
                Connection cyberArkAAMServer = EngineCurrencyManager.DataSourceEngine.FindConnection(prepareJump.CyberArkPSM.CyberArkAAMConnectionID);
                if (cyberArkAAMServer == null)
                {
                    // The AAM entry ID is set but no entry with that ID exists, so the connect
                    // cannot continue.
                    MessageBox.Show(MsgResources.TheAAMCredentialIsRequired);
                    return null;
                }

                CredentialResolver aam = CredentialTypeManager.GetResolver(cyberArkAAMServer.Credentials);
                if (aam == null)
                {
                    LogManager.LogDebug("Unable to find the CyberArk AAM Credential resolver", DebugLevel.Error);
                    return null;
                }

                try
                {
                    // A false result from Execute ends the attempt silently. On success, the
                    // resolved values are read from the resolver's UserName, Password and Domain
                    // below.
                    if (!aam.Execute(cyberArkAAMServer, null, CredentialRepositoryDestination.This, EngineCurrencyManager.DataSourceEngine))
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // A user cancellation is not logged, but any other exception is. Both return
                    // null.
                    if (!(ex is UserCancelConnectionException))
                    {
                        LogManager.LogDebug(ex);
                    }

                    return null;
                }

                cyberArk.HostUserName = aam.UserName;
                cyberArk.HostPassword = aam.Password;
                cyberArk.HostDomain = aam.Domain;
            }

            // The initial program is built from the original entry's PSM fields. For example,
            // PrivilegedAccount "admin", Host "srv01" and Component "PSM-RDP" give
            // "admin@srv01;PSM-RDP".
            cyberArk.AlternateShell = String.Format("{0}@{1};{2}", connection.CyberArkPSM.PrivilegedAccount, connection.CyberArkPSM.Host, connection.CyberArkPSM.Component);
            LogManager.LogDebug("CyberArk initial program :" + cyberArk.AlternateShell, DebugLevel.Debug);
            return PrepareConnectionResult(ActionManager.OpenConnection(cyberArk, openConnectionMode), connection.ID.ToString());
        }

        /// <summary>
        /// A null result passes through unchanged. Otherwise the result gets a fresh ID from NewID
        /// and records the original entry's ID, so the opened session can be linked back to the
        /// entry the user chose rather than to the template-built copy.
        /// </summary>
        private ConnectionResult PrepareConnectionResult(ConnectionResult result, string originalConnectionID)
        {
            if (result == null)
            {
                return null;
            }

            result.NewID();
            result.OriginalConnectionID = originalConnectionID;

            return result;
        }
        #endregion
    }
}
