namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Active Directory console entries. The front end registers both an embedded and an external connector and a settings
    /// editor for this descriptor; the tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class ActiveDirectoryConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ActiveDirectoryConsoleConnectionTypeDescriptor() : base(nameof(ConnectionType.ActiveDirectoryConsole), ConnectionType.ActiveDirectoryConsole, nameof(ConnectionType.ActiveDirectoryConsole))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
