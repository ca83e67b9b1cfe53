using System;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.RemoteConnections;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The input of the log-off macro (EmbeddedFreeRDPAPIViewController.LogOffMacro), written from that caller: a key
    /// pressed with a modifier held, and a click at a point of the session.
    /// </summary>
    public partial class EmbeddedFreeRDPAPIView
    {
        /// <summary>
        /// Presses the modifier (none when its scan code is 0) and the key, then releases them in reverse order. The
        /// flags are added to the key's and the modifier's down and release flags, for example the extended flag of
        /// the Windows key.
        /// </summary>
        internal void SendKey(uint scanCode, uint modifierScanCode, int flags = 0, int modifierFlags = 0)
        {
            try
            {
                if (modifierScanCode != 0)
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | modifierFlags, modifierScanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | flags, scanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | flags, scanCode);
                if (modifierScanCode != 0)
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | modifierFlags, modifierScanCode);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Clicks the left button at a point of the session written as "(x, y)", in session pixels; a negative
        /// coordinate counts from the right or bottom edge. For example "(-415, 95)" on a 1920 wide session clicks at
        /// (1505, 95).
        /// </summary>
        internal void ClickText(string point)
        {
            var parts = point.Trim('(', ')', ' ').Split(',');
            int x = int.Parse(parts[0].Trim());
            int y = int.Parse(parts[1].Trim());
            var size = GetSessionSize();
            if (x < 0)
                x += (int)size.Width;
            if (y < 0)
                y += (int)size.Height;

            try
            {
                m_rdpSession.SendMouseInput(RDPConstants.PTRFLAGS_DOWN | RDPConstants.PTRFLAGS_LBUTTON, x, y);
                m_rdpSession.SendMouseInput(RDPConstants.PTRFLAGS_LBUTTON, x, y);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }
    }
}
