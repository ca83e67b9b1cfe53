namespace Daldevel.Server.Managers.Pam.Enums
{
    /// <summary>
    /// How a PAM provider resolves the machine it runs PowerShell on; stored as the value the provider's editor
    /// picks (no member is named by the code).
    /// </summary>
    public enum PowershellResolutionMode
    {
    }
}
