using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// ClipboardManager's call forms with the engine first, as the front end writes them. The
    /// clipboard is one for every engine, so the copy is the same as ClipboardManager's own.
    /// </summary>
    internal static class ClipboardManagerCallForms
    {
        extension(ClipboardManager)
        {
            internal static bool Copy(ConnectionEngine engine, string value, bool isSensitive = false, bool showEmptyMessage = false,
                ClipboardCopyMethod forceMethod = ClipboardCopyMethod.Undefined)
            {
                return ClipboardManager.Copy(value, isSensitive, showEmptyMessage, forceMethod);
            }

            internal static bool Copy(ConnectionEngine engine, (string, bool)[] properties, bool showEmptyMessage = false)
            {
                return ClipboardManager.Copy(properties, showEmptyMessage);
            }

            /// <summary>
            /// Copies the entries, the current selection telling which of them were picked.
            /// </summary>
            internal static void Copy(ConnectionEngine engine, Connection[] connections, Connection[] currentSelection, ConnectionCopyParameters copyParameters)
            {
                ClipboardService.Copy(connections, currentSelection, copyParameters);
            }

            /// <summary>
            /// Pastes the copied entries into the group; the entries made, or none.
            /// </summary>
            internal static Connection[] Paste(ConnectionEngine engine, string currentGroup)
            {
                return ClipboardService.Paste(currentGroup);
            }
        }
    }
}
