/*
 * Exposes terminal lookups as a service: both GetOpenedEmbeddedTerminal overloads pass their
 * argument straight to the static TerminalScriptManager and return its result unchanged, while
 * ServiceName returns a fixed identifier.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class TerminalScriptService : ITerminalScriptService, IService
    {
        public string ServiceName
        {
            get
            {
                // This is a literal rather than derived from the type, so renaming the class
                // leaves the reported identifier unchanged.
                return "TerminalScriptService";
            }
        }

        public Xterm GetOpenedEmbeddedTerminal(Connection connection)
        {
            return TerminalScriptManager.GetOpenedEmbeddedTerminal(connection);
        }

        public Xterm GetOpenedEmbeddedTerminal(IBaseEmbeddedView embeddedView)
        {
            return TerminalScriptManager.GetOpenedEmbeddedTerminal(embeddedView);
        }
    }
}
