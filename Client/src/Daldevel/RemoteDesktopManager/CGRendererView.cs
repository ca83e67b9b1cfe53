/*
 * Shows a pixel buffer in a Cocoa view. It wraps the buffer's memory in a Core Graphics bitmap
 * context and draws an image of that context on each redraw, stretched to the view bounds.
 * Initialize must run before anything is drawn; until then DrawRect returns at once.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CGRendererView")]
    public class CGRendererView : NSView, IRendererView
    {
        CGBitmapContext bitmap;
        IMemoryBuffer memoryBuffer;

        public CGRendererView ()
        {
            ;
        }

        public CGRendererView (IntPtr handle) : base (handle)
        {
            ;
        }

        [Export ("initWithCoder:")]
        public CGRendererView (NSCoder coder) : base (coder)
        {
            ;
        }

        public IMemoryBuffer MemoryBuffer
        {
            get { return memoryBuffer; }
            private set { memoryBuffer = value; }
        }

        /// <summary>
        /// Takes ownership of memoryBuffer and disposes the previous bitmap and buffer. The bitmap
        /// goes first because it points into the old buffer's memory.
        /// </summary>
        public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight) {
            bitmap?.Dispose ();
            bitmap = null;
            if (MemoryBuffer != null) {
                MemoryBuffer.Dispose ();
                MemoryBuffer = null;
            }

            MemoryBuffer = memoryBuffer;

            // Create bitmap
            using (var colorSpace = CGColorSpace.CreateDeviceRGB ()) {
                // Uses 8 bits per channel and 4 bytes per pixel, so a 1024-pixel row is 4096
                // bytes. With NoneSkipFirst and 32-bit little-endian order, each pixel is stored
                // in memory as blue, green, red, then an ignored byte.
                bitmap = new CGBitmapContext (MemoryBuffer.Handle, newWidth, newHeight, 8, newWidth * 4, colorSpace, CGBitmapFlags.NoneSkipFirst | CGBitmapFlags.ByteOrder32Little);
            }
        }

        public override void DrawRect (CGRect dirtyRect) {
            if (bitmap == null) {
                return;
            }
           
            var context = NSGraphicsContext.CurrentContext.GetCGContext();
            context.SaveState();
            context.ClipToRect(dirtyRect);

            using (var image = bitmap.ToImage ()) {
                // The whole bitmap is scaled into the full bounds, and the clip set above limits
                // the drawing to the dirty area.
                context.DrawImage (new CGRect(0, 0, Bounds.Width, Bounds.Height), image);
            }

            context.RestoreState ();
        }
            
        public void RegionUpdated (CGRect rect) {
            
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);
            bitmap?.Dispose ();
            bitmap = null;
            if (MemoryBuffer != null) {
                MemoryBuffer.Dispose ();
                MemoryBuffer = null;
            }
        }
    }
}
