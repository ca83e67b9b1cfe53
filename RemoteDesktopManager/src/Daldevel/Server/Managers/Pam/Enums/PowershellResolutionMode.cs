namespace Daldevel.Server.Managers.Pam.Enums
{
    /// <summary>
    /// How a PAM provider resolves the machine it runs PowerShell on; stored as the value the provider's editor
    /// picks (no other member is named by the code). The serializer needs a named value to save entries.
    /// </summary>
    public enum PowershellResolutionMode
    {
        Default = 0,
    }
}
