using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The sign-in an Azure Bastion entry asks for (AzureAuthenticator.Create(connection, azureBastionConnection)): its
/// login hint and methods, each replaced by the user's My Account value when the entry uses My Account settings and
/// the policy allows them; sign-in in the system browser; debug lines to the application log.
/// </summary>
internal sealed class AzureBastionAuthenticatorContext : IAzureAuthenticatorExecutionContext
{
    private readonly AzureBastionConnection azureBastionConnection;
    private readonly Connection connection;

    public AzureBastionAuthenticatorContext(Connection connection, AzureBastionConnection azureBastionConnection)
    {
        this.connection = connection;
        this.azureBastionConnection = azureBastionConnection;
    }

    public bool UseMsalEmbeddedWebView => false;

    public AzureAuthenticationOptions GetAzureAuthenticationOptions()
    {
        DataSourceUserSettings myAccountSettings = null;

        if (azureBastionConnection.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
        {
            var engine = connection.EngineOrDefault();
            myAccountSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.AzureSaveLocation, engine);
        }

        return new AzureAuthenticationOptions
        {
            LoginHint = myAccountSettings?.AzureLoginHint ?? azureBastionConnection.LoginHint,
            CliAuth = myAccountSettings?.AzureUseAzCliAuthentication ?? azureBastionConnection.AzCliAuthentication,
            InteractiveAuth = myAccountSettings?.AzureUseInteractiveAuthentication ?? azureBastionConnection.InteractiveAuthentication,
            PowerShellAuth = myAccountSettings?.AzureUsePowerShellAuthentication ?? azureBastionConnection.PowerShellAuthentication,
        };
    }

    public void LogDebug(string message) => LogManager.LogDebug(message);

    public void LogDebug(Exception exception) => LogManager.LogDebug(exception);
}
