using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The clipboard service's macOS pieces: the general pasteboard.
    /// </summary>
    public partial class ClipboardService
    {
        private const string StringType = "public.utf8-plain-text";

        /// <summary>
        /// The pasteboard type by which macOS clipboard tools know a value they must not record or show.
        /// </summary>
        private const string ConcealedType = "org.nspasteboard.ConcealedType";

        private static NSPasteboard Pasteboard => NSPasteboard.GeneralPasteboard;

        private static nint ChangeCount => Pasteboard.ChangeCount;

        public string GetText() => Pasteboard.GetStringForType(StringType) ?? string.Empty;

        /// <summary>
        /// Puts the text on the pasteboard as it is: an empty text leaves the pasteboard empty of text.
        /// </summary>
        public bool SetText(string value)
        {
            Pasteboard.DeclareTypes(new[] { StringType }, null);
            return Pasteboard.SetStringForType(value ?? string.Empty, StringType);
        }

        private static bool Put(string value, bool isSensitive, int delay)
        {
            var pasteboard = Pasteboard;
            pasteboard.DeclareTypes(isSensitive ? new[] { StringType, ConcealedType } : new[] { StringType }, null);
            if (!pasteboard.SetStringForType(value, StringType))
            {
                return false;
            }

            if (isSensitive)
            {
                pasteboard.SetStringForType(string.Empty, ConcealedType);
            }

            if (delay > 0)
            {
                var changeCount = pasteboard.ChangeCount;
                NSTimer.CreateScheduledTimer(delay, false, _ =>
                {
                    if (pasteboard.ChangeCount == changeCount)
                    {
                        pasteboard.ClearContents();
                    }
                });
            }

            return true;
        }
    }
}
