using AppKit;

namespace Daldevel.Rdp.Native;

/// <summary>
/// Provides the server's clipboard data to the pasteboard only when a type is asked for.
/// </summary>
internal class PasteboardItemProvider : NSPasteboardItemDataProvider
{
    internal delegate void RenderClipboardEventHandler(string type);

    internal event RenderClipboardEventHandler OnRenderClipboard;

    public override void ProvideDataForType(NSPasteboard pasteboard, NSPasteboardItem item, string type)
    {
        OnRenderClipboard?.Invoke(type);
    }

    public override void FinishedWithDataProvider(NSPasteboard pasteboard)
    {
    }
}
