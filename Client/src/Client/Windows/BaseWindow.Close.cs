using System;
using System.Runtime.InteropServices;

namespace Client.Windows
{
    public abstract partial class BaseWindow
    {
        /// <summary>
        /// Asks the window to close, as its close button does (gtk_window_close, GTK 3.10, which GtkSharp 3.1.2's
        /// Window lacks): the delete event runs first and may keep it open.
        /// </summary>
        public void Close() => gtk_window_close(Handle);

        /// <summary>
        /// The window is disposed to close it; GtkSharp 3.1.2's Dispose only drops the managed reference, so the
        /// window is destroyed first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Handle != IntPtr.Zero)
            {
                Destroy();
            }

            base.Dispose(disposing);
        }

        [DllImport("libgtk-3.so.0")]
        private static extern void gtk_window_close(IntPtr window);
    }
}
