/*
 * Disposable type whose constructor and Dispose both have empty bodies, so a using block around it
 * changes no state.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RDPContentLogEnabler : IDisposable
    {
        public RDPContentLogEnabler()
        {
        }

        public void Dispose()
        {
        }
    }
}
