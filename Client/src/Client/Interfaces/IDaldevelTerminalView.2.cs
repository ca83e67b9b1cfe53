/*
 * Exposes a view's Xterm terminal to its callers.
 */
using Daldevel.Protocols;

namespace Client.Interfaces
{
    public interface IDaldevelTerminalView
    {
        Xterm Terminal { get; }
    }
}
