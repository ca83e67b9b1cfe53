using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Finds the embedded terminal of an opened entry, or of an embedded view, for the terminal scripts;
    /// registered at start.
    /// </summary>
    public interface ITerminalScriptService : IService
    {
        Xterm GetOpenedEmbeddedTerminal(Connection connection);

        Xterm GetOpenedEmbeddedTerminal(IBaseEmbeddedView embeddedView);
    }
}
