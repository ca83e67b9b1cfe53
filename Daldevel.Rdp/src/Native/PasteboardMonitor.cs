using AppKit;
using Daldevel.NativeSessions;

namespace Daldevel.Rdp.Native;

/// <summary>
/// Watches the general pasteboard: its change count is read twice a second on the main thread,
/// and a count other than the last one seen is reported.
/// </summary>
internal sealed class PasteboardMonitor
{
    internal delegate void PasteboardChangedEventHandler(uint changeCount);

    private static readonly Lazy<PasteboardMonitor> instance = new(() => new PasteboardMonitor());

    private readonly Timer timer;

    private PasteboardMonitor()
    {
        Pasteboard = NSPasteboard.GeneralPasteboard;
        ChangeCount = (uint)Pasteboard.ChangeCount;
        timer = new Timer(_ => Poll(), null, TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(500));
    }

    internal event PasteboardChangedEventHandler OnPasteboardChanged;

    public static PasteboardMonitor Instance => instance.Value;

    public NSPasteboard Pasteboard { get; }

    /// <summary>
    /// The last change count seen; set it after writing to the pasteboard, so that write is not
    /// reported.
    /// </summary>
    public uint ChangeCount { get; set; }

    private void Poll()
    {
        uint current = 0;
        MainThread.InvokeOnMainThread(() => current = (uint)Pasteboard.ChangeCount);

        if (current != ChangeCount)
        {
            ChangeCount = current;
            OnPasteboardChanged?.Invoke(current);
        }
    }
}
