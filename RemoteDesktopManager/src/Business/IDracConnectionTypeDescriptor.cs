namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes iDRAC entries. The front end registers both an embedded and an external connector and a settings
    /// editor for this descriptor; the tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class IDracConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public IDracConnectionTypeDescriptor() : base(nameof(ConnectionType.IDrac), ConnectionType.IDrac, nameof(ConnectionType.IDrac))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
