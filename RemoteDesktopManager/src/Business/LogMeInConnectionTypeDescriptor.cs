namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes LogMeIn entries. The front end registers both an embedded and an external connector and a settings
    /// editor for this descriptor; the tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class LogMeInConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public LogMeInConnectionTypeDescriptor() : base(nameof(ConnectionType.LogMeIn), ConnectionType.LogMeIn, nameof(ConnectionType.LogMeIn))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
