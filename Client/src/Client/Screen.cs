using Core;

namespace Client
{
    public class Screen : IScreen
    {
        private readonly AppKit.NSScreen _nativeScreen;

        public Screen(AppKit.NSScreen nativeScreen) {
            _nativeScreen = nativeScreen;
        }

        /// <summary>
        /// Frame covers the whole display, while WorkingArea excludes the menu bar and Dock.
        /// </summary>
        public IRectangle Bounds => new Rectangle(_nativeScreen.Frame);

        public double CaptionHeight => 0;

        /// <summary>
        /// AppKit lists the menu-bar screen first.
        /// </summary>
        public bool Primary => AppKit.NSScreen.Screens[0] == _nativeScreen;

        public IRectangle WorkingArea => new Rectangle(_nativeScreen.VisibleFrame);
    }
}
