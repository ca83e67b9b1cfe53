/*
 * Hosts a session renderer inside a frame, either directly or wrapped in a scrolled window when
 * the display style is Scrollbar. The constructor builds the renderer for the given type and picks
 * the layout. SwitchDisplayStyle later moves the same renderer widget between the two layouts, and
 * scrolledView is non-null only while the Scrollbar style is active. ScaleInput and SetSize both
 * branch on that style, translating coordinates or setting a fixed size request only when
 * scrolling.
 */
using Client.Enums;
using Daldevel.RemoteDesktopManager.Renderers;
using Gtk;

namespace Client.Views.Controls
{
    public class SessionView : Frame
    {
        /// <summary>
        /// For smooth scroll events it sets Direction from the deltas, checking vertical before
        /// horizontal; for example, DeltaY -1.0 becomes Up, and an event with both deltas at zero
        /// keeps Smooth. It returns false on both paths, so the event is never claimed here.
        /// </summary>
        private class NoMouseScrolledWindow : ScrolledWindow
        {
            // Windows fires Mouse Scroll events from the renderer control and RDM handles it so ignore default scroll operations here
            protected override bool OnScrollEvent(Gdk.EventScroll evnt)
            {
                if (evnt.Direction != Gdk.ScrollDirection.Smooth)
                {
                    return false;
                }

                if (evnt.DeltaY < 0)
                {
                    evnt.Direction = Gdk.ScrollDirection.Up;
                }
                else if (evnt.DeltaY > 0)
                {
                    evnt.Direction = Gdk.ScrollDirection.Down;
                }
                else if (evnt.DeltaX < 0)
                {
                    evnt.Direction = Gdk.ScrollDirection.Left;
                }
                else if (evnt.DeltaX > 0)
                {
                    evnt.Direction = Gdk.ScrollDirection.Right;
                }

                return false;
            }
        }
        
        private DisplayStyle displayStyle;
        private ScrolledWindow scrolledView;

        public SessionView(RendererType type, DisplayStyle style)
        {
            displayStyle = style;
            // CreateRenderer returns null for any type other than Cairo or OpenGL, so the later
            // casts to Widget yield null.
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
        /// In Scrollbar mode, the point is first translated from the scrolled window's coordinates
        /// into the renderer widget's coordinates, and the renderer then applies its own scaling to
        /// the result.
        /// </summary>
        public (int, int) ScaleInput(int x, int y)
        {
            var x2 = x;
            var y2 = y;
            
            if (displayStyle == DisplayStyle.Scrollbar)
            {
                var widget = Renderer as Widget;
                
                scrolledView.TranslateCoordinates(widget, x, y, out x2, out y2);
            }
            
            return Renderer.ScaleInput(x2, y2);
        }

        /// <summary>
        /// Without scrolling, the size request is cleared to -1,-1 so the renderer follows the
        /// frame; with scrolling, a fixed size lets the scrolled window scroll a renderer larger
        /// than the frame.
        /// </summary>
        public void SetSize(int width, int height)
        {
            if (scrolledView == null)
            {
                (Renderer as Widget)?.SetSizeRequest(-1, -1);
                return;
            }

            (Renderer as Widget)?.SetSizeRequest(width, height);
        }

        /// <summary>
        /// A GTK widget can have only one parent, so the renderer is removed from its current
        /// container before it is added to the new one; when the style is unchanged, only ShowAll
        /// runs.
        /// </summary>
        public void SwitchDisplayStyle(DisplayStyle style)
        {
            if (style != displayStyle)
            {
                if (style == DisplayStyle.Scrollbar)
                {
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
                    scrolledView.Remove(Renderer as Widget);
                    Remove(scrolledView);
                    scrolledView = null;
                    Add(Renderer as Widget);
                }

                displayStyle = style;
            }

            ShowAll();
        }
        
        private IRenderer CreateRenderer(RendererType type)
        {
            switch (type)
            {
                case RendererType.Cairo:
                    return new CairoRenderer();
                case RendererType.OpenGL:
                    return new OpenGLRenderer();
                default:
                    return null;
            }
        }
    }
}
