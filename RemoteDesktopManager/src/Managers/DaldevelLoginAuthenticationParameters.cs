/*
 * Settable container for an authority, client ID, client secret, redirect URI and scope list;
 * every value is optional and none is validated here.
 */
namespace Daldevel.RemoteDesktopManager.Managers;

public class DaldevelLoginAuthenticationParameters
{
    public string? Authority { get; set; }

    public string? ClientID { get; set; }

    public string? ClientSecret { get; set; }

    public string? RedirectUri { get; set; }

    public string[]? Scope { get; set; }
}
