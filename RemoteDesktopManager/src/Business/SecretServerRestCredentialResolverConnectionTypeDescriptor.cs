/*
 * Describes the Secret Server REST credential type and runs the flow for picking a secret from the
 * server. BrowseDynamicValue takes the server URL and login from the entry, or from the user's
 * account settings when the entry asks for them and the policy allows it. It then builds a reader,
 * signs in, optionally lists one folder, and passes both to the picker. A cancel or failure at any
 * step returns an unsuccessful result instead of throwing.
 */
namespace Daldevel.RemoteDesktopManager.Business;

using System;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

public class SecretServerRestCredentialResolverConnectionTypeDescriptor
    : CredentialResolverConnectionTypeDescriptor
{
    public static readonly string ApplicationName = "DelineaSecretServer";

    public SecretServerRestCredentialResolverConnectionTypeDescriptor()
        : base(BusinessResources.CredentialResolverConnectionType_SecretServerRest,
        RemoteDesktopManager.CredentialResolverConnectionType.SecretServerRest, SvgNames.SecretServer)
    {
    }

    public override RemoteDesktopManager.CredentialCategory Category => RemoteDesktopManager.CredentialCategory.SecretManagement;

    public override string[] Keywords => [ "DELINEA", "SECRET SERVER" ];

    public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
    {
        // The entry's values are the defaults: variables in the username and domain are expanded,
        // while the URL and password are used as stored.
        var baseUrl = credentials.Credentials.SecretServerWebUrl;
        var username = VariableManager.ExpandVariables(credentials.Credentials.SecretServerUsername);
        var domain = VariableManager.ExpandVariables(credentials.Credentials.SecretServerDomain);
        var password = credentials.Credentials.SecretServerPassword;

        // Account settings replace the username, domain and password, but the URL always comes
        // from the entry.
        if (credentials.Credentials.SecretServerUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
        {
            var settings = this.GetUserSettings();
            // && binds tighter than ||, so the dialog opens when the username is empty, or when
            // the password is empty and not kept in memory. For example, a set username, an empty
            // password and keep-in-memory turned on skip the dialog.
            if (string.IsNullOrEmpty(settings.SecretServerUsername)
                    || string.IsNullOrEmpty(settings.SecretServerPassword)
                        && !settings.SecretServerKeepPasswordInMemory)
            {
                // If the account dialog returns false, the browse stops.
                if (!this.ShowMyAccountSettings())
                {
                    return new CredentialDynamicParameterBrowseResult(false);
                }
            }

            username = settings.SecretServerUsername;
            domain = settings.SecretServerDomain;
            password = settings.SecretServerPassword;

            if (settings.SecretServerKeepPasswordInMemory)
            {
                // With keep-in-memory, the in-memory fields must be set up first. If setup fails,
                // the result has null ID and name; otherwise the password is read from the store
                // under a fixed key.
                if (!InMemoryFieldManager.SetupInMemoryFields(credentials, null))
                {
                    return new CredentialDynamicParameterBrowseResult(false, (string)null, (string)null);
                }

                password = InMemoryFieldManager.GetInMemoryFieldValue("3C58FCA4-B11D-4865-8F2F-B2B3AF036BB9");
            }
        }

        var reader = SecretServerManager.InitializeReader(new SecretServerConfiguration(
            baseUrl,
            username,
            domain,
            password.ToSecureString(),
            credentials.Credentials.SecretServerTwoFactorMode,
            credentials.Credentials.SecretServerAlwaysAskPassword,
            credentials.Credentials.SecretServerUseWindowsAuthentication,
            credentials.Credentials.SecretServerAuthenticationMode));

        try
        {
            // A user cancel during sign-in ends the browse silently, while any other error is
            // shown to the user first.
            reader.Authenticate(false);
        }
        catch (UserCancelConnectionException)
        {
            return new CredentialDynamicParameterBrowseResult(false);
        }
        catch (Exception ex)
        {
            UIManager.ShowErrorMessage(ex.Message);
            return new CredentialDynamicParameterBrowseResult(false);
        }

        SecretSummary[] secrets = null;
        // A folder is listed only when its ID parses as an int: "42" lists folder 42, while an
        // empty or non-numeric ID leaves secrets null for the picker.
        if (!string.IsNullOrEmpty(credentials.Credentials.SecretServerFolderID) &&
            int.TryParse(credentials.Credentials.SecretServerFolderID, out var folderId))
        {
            try
            {
                secrets = reader.GetSecrets(new SecretRequestParameters { FolderID = folderId });
            }
            catch (Exception ex)
            {
                // Any listing failure ends the browse, but a cancel is not reported.
                if (ex is not UserCancelConnectionException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }
                return new CredentialDynamicParameterBrowseResult(false);
            }
        }

        return this.GetCredentialDynamicParameterBrowseResult(reader, secrets);
    }

    public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
    {
        return new SecretServerRestInMemoryCredentials();
    }

    public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
    {
        return new CredentialSecretServerRestResolver(credentialsConnection);
    }

    public override bool SupportCredentialDynamicValue(Connection connection)
    {
        // The result is true only for Secret Server REST entries that find their secret by
        // criteria or that set neither a secret ID nor a filter. For example, a set secret ID with
        // a non-criteria method gives false.
        return connection.Credentials.CredentialType == RemoteDesktopManager.CredentialResolverConnectionType.SecretServerRest
            && (connection.Credentials.SecretServerCredentialMethod == RemoteDesktopManager.SecretServerCredentialMethod.Criteria ||
                  (string.IsNullOrEmpty(connection.Credentials.SecretServerSecretId)
                      && string.IsNullOrEmpty(connection.Credentials.SecretServerFilter)));
    }

    /// <summary>
    /// The picker is opened with the reader and any folder listing; a cancel gives an unsuccessful result, otherwise
    /// the chosen ID and name are returned.
    /// </summary>
    public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(ISecretServerReader reader, SecretSummary[] secrets)
    {
        var res = UIService.ShowSelectSecretServerRestEntry(reader, secrets);
        if (res.Canceled)
        {
            return new CredentialDynamicParameterBrowseResult(false);
        }

        return new CredentialDynamicParameterBrowseResult(true, res.ID.ToString(), res.Name);
    }

    /// <summary>
    /// The save location for account settings is read from the engine context's user settings.
    /// </summary>
    public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.SecretServerSaveLocation;

    public override bool ShowMyAccountSettings()
    {
        return UIService.ShowMyAccountSettings(MyAccountSettingsType.SecretServer, this.Engine);
    }
}
