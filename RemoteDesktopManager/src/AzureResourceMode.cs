namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where an Azure resource value comes from: the parent folders (Inherit) or the value set here.
    /// </summary>
    public enum AzureResourceMode
    {
        Inherit,
        Inline,
    }
}
