/*
 * Declares keystroke sending: a raw key string, a timed sequence for a connection that may include
 * its password, Enter, focus back to the previous window, and terminal macros sent to an embedded
 * view.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISendKeyService : IService
    {
        void Send(string keys);

        void Send(string sequence, int delay, int commandDelay, Connection connection, bool includePassword);

        void SendEnter();

        void SendFocusPreviousWindows();

        /// <summary>
        /// embeddedView defaults to null, so a caller may omit the view.
        /// </summary>
        void SendToTerminal(TerminalMacro[] terminalMacros, int delay, Connection connection, bool includePassword, IBaseEmbeddedView embeddedView = null);
    }
}
