/*
 * Maps the application's DisplayMonitor setting onto the GDK monitors of the default display and
 * moves windows there. GetAllScreens reads the monitors and, by default, sorts them left to right
 * and then top to bottom. GetDestinationScreen copies them into the private ConvertedScreen and
 * ConvertedRectangle types, which carry geometry as doubles behind IScreen and IRectangle, then
 * picks one by setting, falling back to the primary or first monitor. GetDestinationScreenNumber
 * gives an index for the same settings, and MoveToDisplayMonitor places a GDK window at the chosen
 * screen's top left corner. Nothing is cached; each call queries the display afresh.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Rectangle = Gdk.Rectangle;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ScreenHelperService : IScreenHelperService
    {
        public string ServiceName => nameof(ScreenHelperService);

        /// <summary>
        /// Fills a list by index up to the default display's monitor count, then rewraps each
        /// monitor from its native handle. With sorted true, monitors at Left 1920 and Left 0 come
        /// back with the Left 0 one first, and equal Left values are ordered by Top.
        /// </summary>
        public Monitor[] GetAllScreens(bool sorted = true)
        {
            var screens = new List<Monitor>();

            Display display = Display.Default;
            var screensCount = display.NMonitors;

            for (var i = 0; i < screensCount; i++)
                screens.Add(display.GetMonitor(i));

            // Select and the optional OrderBy are deferred, so the rewrapping and sorting run only
            // when ToArray enumerates them.
            var sortedScreens = screens.Select(s => new Monitor(s.Handle));
            if (sorted)
                sortedScreens = sortedScreens.OrderBy(s => s.Geometry.Left).ThenBy(s => s.Geometry.Top);

            return sortedScreens.ToArray();
        }

        /// <summary>
        /// Default is first resolved through the saved options, and MainClient returns the main
        /// window's screen before any monitor list is built.
        /// </summary>
        public IScreen GetDestinationScreen(DisplayMonitor displayMonitor)
        {
            if (displayMonitor == DisplayMonitor.Default)
                displayMonitor = OptionManager.Options.DefaultDisplayMonitor;

            if (displayMonitor == DisplayMonitor.MainClient)
                return GetMainDestinationScreen();

            var screens = GetAllScreens();

            if (screens == null)
                return null;

            // Each monitor becomes a ConvertedScreen holding its full geometry as bounds, its
            // primary flag and its work area, so the indexes here follow the sorted order of
            // screens.
            var convertedScreens = new ConvertedScreen[screens.Length];

            for (int i = 0; i < screens.Length; i++)
            {
                var screen = screens[i];
                convertedScreens[i] = new ConvertedScreen(new ConvertedRectangle()
                {
                    Bottom = screen.Geometry.Bottom,
                    Height = screen.Geometry.Height,
                    Left = screen.Geometry.Left,
                    Right = screen.Geometry.Right,
                    Top = screen.Geometry.Top,
                    Width = screen.Geometry.Width,
                    X = screen.Geometry.X,
                    Y = screen.Geometry.Y
                }, screen.IsPrimary, new ConvertedRectangle(screen.Workarea));
            }

            // The primary monitor is the fallback, or the first sorted one if none reports
            // primary; with no monitors at all, convertedScreens[0] throws
            // IndexOutOfRangeException.
            var defaultScreen = convertedScreens.FirstOrDefault(s => s.Primary);

            if (defaultScreen == null)
                defaultScreen = convertedScreens[0];

            if (displayMonitor == DisplayMonitor.Default)
                displayMonitor = OptionManager.Options.DefaultDisplayMonitor;

            if (displayMonitor == DisplayMonitor.SameAsMRDM)
                return defaultScreen;

            // This choice takes index 1 of an unsorted list, so it follows the display's own
            // monitor order, not the left-to-right order used elsewhere. With a single monitor it
            // skips this branch, matches no case in the switch and returns the fallback screen.
            if (displayMonitor == DisplayMonitor.MonitorAboveMRDM && screens.Length > 1)
            {
                var screen = GetAllScreens(false)[1];
                var convertedScreen = new ConvertedScreen(new ConvertedRectangle()
                {
                    Bottom = screen.Geometry.Bottom,
                    Height = screen.Geometry.Height,
                    Left = screen.Geometry.Left,
                    Right = screen.Geometry.Right,
                    Top = screen.Geometry.Top,
                    Width = screen.Geometry.Width,
                    X = screen.Geometry.X,
                    Y = screen.Geometry.Y
                }, screen.IsPrimary, new ConvertedRectangle(screen.Workarea));
                return convertedScreen;
            }

            // Monitor1 to Monitor6 pick that position in sorted order when enough monitors exist;
            // for example, Monitor3 with two monitors breaks out of the switch and returns the
            // fallback screen.
            switch (displayMonitor)
            {
                case DisplayMonitor.Monitor1:
                    if (screens.Length >= 1)
                        return convertedScreens[0];
                    break;
                case DisplayMonitor.Monitor2:
                    if (screens.Length > 1)
                        return convertedScreens[1];
                    break;
                case DisplayMonitor.Monitor3:
                    if (screens.Length > 2)
                        return convertedScreens[2];
                    break;
                case DisplayMonitor.Monitor4:
                    if (screens.Length > 3)
                        return convertedScreens[3];
                    break;
                case DisplayMonitor.Monitor5:
                    if (screens.Length > 4)
                        return convertedScreens[4];
                    break;
                case DisplayMonitor.Monitor6:
                    if (screens.Length > 5)
                        return convertedScreens[5];
                    break;
            }

            return defaultScreen;
        }

        /// <summary>
        /// None and MainClient have no numbered screen and give -1; other settings resolve as in
        /// GetDestinationScreen but return a position instead of a screen.
        /// </summary>
        public int GetDestinationScreenNumber(DisplayMonitor displayMonitor)
        {
            if (displayMonitor == DisplayMonitor.None || displayMonitor == DisplayMonitor.MainClient)
                return -1;

            var screens = GetAllScreens();

            if (screens == null)
                return -1;

            if (displayMonitor == DisplayMonitor.Default)
                displayMonitor = OptionManager.Options.DefaultDisplayMonitor;

            // Returns the sorted position of the primary monitor, or 0 when none is primary, matching
            // GetDestinationScreen.
            if (displayMonitor == DisplayMonitor.SameAsMRDM)
            {
                var primaryIndex = System.Array.FindIndex(screens, s => s.IsPrimary);
                return primaryIndex >= 0 ? primaryIndex : 0;
            }

            // With more than one monitor this choice maps to index 1; with one monitor it falls
            // through to the final return of 0.
            if (displayMonitor == DisplayMonitor.MonitorAboveMRDM && screens.Length > 1)
            {
                return 1;
            }

            // A numbered choice beyond the monitor count, such as Monitor4 on three monitors,
            // breaks out of the switch and returns 0.
            switch (displayMonitor)
            {
                case DisplayMonitor.Monitor1:
                    if (screens.Length >= 1)
                        return 0;
                    break;
                case DisplayMonitor.Monitor2:
                    if (screens.Length > 1)
                        return 1;
                    break;
                case DisplayMonitor.Monitor3:
                    if (screens.Length > 2)
                        return 2;
                    break;
                case DisplayMonitor.Monitor4:
                    if (screens.Length > 3)
                        return 3;
                    break;
                case DisplayMonitor.Monitor5:
                    if (screens.Length > 4)
                        return 4;
                    break;
                case DisplayMonitor.Monitor6:
                    if (screens.Length > 5)
                        return 5;
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Uses the monitor holding the main window when that window reports a screen, and
        /// otherwise the default display's primary monitor; either one is wrapped through
        /// ConvertedScreen's Monitor constructor.
        /// </summary>
        public IScreen GetMainDestinationScreen()
        {
            if (UIManager.FrmMain.GetMainWindow()?.Screen == null)
            {
                return new ConvertedScreen(DisplayManager.Get().DefaultDisplay.PrimaryMonitor);
            }

            return new ConvertedScreen(DisplayManager.Get().DefaultDisplay.GetMonitorAtWindow(UIManager.FrmMain.GetMainWindow()));

        }

        /// <summary>
        /// Returns without acting when the window is not a GDK window or no destination screen is
        /// found. Only the position changes; the size is left as is.
        /// </summary>
        public void MoveToDisplayMonitor(IWindow window, DisplayMonitor displayMonitor)
        {
            if (!(window is Gdk.Window gdkWindow))
                return;

            var destinationScreen = Kernel.ScreenHelperService.GetDestinationScreen(displayMonitor);
            if (destinationScreen == null)
                return;

            // Moves the window passed in to the destination's top left corner, and casts the double
            // coordinates to int.
            gdkWindow.Move((int)destinationScreen.Bounds.X, (int)destinationScreen.Bounds.Y);
        }

        /// <summary>
        /// IScreen snapshot built either from parts or straight from a GDK Monitor, with geometry
        /// copied into Bounds and the work area into WorkingArea; CaptionHeight is never assigned,
        /// so it stays 0.
        /// </summary>
        private class ConvertedScreen : IScreen
        {
            public ConvertedScreen(ConvertedRectangle bounds, bool isPrimary, ConvertedRectangle workingArea)
            {
                Bounds = bounds;
                Primary = isPrimary;
                WorkingArea = workingArea;
            }

            public ConvertedScreen(Monitor monitor)
            {
                Bounds = new ConvertedRectangle()
                {
                    Bottom = monitor.Geometry.Bottom,
                    Height = monitor.Geometry.Height,
                    Left = monitor.Geometry.Left,
                    Right = monitor.Geometry.Right,
                    Top = monitor.Geometry.Top,
                    Width = monitor.Geometry.Width,
                    X = monitor.Geometry.X,
                    Y = monitor.Geometry.Y
                };
                Primary = monitor.IsPrimary;
                WorkingArea = new ConvertedRectangle(monitor.Workarea);
            }

            public double CaptionHeight { get; }
            public IRectangle Bounds { get; }
            public bool Primary { get; }
            public IRectangle WorkingArea { get; }
        }

        /// <summary>
        /// Holds a rectangle's edges and size as doubles. The parameterless constructor leaves
        /// every value at 0 for use with initializers, while the other copies each value from a GDK
        /// rectangle.
        /// </summary>
        private class ConvertedRectangle : IRectangle
        {
            public ConvertedRectangle() { }

            public ConvertedRectangle(Rectangle rectangle)
            {
                Bottom = rectangle.Bottom;
                Height = rectangle.Height;
                Left = rectangle.Left;
                Right = rectangle.Right;
                Top = rectangle.Top;
                Width = rectangle.Width;
                X = rectangle.X;
                Y = rectangle.Y;
            }

            public double Bottom { get; set; }
            public double Height { get; set; }
            public double Left { get; set; }
            public double Right { get; set; }
            public double Top { get; set; }
            public double Width { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
        }
    }
}
