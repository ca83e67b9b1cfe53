namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Each flag adds one authentication type in AzureAuthenticator.Create, and LoginHint is passed to
/// sign-in.
/// </summary>
public record AzureAuthenticationOptions(string LoginHint, bool CliAuth, bool InteractiveAuth, bool PowerShellAuth);
