/*
 * Decides whether diagnostic text reaches a profiling viewer window, based on the debug and
 * profiler levels in the options and on whether that window exists and is visible. ShowViewer
 * creates the window lazily. Until it has been called, logging is dropped and IsRemoteEnabled is
 * false. ShowProfiles formats the collected timings into one message box.
 */
using System.Collections;
using System.Text;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;



namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ProfileManager
    {
        public const string CLEAR = "~~CLEAR~~";

        static ProfilingViewerWindowController _viewer;
        static readonly Hashtable _starts = new Hashtable();
        /// <summary>
        /// Maps string names to millisecond counts; ShowProfiles casts each value to int, so any
        /// other value type throws InvalidCastException there.
        /// </summary>
        static readonly Hashtable _profiles = new Hashtable();

        public static bool IsDebugEnabled => OptionManager.Options.DebugLevel != DebugLevel.None;
        public static bool IsProfilerLevel(ProfilerLevel level) => OptionManager.Options.IsProfilerLevel(level);

        /// <summary>
        /// Filters on the debug level first, then calls the ProfilerLevel overload with its default
        /// Debug level, so the text still needs a visible viewer.
        /// </summary>
        public static void LogDebug(string text, DebugLevel level)
        {
            if (!OptionManager.Options.IsDebugLevel(level)) return;
            LogDebug(text);
        }

        public static bool IsRemoteEnabled
        {
            get
            {
                if (_viewer == null) return false;
                return OptionManager.Options.IsProfilerLevel(ProfilerLevel.Remote);
            }
        }

        public static bool IsEnabled
        {
            get
            {
                // The Profiling debug level turns profiling on even when no viewer exists.
                if (OptionManager.Options.IsDebugLevel(DebugLevel.Profiling)) return true;
                if (_viewer == null) return false;
                return _viewer.Visible;
            }
        }

        public static ProfilingViewerWindowController Viewer => _viewer; 

        public static bool Visible
        {
            get
            {
                if (_viewer == null) return false;
                return _viewer.Visible;
            }
        }

        /// <summary>
        /// One call can write to both panes: the profiler pane when the level passes, and the debug
        /// pane only for Debug-level text with the Profiling debug option on.
        /// </summary>
        public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Debug)
        {
            if (_viewer == null || !_viewer.Visible) return;

            if (IsProfilerLevel(level))
            {
                _viewer.LogProfiler(text);
            }
            if (level == ProfilerLevel.Debug)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.Profiling))
                {
                    _viewer.LogDebug(text);
                }
            }
        }

        public static void ShowProfiles()
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Profiling)) return;

            var builder = new StringBuilder();
            foreach (DictionaryEntry d in _profiles)
            {
                string key = d.Key.ToString();
                int value = (int)_profiles[key];
                // For example, key "Load" with value 120 becomes the line "Load : 120 msec".
                builder.AppendLine($"{key} : {value} msec");
            }
            UIService.ShowMessage(builder.ToString());
        }

        public static void ShowViewer()
        {
            if (_viewer == null)
                _viewer = new ProfilingViewerWindowController();

            NSObject sender = new NSObject();
            // The log is cleared only when the window is hidden, so reopening starts empty while
            // an already open window keeps its log and is just brought forward.
            if (!_viewer.Visible)
            {
                _viewer.ClearAll();
                _viewer.ShowWindow(sender);
            }

            _viewer.Window.MakeKeyAndOrderFront(sender);
        }
    }
}
