/*
 * Implements IDisposable with an empty Dispose, so a using block around it changes nothing.
 */
using System;

namespace Daldevel.RemoteDesktopManager.AddOn.Controls
{
    public class WaitCursor : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
