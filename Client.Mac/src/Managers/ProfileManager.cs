/*
 * Holds the profiling viewer window in static state and routes debug and profiler text into it
 * according to the option levels. Text is logged only while the viewer exists and is visible.
 * ShowViewer creates the viewer on first use and clears it each time it is reopened from hidden.
 * ShowProfiles reports the custom profile counts in a message box, but only at the EnableAll debug
 * level.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Collections;
    using System.Text;
    using Foundation;
    using AppKit;

    using Daldevel.RemoteDesktopManager;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Business;

    public static partial class ProfileManager
    {
        public const string CLEAR = "~~CLEAR~~";

        private static ProfilingViewerWindowController _viewer;

        private static readonly Hashtable _uniqueProfiles = new Hashtable();
        /// <summary>
        /// ShowProfiles reads each value of this table as an int, so entries are profile IDs mapped
        /// to counts.
        /// </summary>
        private static readonly Hashtable _customProfiles = new Hashtable();

        /// <summary>
        /// The viewer only has to exist here, not be visible, unlike IsEnabled and LogDebug.
        /// </summary>
        public static bool IsRemoteEnabled => Viewer != null && OptionManager.Options.IsProfilerLevel(ProfilerLevel.RemoteClientProfiler);

        public static bool IsEnabled
        {
            get
            {
                // The EnableAll debug level counts as enabled even when no viewer has been
                // created.
                if (OptionManager.Options.IsDebugLevel(DebugLevel.EnableAll)) return true;
                if (Viewer == null) return false;
                return Viewer.Visible;
            }
        }

        public static ProfilingViewerWindowController Viewer { get => _viewer; set => _viewer = value; }

        public static bool Visible
        {
            get
            {
                if (Viewer == null) return false;
                return Viewer.Visible;
            }
        }

        public static bool IsProfilerLevel(ProfilerLevel level)
        {
            return OptionManager.Options.IsProfilerLevel(level);
        }

        /// <summary>
        /// Even at EnableAll nothing is logged while the viewer is missing or hidden. Debug-level
        /// text can reach both the profiler pane and the debug pane.
        /// </summary>
        public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Debug)
        {
            if (Viewer == null || !Viewer.Visible) return;

            if (IsProfilerLevel(level))
            {
                Viewer.LogProfiler(text);
            }

            if (level == ProfilerLevel.Debug)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.EnableAll))
                {
                    Viewer.LogDebug(text);
                }
            }
        }

        /// <summary>
        /// Builds one line per entry in the form "id(count: n) ". An empty table shows an empty
        /// message.
        /// </summary>
        public static void ShowProfiles()
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.EnableAll)) return;

            var sb = new StringBuilder();

            foreach (DictionaryEntry pProfileEntry in _customProfiles)
            {
                var pId = pProfileEntry.Key.ToString();
                var nCount = (int)_customProfiles[pId];
                sb.AppendLine(pId + "(count: " + nCount + ") ");
            }

            UIService.ShowMessage(sb.ToString());
        }

        public static void ShowViewer()
        {
            if (_viewer == null)
            {
                _viewer = new ProfilingViewerWindowController();
            }
            
            var x = new NSObject();
            
            // Old content is cleared only when a hidden viewer is reopened. A visible viewer keeps
            // its log and is just brought to the front.
            if (!_viewer.Visible)
            {
                _viewer.ClearAll();
                _viewer.ShowWindow(x);
            }

            _viewer.Window.MakeKeyAndOrderFront(x);
        }
    }
}
