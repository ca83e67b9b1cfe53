#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Timer = System.Timers.Timer;

#endregion

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Polls the general pasteboard every 500 ms while at least one observer is registered and
    /// reports new plain text to all observers.
    /// </summary>
    public static class PasteboardHelper
    {
        public delegate void PasteboardDelegate(string text);

        private static List<PasteboardDelegate> _observers = new List<PasteboardDelegate>();

        private static Timer _timer = new Timer(500);
        private static nint _lastChangeNumber = 0;

        static PasteboardHelper()
        {
            // One-shot timer; CheckPasteboard restarts it in its finally block, so a slow check
            // never overlaps the next one.
            _timer.AutoReset = false;
            // The pasteboard is read and observers are called through the UI service, not on the
            // timer thread.
            _timer.Elapsed += (sender, e) => Kernel.UIService.Invoke(() => CheckPasteboard());
        }

        public static string PasteboardContent { get; private set; }

        public static void RegisterCallback(PasteboardDelegate callback)
        {
            // The same callback may be added twice and is then called twice per change.
            _observers.Add(callback);
            _timer.Enabled = true;
        }

        public static void UnregisterCallback(PasteboardDelegate callback)
        {
            if (_observers.Contains(callback))
            {
                _observers.Remove(callback);
            }

            if (_observers.Count == 0)
            {
                _timer.Enabled = false;
            }
        }

        private static void CheckPasteboard()
        {
            try
            {
                var generalPasteboard = NSPasteboard.GeneralPasteboard;
                var changeNumber = generalPasteboard.ChangeCount;

                // The change count moves on every pasteboard write, so an unchanged count means no
                // new content since the last poll.
                if (changeNumber == _lastChangeNumber)
                {
                    return;
                }

                // Stored before the text check, so a change without plain text is not checked
                // again.
                _lastChangeNumber = changeNumber;

                var pasteboardItems = generalPasteboard.PasteboardItems;

                if (pasteboardItems.Length < 1)
                {
                    return;
                }

                // Only the first item's types decide; text in later items is ignored.
                foreach (var type in pasteboardItems[0].Types)
                {
                    if (type == "public.utf8-plain-text")
                    {
                        PasteboardContent = generalPasteboard.GetStringForType(NSPasteboard.NSStringType);

                        // Iterates over a copy so a callback may unregister itself during the
                        // loop.
                        foreach (var callback in _observers.ToArray())
                        {
                            callback(PasteboardContent);
                        }

                        return;
                    }
                }
            }
            finally
            {
                _timer.Start();
            }
        }
    }
}
