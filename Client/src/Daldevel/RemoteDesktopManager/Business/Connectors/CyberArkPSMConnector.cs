/*
 * Opens a session through a CyberArk PSM jump server by building a temporary RDP connection.
 * Connect checks the license, then looks up and prepares the jump connection named by the entry.
 * It creates the RDP connection either blank or from the jump's template, copies identity and
 * checkout settings from the original entry, takes credentials from one of three sources, and sets
 * an alternate shell that names the target account, host and component. The connection is opened
 * through ActionManager, and ProcessConnectionResult gives the result a fresh ID while keeping a
 * link to the original entry.
 */
using Client;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Reflection;
using Client.Interfaces;
using Daldevel.Licensing.Enums;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor), false)]
    public class CyberArkPSMConnector : BaseCoreConnector
    {

        public CyberArkPSMConnector(ConnectionEngine engine) : base(engine)
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null)
                return null;

            // Without a CyberArk license, the attempt is logged against the connection and aborted
            // with null.
            if (!RegistrationManager.IsLicensed(this.Engine, Product.CyberArk, true))
            {
                LogManager.LogInvalidLicense(this.Engine, connection, Product.CyberArk);
                return null;
            }
            
            Connection cyberarkConnection = this.Engine.FindConnection(connection.CyberArkPSM.CyberArkJumpConnectionID);
            
            if (cyberarkConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindTheCyberArkPSMServerPleaseCheckYourSettings);
                return null;
            }
            
            // Prepare runs the jump connection through the pre-open steps with a forced credential
            // dialog; if it returns null, the whole open is aborted.
            cyberarkConnection = ConnectionManager.Prepare(this.Engine,
                                                        cyberarkConnection,
                                                        isPing: true,
                                                        runMacro: true,
                                                        allowConnectionLog: false,
                                                        launchVault: true,
                                                        forceCredentialDialogDisplay: true,
                                                        forceHostPrompt: false,
                                                        CredentialResolveMode.Password,
                                                        null,
                                                        null,
                                                        null,
                                                        false);
            if (cyberarkConnection == null)
                return null;
            
            Connection newConnection;
            
            // Without a template ID, a plain RDP connection is created; with one, a missing
            // template is reported and the open is aborted.
            if (string.IsNullOrEmpty(cyberarkConnection.CyberArkPSM.TemplateID))
            {
                newConnection = ConnectionManager.CreateConnectionInstance(this.Engine, ConnectionType.RDPConfigured, false, true);
            }
            else
            {
                newConnection = TemplateManager.CreateFromTemplate(this.Engine, cyberarkConnection.CyberArkPSM.TemplateID, true, ConnectionType.RDPConfigured);
            
                if (newConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                    return null;
                }
            }
            
            // The temporary connection reuses the original entry's ID, group and checkout rules,
            // is named after the original host, and points at the PSM server, so the real target
            // is reached only through the alternate shell set below.
            newConnection.ID = connection.ID;
            newConnection.Group = connection.Group;
            newConnection.Security.CheckOutCommentMode = connection.Security.CheckOutCommentMode;
            newConnection.Security.AllowOffline = connection.Security.AllowOffline;
            newConnection.Security.CheckOutMode = connection.Security.CheckOutMode;
            newConnection.Name = connection.Host;
            newConnection.Host = cyberarkConnection.CyberArkPSM.CyberArkServer;
            
            // Credentials come from exactly one source: the AAM credential connection when its ID
            // is set; otherwise the user's account settings, if enabled and not disabled by
            // policy; otherwise the jump connection's own host credentials.
            if (string.IsNullOrEmpty(cyberarkConnection.CyberArkPSM.CyberArkAAMConnectionID))
            {
                if (cyberarkConnection.CyberArkPSM.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var settings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.CyberArkPSMServerSaveLocation);
                    // If the stored username or password is empty, the account settings dialog is
                    // shown, and a false result from it aborts the open.
                    if (string.IsNullOrEmpty(settings.CyberArkPSMServerUsername) || string.IsNullOrEmpty(settings.CyberArkPSMServerPassword))
                    {
                        if (!UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.CyberArkPSM))
                        {
                            return null;
                        }
                    }
                    
                    newConnection.HostUserName = settings.CyberArkPSMServerUsername;
                    newConnection.HostDomain = settings.CyberArkPSMServerDomain;
                    newConnection.HostPassword = settings.CyberArkPSMServerPassword;
                }
                else
                {
                    newConnection.HostUserName = cyberarkConnection.HostUserName;
                    newConnection.HostDomain = cyberarkConnection.HostDomain;
                    string hostPassword = StringUtils.NullToEmpty(cyberarkConnection.HostPassword);
                    
                    // With AlwaysAskPassword, the stored password is replaced by the one typed at
                    // a prompt; an empty or null answer aborts.
                    if (cyberarkConnection.CyberArkPSM.AlwaysAskPassword)
                    {
                        hostPassword = UIService.ShowLoginPassword(BusinessResources.ConnectionType_CyberArkJump, ImageResources.GetSvgLargeImage(SvgNames.CyberArkJump), null, null, true);
                        if (string.IsNullOrEmpty(hostPassword))
                        {
                            return null;
                        }
                    }
                
                    newConnection.HostPassword = hostPassword;
                }
            }
            else
            {
                var connection1 = this.Engine.FindConnection(cyberarkConnection.CyberArkPSM.CyberArkAAMConnectionID);
                
                if (connection1 == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                    return null;
                }
                
                // The resolver for the AAM connection's credential type must run successfully
                // before its user name, password and domain are copied; a null resolver, a false
                // result or an exception each abort with null.
                var resolver = CredentialTypeManager.GetResolver(this.Engine, connection1.Credentials);
                
                if (resolver == null)
                {
                    LogManager.LogDebug("CredentialResolver was null.");
                    return null;
                }
                
                try
                {
                    if (!resolver.Execute(this.Engine, connection1))
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // A user cancellation is not logged; any other exception goes to the debug
                    // log.
                    if (!(ex is UserCancelConnectionException))
                        LogManager.LogDebug(ex);
                    return null;
                }
                
                newConnection.HostUserName = resolver.UserName;
                newConnection.HostPassword = resolver.Password;
                newConnection.HostDomain = resolver.Domain;
            }
            
            // Account, host and component come from the original entry, not the jump connection;
            // for example, account "admin", host "srv01" and component "PSM-RDP" give "psm /u
            // admin /a srv01 /c PSM-RDP".
            newConnection.AlternateShell = $"psm /u {connection.CyberArkPSM.PrivilegedAccount} /a {connection.CyberArkPSM.Host} /c {connection.CyberArkPSM.Component}";
            
            LogManager.LogDebug("CyberArk PSM Connection alternateshell: " + newConnection.AlternateShell);

            return ProcessConnectionResult(ActionManager.OpenConnection(null, newConnection, new OpenConnectionParameter(openConnectionMode)), connection.ID.ToString());
        }

        private ConnectionResult ProcessConnectionResult(ConnectionResult connectionResult, string originalConnectionId)
        {
            if(connectionResult == null)
                return null;
            
            // The result gets its own ID because the temporary connection shares the original's
            // ID, and OriginalConnectionID keeps the link back to the entry that was opened.
            connectionResult.NewID();
            connectionResult.OriginalConnectionID = originalConnectionId;
            
            return connectionResult;
        }
    }
}
