/*
 * Exposes the terminal held by a terminal view controller.
 */
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Forms
{
    public interface IDaldevelTerminalViewController
    {
        IDaldevelTerminal Terminal { get; }
    }
}
