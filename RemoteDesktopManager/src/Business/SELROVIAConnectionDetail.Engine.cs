using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The engine a recently used entry belongs to: the one its connection was loaded with, else the data source's.
    /// </summary>
    internal static class SELROVIAConnectionDetailEngine
    {
        extension(SELROVIAConnectionDetail detail)
        {
            public ConnectionEngine Engine => detail.Connection.EngineOrDefault();
        }
    }
}
