/*
 * Declares what callers can use from a GTK view showing an RDP session: its renderer, allocated
 * size and area, focus, resizing, input coordinate scaling and display style.
 */
using Daldevel.RemoteDesktopManager.Renderers;
using Gdk;

namespace Client.Views.Controls
{
    public interface IRdpSessionView
    {
        IRenderer Renderer { get; }

        int AllocatedHeight { get; }

        int AllocatedWidth { get; }

        Gdk.Rectangle Allocation { get; }

        void FocusSession();

        void SetSize(int width, int height);

        (int X, int Y) ScaleInput(int x, int y);

        void SwitchDisplayStyle(Client.Enums.DisplayStyle style);
    }
}
