using System;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Host services the Azure sign-in uses: the user's sign-in options, whether MSAL signs in within an
/// embedded web view, and debug logging.
/// </summary>
public interface IAzureAuthenticatorExecutionContext
{
    AzureAuthenticationOptions GetAzureAuthenticationOptions();

    bool UseMsalEmbeddedWebView { get; }

    void LogDebug(string message);

    void LogDebug(Exception exception);
}
