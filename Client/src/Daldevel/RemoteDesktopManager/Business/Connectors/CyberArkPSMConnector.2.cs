/*
 * Opens a privileged session through a temporary RDP connection to a PSM server that a separate
 * jump connection describes. After a license check it finds and prepares the jump connection, then
 * builds the RDP connection from a template or from defaults. It copies identity and check-out
 * settings from the requested connection. Server credentials come from the user's account
 * settings, from the jump connection, or from a credential resolver on a referenced AAM
 * connection. The PSM target goes in the alternate shell, and the opened result is re-identified
 * to point back at the requested connection.
 */
using System;
using System.Reflection;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor), false)] 
[ConnectorForConnectionTypeDescriptor(typeof(CyberArkPSMConnectionTypeDescriptor), true)] 
public class CyberArkPSMConnector : BaseConnector
{
    public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
    {
        if (connection == null) return null;
        var engine = EngineCurrencyManager.EngineOrDefault(connection);

        // An unlicensed engine is only logged; no message box is shown here.
        if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.CyberArkPSM, true, engine))
        {
            LogManager.LogInvalidLicense(connection, ProductLicense.ProductTypes.CyberArkPSM);
            return null;
        }

        var cyberArkJumpConnection = engine.DefaultEngine.FindConnection(connection.CyberArkPSM.CyberArkJumpConnectionID);
        if (cyberArkJumpConnection == null)
        {
            UIManager.ShowErrorMessage(MsgResources.UnableToFindTheCyberArkPSMServerPleaseCheckYourSettings);
            return null;
        }

        // The prepared instance is what later steps read. A null result ends the attempt without a
        // message.
        cyberArkJumpConnection = ConnectionManager.Prepare(cyberArkJumpConnection, true, true, false, true, true, false, CredentialResolveMode.Auto, null, null, null, false);

        if (cyberArkJumpConnection == null) return null;

        Connection localConnection;
        if (string.IsNullOrEmpty(cyberArkJumpConnection.CyberArkPSM.TemplateID))
        {
            localConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true, engine);
        }
        else
        {
            localConnection = TemplateManager.CreateFromTemplate(cyberArkJumpConnection.CyberArkPSM.TemplateID, true, ConnectionType.RDPConfigured, engine);

            if (localConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                return null;
            }
        }

        // Copying the ID, group and check-out settings gives the temporary connection the
        // requested entry's identity. Its name becomes the target host, while the host it actually
        // dials is the PSM server set next.
        localConnection.ID = connection.ID;
        localConnection.Group = connection.Group;
        localConnection.Security.CheckOutCommentMode = connection.Security.CheckOutCommentMode;
        localConnection.Security.AllowOffline = connection.Security.AllowOffline;
        localConnection.Security.CheckOutMode = connection.Security.CheckOutMode;
        localConnection.Name = connection.Host;

        localConnection.Host = cyberArkJumpConnection.CyberArkPSM.CyberArkServer;

        // With no AAM connection referenced, credentials come from account settings or from the
        // jump connection. Otherwise the referenced connection's resolver supplies them.
        if (string.IsNullOrEmpty(cyberArkJumpConnection.CyberArkPSM.CyberArkAAMConnectionID))
        {
            if (cyberArkJumpConnection.CyberArkPSM.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var user = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CyberArkPSMServerSaveLocation, engine);
                
                // A missing username or password opens the account settings dialog, and cancelling
                // that dialog aborts the connection.
                if (string.IsNullOrEmpty(user.CyberArkPSMServerUsername) || string.IsNullOrEmpty(user.CyberArkPSMServerPassword))
                {
                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.CyberArkPSM, engine)) return null;
                }

                localConnection.HostUserName = user.CyberArkPSMServerUsername;
                localConnection.HostDomain = user.CyberArkPSMServerDomain;
                localConnection.HostPassword = user.CyberArkPSMServerPassword;
            }
            else
            {
                localConnection.HostUserName = cyberArkJumpConnection.HostUserName;
                localConnection.HostDomain = cyberArkJumpConnection.HostDomain;

                var password = StringUtils.NullToEmpty(cyberArkJumpConnection.HostPassword);
                // AlwaysAskPassword replaces any stored password with a prompt, and an empty
                // answer cancels.
                if (cyberArkJumpConnection.CyberArkPSM.AlwaysAskPassword)
                {
                    password = UIService.ShowLoginPassword(BusinessResources.ConnectionType_CyberArkJump, ImageResources.SessionCyberArkJumpLarge, null, null, true);
                    if (string.IsNullOrEmpty(password)) return null;
                }
                localConnection.HostPassword = password;
            }
        }
        else
        {
            var cyberArkAAMConnection = engine.DefaultEngine.FindConnection(cyberArkJumpConnection.CyberArkPSM.CyberArkAAMConnectionID);

            if (cyberArkAAMConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                return null;
            }

            var resolver = CredentialTypeManager.GetResolver(cyberArkAAMConnection.Credentials);
            
            if (resolver == null)
            {
                LogManager.LogDebug("CredentialResolver was null.");
                return null;
            }

            try
            {
                // A false return or any exception ends the attempt without a message. A user
                // cancel is not logged, and other exceptions are logged at debug level.
                if (!resolver.Execute(cyberArkAAMConnection, null, CredentialRepositoryDestination.None, engine))
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (!(ex is UserCancelConnectionException)) LogManager.LogDebug(ex);
                return null;
            }

            localConnection.HostUserName = resolver.UserName;
            localConnection.HostPassword = resolver.Password;
            localConnection.HostDomain = resolver.Domain;
        }

        // Account "admin", host "srv01" and component "PSM-RDP" give "psm /u admin /a srv01 /c
        // PSM-RDP". These values come from the requested connection, not from the jump connection.
        localConnection.AlternateShell = $"psm /u {connection.CyberArkPSM.PrivilegedAccount} /a {connection.CyberArkPSM.Host} /c {connection.CyberArkPSM.Component}";

        LogManager.LogDebug($"CyberArk PSM Connection alternateshell: {localConnection.AlternateShell}");

        // The result gets a fresh id and keeps the requested connection's ID as its original, so
        // it can be tied back even though the session ran through the temporary connection.
        return ProcessConnectionResult(ActionManager.OpenConnection(localConnection, new OpenConnectionParameter(openConnectionMode)), connection.ID.ToString());
    }

    private ConnectionResult ProcessConnectionResult(ConnectionResult connectionResult, string originalConnectionId)
    {
        if (connectionResult == null) return null;
        connectionResult.NewID();
        connectionResult.OriginalConnectionID = originalConnectionId;
        return connectionResult;
    }
}
