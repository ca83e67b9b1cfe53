using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes play list entries. The front end registers only an external connector for it (a play list opens
    /// its entries, it is no embedded session). The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class PlayListConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public PlayListConnectionTypeDescriptor() : base(nameof(ConnectionType.PlayList), ConnectionType.PlayList, SvgNames.PlayList)
        {
            SupportEmbedded = false;
            SupportExternal = true;
        }
    }
}
