/*
 * Declares a subset of NSView's geometry, cursor, coordinate and redraw members as an interface.
 * ISandboxedFreeRDPView extends it with disposal, image preparation, smart resizing and an IPC
 * exception event.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
    public interface INSView
    {
        NSViewResizingMask AutoresizingMask { get; set; }
        CGRect Bounds { get; set; }
        CGRect Frame { get; set; }
        NSView Superview { get; }
        NSWindow Window { get; }

        void AddCursorRect(CGRect visibleRect, NSCursor cursor);
        CGPoint ConvertPointFromView(CGPoint point, NSView view);
        void DiscardCursorRects();
        bool IsMouseInRect(CGPoint point, CGRect rect);
        void SetFrameSize(CGSize size);
        void SetFrameOrigin(CGPoint origin);
        CGRect VisibleRect();
        void SetNeedsDisplayInRect(CGRect dirtyRect);
    }

	public interface ISandboxedFreeRDPView : INSView
	{
        /// <summary>
        /// Implementers raise this event when an IPC exception occurs.
        /// </summary>
        event IpcExceptionHandler OnIpcException;

        /// <summary>
        /// The interface does not extend IDisposable, so this is a plain method and a using
        /// statement cannot target the interface.
        /// </summary>
        void Dispose();
        void PrepareImage(CoreGraphics.CGRect dirtyRect);
        void SmartResize();
    }
}
