namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Citrix web entries. The front end registers both an embedded and an external connector and a settings
    /// editor for this descriptor; the tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class CitrixWebConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CitrixWebConnectionTypeDescriptor() : base(nameof(ConnectionType.CitrixWeb), ConnectionType.CitrixWeb, nameof(ConnectionType.CitrixWeb))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
