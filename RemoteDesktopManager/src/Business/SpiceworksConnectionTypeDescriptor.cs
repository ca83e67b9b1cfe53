namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Spiceworks entries. The front end registers an external connector and a settings editor for it. The
    /// tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class SpiceworksConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public SpiceworksConnectionTypeDescriptor() : base(nameof(ConnectionType.Spiceworks), ConnectionType.Spiceworks, nameof(ConnectionType.Spiceworks))
        {
            SupportExternal = true;
        }
    }
}
