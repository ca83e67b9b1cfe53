namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a network adapter is named: by its name, or by its description (the Win32 name).
    /// </summary>
    public enum NetworkAdapterDisplayName
    {
        Name,
        Win32NameId,
    }
}
