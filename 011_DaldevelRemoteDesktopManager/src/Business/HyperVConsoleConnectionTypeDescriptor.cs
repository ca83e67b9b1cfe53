using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Hyper-V entries (ConnectionType.HyperV); HyperVConsoleConnectionConnectorDescriptor is its
    /// connector part. The front end registers both an embedded and an external connector and a settings editor for
    /// it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class HyperVConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public HyperVConsoleConnectionTypeDescriptor() : base(nameof(ConnectionType.HyperV), ConnectionType.HyperV, SvgNames.HyperV)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
