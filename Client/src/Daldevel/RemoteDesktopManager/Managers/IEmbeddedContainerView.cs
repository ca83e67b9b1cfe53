/*
 * Describes a connection container that adds the connection, its size, tab-bar and
 * close-after-drop flags, and whether it is embedded, plus an active-time method.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IEmbeddedContainerView :
        IFormConnectionContainer
    {
        Connection Connection { get; }

        int Height { get; }
        
        bool InTabBar { get; set; }
        
        bool IsEmbeddedConnection { get; }

        bool ShouldCloseAfterDrop { get; set; }
        
        int Width { get; }        
        
        void ElapseActiveTime();
    }
}
