using System;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// A pointer shape the RDP session sent: the session's pixel data, which goes back to it when the shape is freed,
    /// and the GDK cursor made from it.
    /// </summary>
    public class RDPCursor
    {
        public IntPtr data;

        public Gdk.Cursor cursor;
    }
}
