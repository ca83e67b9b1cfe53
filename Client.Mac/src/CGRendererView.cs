/*
 * Shows a remote screen on the Mac through Core Graphics. Initialize wraps a caller-supplied pixel
 * buffer in a bitmap context, and DrawRect snapshots that context into an image and paints it
 * scaled to the view. The view owns the buffer from then on and disposes it on re-initialization
 * or disposal.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CGRendererView")]
    public class CGRendererView : NSView, IRendererView
    {
        /// <summary>
        /// Draws straight into MemoryBuffer's memory, so it must be released before that buffer is
        /// disposed.
        /// </summary>
        private CGBitmapContext bitmapContext;
        private IMemoryBuffer memoryBuffer;

        public CGRendererView()
        {

        }

        public CGRendererView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CGRendererView(NSCoder coder) : base(coder)
        {
        }

        public IMemoryBuffer MemoryBuffer
        {
            get => memoryBuffer;
            private set => memoryBuffer = value;
        }

        /// <summary>
        /// Disposes the previous context and buffer first, so a view can be re-initialized for a
        /// new screen size. The buffer must hold newWidth * newHeight four-byte pixels.
        /// </summary>
        public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight)
        {
            bitmapContext?.Dispose();
            bitmapContext = null;

            if (MemoryBuffer != null)
            {
                MemoryBuffer.Dispose();
                MemoryBuffer = null;
            }

            MemoryBuffer = memoryBuffer;

            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                // Uses 8 bits per channel with a row stride of width * 4, e.g. 1024 pixels gives
                // 4096 bytes per row. The skipped-first alpha and 32-bit little-endian order give
                // B, G, R, X in memory.
                bitmapContext = new CGBitmapContext(MemoryBuffer.Handle, newWidth, newHeight, 8, newWidth * 4, colorSpace, (CGBitmapFlags)CGImageAlphaInfo.NoneSkipFirst |(CGBitmapFlags)CGImageByteOrderInfo.ByteOrder32Little);
            }
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            if (bitmapContext == null)
            {
                return;
            }

            CGContext context = NSGraphicsContext.CurrentContext.GetCGContext();
            context.SaveState();
            context.ClipToRect(dirtyRect);
            // The image is rebuilt on every draw, so each draw shows the buffer's current
            // contents.
            using (var image = bitmapContext.ToImage())
            {
                context.DrawImage(new CGRect(0, 0, Bounds.Width, Bounds.Height), image);
            }

            context.RestoreState();
        }

        public void RegionUpdated(CGRect rect)
        {

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The context goes before the buffer it points into.
            bitmapContext?.Dispose();
            bitmapContext = null;

            if (MemoryBuffer != null)
            {
                MemoryBuffer.Dispose();
                MemoryBuffer = null;
            }
        }
    }
}
