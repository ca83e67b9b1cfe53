namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// How the user signs in to Azure: the account hinted and the sign-in methods allowed.
/// </summary>
public sealed class AzureAuthenticationOptions
{
    public string LoginHint { get; set; }

    public bool PowerShellAuth { get; set; }

    public bool CliAuth { get; set; }

    public bool InteractiveAuth { get; set; }
}
