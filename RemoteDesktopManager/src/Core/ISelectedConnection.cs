/*
 * Result of choosing connections: the selected Connection array and a cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface ISelectedConnection
    {
        bool Canceled { get; }
        Connection[] Connections { get; }
    }
}
