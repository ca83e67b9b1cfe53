namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes SCP entries opened by the built-in file browser. The front end registers both an embedded and an
    /// external connector and a settings editor for it. The tree has no display name or art for it, so both are the
    /// type's name.
    /// </summary>
    public class NativeScpConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeScpConnectionTypeDescriptor() : base(nameof(ConnectionType.Scp), ConnectionType.Scp, nameof(ConnectionType.Scp))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
