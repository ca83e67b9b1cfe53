/*
 * Builds the AuthAnvil password server credential for a connection. When prompting is off and a
 * username is stored, the stored values are returned directly. Otherwise it falls back to
 * UIService.ShowAuthAnvilPasswordServerMyAccountSettings. For connections that use my-account
 * settings, that result is copied into the user settings. A null connection or a null UI result
 * yields null.
 */
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.CredentialResolverTypeDescriptors.Resolvers
{
    public static class AuthAnvilPasswordServerResolver
    {
        public static AuthAnvilPasswordServerCredential GetCredential(CredentialsConnection credentialsConnection)
        {
            if (credentialsConnection == null)
            {
                return null;
            }

            // Stored values are used only when prompting is off and a username is present;
            // prompting off with an empty username still reaches the UI call below.
            if (!credentialsConnection.PromptForPassword)
            {
                if (!string.IsNullOrEmpty(credentialsConnection.AuthAnvilPasswordServerUsername))
                {
                    return new AuthAnvilPasswordServerCredential(credentialsConnection.AuthAnvilPasswordServerOrganizationID, credentialsConnection.AuthAnvilPasswordServerUsername, credentialsConnection.AuthAnvilPasswordServerPassword, credentialsConnection.AuthAnvilPasswordServerListMode, credentialsConnection.AuthAnvilPasswordServerPrivateVaultKey);
                }
            }

            AuthAnvilPasswordServerCredential credential = UIService.ShowAuthAnvilPasswordServerMyAccountSettings(credentialsConnection);
            // A null UI result ends resolution here, so the user settings are never touched.
            if (credential == null)
            {
                return null;
            }

            if (credentialsConnection.UseMyAccountSettings)
            {
                // The five fields are compared first so that SaveUserSettings runs only when at
                // least one value actually changed; identical input causes no write.
                if (DataSourceService.UserSettings.AuthAnvilPasswordServerOrganizationID != credential.OrganizationID ||
                    DataSourceService.UserSettings.AuthAnvilPasswordServerUsername != credential.UserName ||
                    DataSourceService.UserSettings.AuthAnvilPasswordServerPassword != credential.Password ||
                    DataSourceService.UserSettings.AuthAnvilPasswordServerListMode != credential.ListMode ||
                    DataSourceService.UserSettings.AuthAnvilPasswordServerPrivateVaultKey != credential.PrivateVaultKey)
                {
                    DataSourceService.UserSettings.AuthAnvilPasswordServerOrganizationID = credential.OrganizationID;
                    DataSourceService.UserSettings.AuthAnvilPasswordServerUsername = credential.UserName;
                    DataSourceService.UserSettings.AuthAnvilPasswordServerPassword = credential.Password;
                    DataSourceService.UserSettings.AuthAnvilPasswordServerPrivateVaultKey = credential.PrivateVaultKey;
                    DataSourceService.UserSettings.AuthAnvilPasswordServerListMode = credential.ListMode;
                    DataSourceService.SaveUserSettings();
                }
            }

            return credential;
        }
    }
}
