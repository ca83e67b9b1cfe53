/*
 * Resolves the user name, domain and password for an entry from a Hub Personal vault. The user
 * name comes either from My Account settings or from the entry itself. The server falls back to a
 * default URL. If no cached client exists for that server and user, an interactive web login runs.
 * The vault entry is then chosen by its stored ID or from a selection list. Its host credentials
 * are copied into the resolver's properties. A user cancel always propagates as
 * UserCancelConnectionException, while any other failure is logged and makes Execute return false.
 */
using System;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business;

public class CredentialDaldevelHubPersonalResolver : CredentialResolver
{
    public CredentialDaldevelHubPersonalResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Full)
    {
    }

    /// <summary>
    /// A null argument is ignored; otherwise only the always-prompt-with-list flag is reset.
    /// </summary>
    public override void ClearPromptParameters(CredentialsConnection credentialConnection)
    {
        if (credentialConnection is null)
        {
            return;
        }

        credentialConnection.DaldevelHubPersonalAlwaysPromptWithList = false;
    }

    public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
        ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
    {
        // Ignore mode returns before base.Execute runs, so the base does no work either.
        if (CredentialResolveMode == CredentialResolveMode.Ignore)
            return false;

        base.Execute(credConnection, owner, destination, engine, resolveParameters, openConnectionParameters);

        var credentialConnection = credConnection.Credentials;
        string username;

        if (credentialConnection.DaldevelHubPersonalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
        {
            var usersSettings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.HubPersonalSaveLocation, engine);

            if (string.IsNullOrEmpty(usersSettings.HubPersonalUsername))
            {
                // Outside Full mode an empty saved user name fails quietly instead of opening the
                // settings dialog; in Full mode, closing the dialog without confirming aborts the
                // connection.
                if (CredentialResolveMode != CredentialResolveMode.Full)
                    return false;
                
                if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.HubPersonalEntry, engine))
                {
                    throw new UserCancelConnectionException();
                }
            }

            username = usersSettings.HubPersonalUsername!;
        }
        else
        {
            username = credentialConnection.DaldevelHubPersonalUsername;
        }

        try
        {
            // An empty or null server setting falls back to the default hub server URL, so the
            // lookup, login and entry fetch all use the same address.
            var server = string.IsNullOrEmpty(credentialConnection.DaldevelHubPersonalServer) ? "https://hub-server.example" : credentialConnection.DaldevelHubPersonalServer;

            var client = DaldevelHubPersonalCredentialManager.GetHubPersonalClient(server, username);

            // With no cached client the user must log in. Errors other than a cancel are shown. A
            // login that still has not succeeded afterward is treated as a cancel, not as a
            // failure returning false.
            if (client is null)
            {
                var webAuthentication = new DataSources.HubPersonalCredentialWebAuthentication(username, server!);
                try
                {
                    webAuthentication.Login();
                }
                catch (Exception ex)
                {
                    if (ex is not UserCancelConnectionException)
                        UIManager.ShowErrorMessage(ex.Message);
                }
                if (!webAuthentication.IsLogged)
                    throw new UserCancelConnectionException();
            }

            Connection? connection;
            // Without the prompt flag, the entry ID stored on the credentials (possibly set by
            // InjectDynamicValue) is converted with ToGuid. With the flag, the user picks an entry
            // from a list each time, and cancelling that list aborts.
            if (!credentialConnection.DaldevelHubPersonalAlwaysPromptWithList)
            {
                connection = DaldevelHubPersonalCredentialManager.GetConnection(server, username, credentialConnection.DaldevelHubPersonalEntryID.ToGuid());
            }
            else
            {
                var ret = UIService.ShowSelectDaldevelHubEntry(server, username, null, true, false);
                if (ret.Canceled)
                    throw new UserCancelConnectionException();

                connection = DaldevelHubPersonalCredentialManager.GetConnection(server, username, ret.SelectedEntry!.ID);
            }

            // A missing entry is reported to the user and then treated as a cancel, so the
            // connection is not opened with empty credentials.
            if (connection is null)
            {
                UIManager.ShowMessage(MsgResources.UnableToRetrieveCredentialsPleaseCheckTheApplicationLogsForMoreInformation);
                throw new UserCancelConnectionException();
            }

            UserName = connection.HostUserName;
            Domain = connection.HostDomain;
            Password = connection.HostPassword;
        }
        catch (UserCancelConnectionException)
        {
            throw;
        }
        catch (Exception ex)
        {
            LogManager.LogDebug(ex, false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// A dynamic value already on the connection suppresses the prompt. Otherwise the flag is read
    /// from the credentials connection this resolver was constructed with, not from the argument.
    /// </summary>
    public override bool HasPromptForCredentials(Connection connection)
    {               
        if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
        {
            return false;
        }

        return credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList;
    }

    /// <summary>
    /// The dynamic value is stored as the Hub Personal entry ID, which Execute later reads when the
    /// always-prompt flag is off. Returns false, leaving the entry untouched, when either
    /// connection is null or the value is empty.
    /// </summary>
    public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
    {
        var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);

        if (owner is null || credentialConnection is null || string.IsNullOrEmpty(credentialDynamicValue))
        {
            return false;
        }

        credentialConnection.Credentials.DaldevelHubPersonalEntryID = credentialDynamicValue;
        return true;
    }
}
