/*
 * Disposable type with an empty Dispose, so a using block around it changes nothing.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Controls
{
    public class WaitCursor : IDisposable
    {
        public void Dispose()
        {
            
        }
    }
}
