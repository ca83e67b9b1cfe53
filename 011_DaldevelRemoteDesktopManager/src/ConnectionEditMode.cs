using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Represent in which mode the connection edit UI is
    /// </summary>
    public enum ConnectionEditMode
    {
        Default,
        Template,
        Batch,
        Child,
        View
    }
}
