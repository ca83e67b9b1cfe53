/*
 * Wraps a native Gdk window so core code can hold it through IWindow.
 */
using Core = Daldevel.RemoteDesktopManager;

namespace Client
{
  public class Window : Core.IWindow
  {
    public Window(Gdk.Window window)
    {
      NativeWindow = window;
    }

    public Gdk.Window NativeWindow { get; }
  }
}
