/*
 * Wraps a Gdk window so that it can be passed around as the shared IWindow abstraction.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gdk;

namespace Client
{
    public class GdkWindowWrapper : Core.IWindow
    {
        public GdkWindowWrapper(Gdk.Window window)
        {
            this.NativeWindow = window;
        }

        public Gdk.Window NativeWindow { get; }
    }
}
