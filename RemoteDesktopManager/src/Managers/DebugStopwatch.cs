/*
 * Times a block of code and writes its elapsed milliseconds to the debug log when it is disposed,
 * usually at the end of a using block. An instance built with no arguments, or built while
 * profiling is off, runs no timer and writes nothing on dispose, so callers can create one
 * unconditionally. Pause and Run stop and restart the same timer to leave waits out of the total.
 * Each line written is indented four spaces per Indent level and can end with run and item counts.
 */
using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class DebugStopwatch : IDisposable
    {
        #region Delegates

        public delegate void DisposingEventHandler(DebugStopwatch stopWatch);

        #endregion

        #region Events

        /// <summary>
        /// Raised at the start of Dispose, before the profiling check, so listeners hear of
        /// disposal even from a stopwatch that timed nothing.
        /// </summary>
        public event DisposingEventHandler Disposing;

        #endregion

        #region Constructors

        /// <summary>
        /// _disable makes Pause, Run and WriteStartMessage return at once, and Dispose stops right
        /// after raising Disposing.
        /// </summary>
        public DebugStopwatch()
        {
            _disable = true;
            _profilingEnabled = false;
        }

        public DebugStopwatch(string name, bool writeStartMessage = false, int indent = 0)
            : this(name, writeStartMessage, true, indent, null, false)
        {
        }

        public DebugStopwatch(string name, bool writeStartMessage, bool start, int indent, DebugStopwatch parent = null, bool showRunCount = false)
        {
            // When profiling is off the constructor stops here and _stopwatch stays null, which
            // Pause and Run check before touching it.
            _profilingEnabled = DebugStopwatchManager.IsProfilingEnabled;
            if (!_profilingEnabled) return;
            _showRunCount = showRunCount;
            Name = name;
            Parent = parent;
            Indent = indent;
            _stopwatch = new Stopwatch();
            StartAndMessage(start, writeStartMessage);
        }

        #endregion

        #region Properties

        public int Count { get; set; }
        /// <summary>Written to the debug file even when the stopwatch debug level is off.</summary>
        public bool ForceOutput { get; set; }
        public int Indent { get; set; }
        public string Name { get; private set; }
        public DebugStopwatch Parent { get; set; }

        #endregion

        #region Methods

        public void Dispose()
        {
            if (Disposing != null)
            {
                Disposing(this);
            }
            if (!_profilingEnabled) return;

            _stopwatch.Stop();
            if (string.IsNullOrEmpty(Name))
            {
                WriteMessage("⌚ {0}", _stopwatch.ElapsedMilliseconds);
            }
            else
            {
                WriteMessage("⌚ {0} : {1}", Name, _stopwatch.ElapsedMilliseconds);
            }
        }

        public void Pause()
        {
            if (_disable) return;

            if (_stopwatch != null)
            {
                _stopwatch.Stop();
            }
        }

        public void Run(bool showCount = false)
        {
            if (_disable) return;

            // The |= keeps run counting on once any call asks for it; only the ShowRunCount setter
            // turns it off. Every call adds one to _runCount, whether or not the count is shown.
            _showRunCount |= showCount;
            _runCount++;
            if (_stopwatch != null)
            {
                _stopwatch.Start();
            }
        }

        public void WriteStartMessage()
        {
            if (_disable) return;
            // _startMessage makes the arrow line appear at most once, even when the constructor
            // and later nested Create calls both ask for it.
            if (_startMessage)
            {
                return;
            }
            _startMessage = true;
            WriteMessage("↝ {0}", Name);
        }

        private void StartAndMessage(bool start, bool writeStartMessage)
        {
            if (_disable) return;
            if (!start)
            {
                return;
            }
            // The start message is written before Start, so the time spent logging it is not part
            // of the elapsed total.
            if (writeStartMessage)
            {
                WriteStartMessage();
            }
            _stopwatch.Start();
        }

        private void WriteMessage(string message, params object[] args)
        {
            // Example: with Indent 2, run count shown after 3 runs and Count 0, the text '⌚ Load :
            // 120' gets eight spaces in front and ' ✖3' after it; a thread prefix is then added
            // ahead of the spaces.
            var result = string.Format(message, args);
            if (Indent > 0)
            {
                result = new string(' ', Indent * 4) + result;
            }
            if (_showRunCount)
            {
                result = string.Format("{0} ✖{1}", result, _runCount);
            }
            if (Count != 0)
            {
                result = string.Format("{0} ✖{1}", result, Count);
            }
            LogManager.LogDebug(DebugStopwatchManager.AppendThreadId(result), DebugLevel.StopWatch, ForceOutput);
        }

        #endregion

        private readonly bool _disable;
        private readonly bool _profilingEnabled;
        private readonly Stopwatch _stopwatch;
        private int _runCount;
        private bool _showRunCount;

        public bool ShowRunCount
        {
            get { return _showRunCount; }
            set { _showRunCount = value; }
        }

        private bool _startMessage;
    }
}
