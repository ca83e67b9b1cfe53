/*
 * Contract for a view that exposes its Xterm terminal through a read-only property.
 */
using Daldevel.Protocols;

namespace Client.Interfaces
{
    #region [SEC-2042]

    public interface IDaldevelTerminalView
    {
        
        #region Properties

        Xterm Terminal  { get; }
        
        #endregion

    }

    #endregion
}
