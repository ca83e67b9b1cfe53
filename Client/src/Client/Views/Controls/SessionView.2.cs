/*
 * Hosts a session renderer in a frame, creating a Cairo or OpenGL renderer from the type, with any
 * other type giving null. In Scrollbar style the renderer sits inside a scrolled window that
 * expands with the frame; otherwise it is added directly. SwitchDisplayStyle moves it between the
 * two layouts, and input coordinates and size requests follow whichever layout is current.
 */
using Client.Enums;
using Daldevel.RemoteDesktopManager.Renderers;
using Gdk;
using Gtk;

namespace Client.Views.Controls
{
    public class SessionView : Frame
    {
        private ScrolledWindow scrolledView;
        /// <summary>
        /// scrolledView is non-null exactly when displayStyle is Scrollbar; the constructor and
        /// SwitchDisplayStyle keep the two in step.
        /// </summary>
        private DisplayStyle displayStyle;

        public SessionView(RendererType type, DisplayStyle style)
        {
            displayStyle = style;

            Renderer = CreateRenderer(type);
            
            if (style == DisplayStyle.Scrollbar)
            {
                scrolledView = new NoMouseScrolledWindow();
                scrolledView.Add(Renderer as Widget);
                scrolledView.OverlayScrolling = true;
                scrolledView.Hexpand = true;
                scrolledView.Vexpand = true;
                Add(scrolledView);
            }
            else
            {
                Add(Renderer as Widget);
            }

            ShowAll();
        }

        public IRenderer Renderer { get; }

        /// <summary>
        /// In Scrollbar style the point is first translated from the scrolled window into the
        /// renderer's own coordinates, so the scroll offset is included before the renderer scales
        /// it.
        /// </summary>
        public (int x, int y) ScaleInput(int x, int y)
        {
            (int realX, int realY) = (x, y);

            if (displayStyle == DisplayStyle.Scrollbar)
            {
                scrolledView.TranslateCoordinates(Renderer as Widget, x, y, out realX, out realY);
            }

            return Renderer.ScaleInput(realX, realY);
        }

        public void SetSize(int width, int height)
        {
            // Without scrollbars, the request is reset with -1, -1 so the renderer follows the
            // frame; with scrollbars, the explicit size lets the renderer be larger than the
            // visible area.
            if (scrolledView is null)
            {
                (Renderer as Widget)?.SetSizeRequest(-1, -1);
            }
            else
            {
                (Renderer as Widget)?.SetSizeRequest(width, height);
            }
        }

        public void SwitchDisplayStyle(DisplayStyle style)
        {
            if (style != displayStyle)
            {
                // A widget can have only one parent, so the renderer is removed from its current
                // container before it is added to the new one.
                if (style == DisplayStyle.Scrollbar)
                {
                    // Switching from Best Fit to Scrollbar. 
                    Remove(Renderer as Widget);
                    scrolledView = new NoMouseScrolledWindow();
                    scrolledView.Add(Renderer as Widget);
                    scrolledView.OverlayScrolling = true;
                    scrolledView.Hexpand = true;
                    scrolledView.Vexpand = true;
                    Add(scrolledView);
                }
                else
                {
                    // Switching from Scrollbar to Best fit
                    scrolledView.Remove(Renderer as Widget);
                    Remove(scrolledView);
                    scrolledView = null;
                    Add(Renderer as Widget);
                }

                displayStyle = style;
            }

            ShowAll();
        }

        private IRenderer CreateRenderer(RendererType type) => type switch
        {
            RendererType.Cairo => new CairoRenderer(),
            RendererType.OpenGL => new OpenGLRenderer(),
            _ => null
        };

        /// <summary>
        /// Converts smooth scroll events into discrete scroll directions.
        /// </summary>
        private class NoMouseScrolledWindow : ScrolledWindow
        {
            /// <summary>
            /// Every event returns false without calling the base handler, so the scrolled window
            /// itself never scrolls from the wheel. Smooth events whose deltas are both zero keep
            /// their Smooth direction, and a vertical delta takes precedence over a horizontal one.
            /// </summary>
            protected override bool OnScrollEvent(EventScroll evnt)
            {
                if (evnt.Direction != ScrollDirection.Smooth)
                {
                    return false;
                }

                if (evnt.DeltaY < 0)
                {
                    evnt.Direction = ScrollDirection.Up;
                }
                else if (evnt.DeltaY > 0)
                {
                    evnt.Direction = ScrollDirection.Down;
                }
                else if (evnt.DeltaX < 0)
                {
                    evnt.Direction = ScrollDirection.Left;
                }
                else if (evnt.DeltaX > 0)
                {
                    evnt.Direction = ScrollDirection.Right;
                }

                return false;
            }
        }
    }
}
