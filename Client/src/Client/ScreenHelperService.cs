using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
    public class ScreenHelperService : IScreenHelperService
    {
        public string ServiceName => "Screen Helper Service";

        /// <summary>
        /// Returns null when AppKit reports no screens. Sorted order runs left to right, then top
        /// to bottom; unsorted keeps AppKit order, where the primary screen comes first.
        /// </summary>
        public Screen[] GetAllScreens(bool sorted = true)
        {
            var nsScreens = AppKit.NSScreen.Screens;
            if (nsScreens == null)
            {
                return null;
            }

            var screens = nsScreens.Select(c => new Screen(c));

            if (sorted)
            {
                screens = screens.OrderBy(c => c.Bounds.Left).ThenBy(c => c.Bounds.Top);
            }

            return screens.ToArray();
        }

        public Core.IScreen GetDestinationScreen(DisplayMonitor displayMonitor)
        {
            // Current uses the screen holding the main window and ignores the user setting.
            if (displayMonitor == DisplayMonitor.Current)
            {
                return GetMainDestinationScreen();
            }

            var screens = GetAllScreens();

            if (screens == null)
            {
                return null;
            }

            // Sorting can move the primary screen to any position; fall back to the first sorted
            // entry if none matches.
            var primaryScreen = screens.FirstOrDefault(c => c.Primary);
            if (primaryScreen == null)
            {
                primaryScreen = screens[0];
            }

            if (displayMonitor == DisplayMonitor.Same)
            {
                // Same defers to the user's default setting, which is then matched against the
                // cases below.
                displayMonitor = OptionManager.Options.DefaultDisplayMonitor;
            }

            if (displayMonitor == DisplayMonitor.Primary)
            {
                return primaryScreen;
            }

            if (displayMonitor == DisplayMonitor.FirstAvailable && screens.Length > 1)
            {
                // Uses AppKit order, not the sorted order, so this is the first screen after the
                // primary one.
                return GetAllScreens(false)[1];
            }

            // MonitorN counts in sorted order, so Monitor1 is the leftmost screen and not
            // necessarily the primary one.
            if (displayMonitor == DisplayMonitor.Monitor1 && screens.Length >= 1)
            {
                return screens[0];
            }

            if (displayMonitor == DisplayMonitor.Monitor2 && screens.Length >= 2)
            {
                return screens[1];
            }

            if (displayMonitor == DisplayMonitor.Monitor3 && screens.Length >= 3)
            {
                return screens[2];
            }

            if (displayMonitor == DisplayMonitor.Monitor4 && screens.Length >= 4)
            {
                return screens[3];
            }

            if (displayMonitor == DisplayMonitor.Monitor5 && screens.Length >= 5)
            {
                return screens[4];
            }

            if (displayMonitor == DisplayMonitor.Monitor6 && screens.Length >= 6)
            {
                return screens[5];
            }

            // Other values, and monitor numbers beyond the attached count, fall back to the
            // primary screen.
            return primaryScreen;
        }

        /// <summary>
        /// The zero based index, in sorted order, of the screen GetDestinationScreen picks; -1 without screens.
        /// </summary>
        public int GetDestinationScreenNumber(DisplayMonitor displayMonitor)
        {
            var screens = GetAllScreens();
            var screen = GetDestinationScreen(displayMonitor);
            if (screens == null || screen == null)
            {
                return -1;
            }

            return System.Math.Max(0, System.Array.FindIndex(screens, c => c.Bounds.Left == screen.Bounds.Left && c.Bounds.Top == screen.Bounds.Top));
        }

        public Core.IScreen GetMainDestinationScreen()
        {
            if (AppKit.NSApplication.SharedApplication == null
                || AppKit.NSApplication.SharedApplication.MainWindow == null
                || AppKit.NSApplication.SharedApplication.MainWindow.Screen == null)
            {
                // Without a main window on a screen, AppKit's main screen is used instead.
                return new Screen(AppKit.NSScreen.MainScreen);
            }
            
            return new Screen(AppKit.NSApplication.SharedApplication.MainWindow.Screen);
        }

        public void MoveToDisplayMonitor(Core.IWindow window, DisplayMonitor displayMonitor)
        {
            var nativeWindow = window.ToNSWindow();
            if (nativeWindow == null)
            {
                return;
            }

            // Resolved through the Kernel service, not through this instance.
            var screen = Daldevel.RemoteDesktopManager.Kernel.ScreenHelperService.GetDestinationScreen(displayMonitor);
            if (screen == null)
            {
                return;
            }
            
            // The window fills the screen's whole frame, including the menu bar and Dock areas,
            // and the change is animated.
            nativeWindow.SetFrame(screen.Bounds.GetSource(), true);
        }
    }
}
