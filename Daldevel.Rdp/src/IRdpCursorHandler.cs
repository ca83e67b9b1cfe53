/*
 * Receives native RDP cursor notifications: register a cursor image with its hotspot, free it,
 * select it, or restore the default.
 */
using System;

namespace Daldevel.Rdp
{
    internal interface IRdpCursorHandler
    {
        void RegisterNewCursor(uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);
        IntPtr FreeCursor(uint id);
        void SetCursor(uint id);
        void SetDefaultCursor();
    }
}
