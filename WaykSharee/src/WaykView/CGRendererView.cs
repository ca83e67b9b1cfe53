/*
 * An AppKit view that shows a pixel buffer it takes ownership of: Initialize wraps the buffer in a
 * CoreGraphics bitmap context, and DrawRect snapshots that context into an image drawn scaled to
 * the view's bounds. Until Initialize has run, drawing does nothing.
 */
using AppKit;
using System;
using Foundation;
using CoreGraphics;
using SpriteKit;

namespace WaykView
{
   public class CGRendererView : NSView, IRendererView
   {
      CGBitmapContext bmpContext;

      public IMemoryBuffer MemoryBuffer { get; private set; }      
      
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

      /// <summary>
      /// Disposes any previous context and buffer before taking the new buffer. The context uses 8
      /// bits per component and 4 bytes per pixel with no row padding, so a width of 1920 needs
      /// 7680 bytes per row. ByteOrder32Little with NoneSkipFirst lays out each pixel in memory as
      /// blue, green, red and an ignored byte.
      /// </summary>
      public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight)
      {
         bmpContext?.Dispose();
         if (MemoryBuffer != null) { MemoryBuffer.Dispose(); };

         MemoryBuffer = memoryBuffer;

         bmpContext = new CGBitmapContext(
            MemoryBuffer.Handle,
            (nint)newWidth,
            (nint)newHeight,
            (nint)8,
            (nint)(newWidth * 4),
            CGColorSpace.CreateDeviceRGB(),
            CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
      }
      
      /// <summary>
      /// The whole image is stretched to Bounds while the clip limits painting to the dirty
      /// rectangle, so only that area changes on screen.
      /// </summary>
      public override void DrawRect(CGRect dirtyRect)
      {
         if (bmpContext == null) return;

         using (CGImage image = bmpContext.ToImage())
         {
            CGContext context = NSGraphicsContext.CurrentContext.CGContext;
            context.SaveState();
            context.ClipToRect(new CGRect(dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height));
            context.DrawImage(new CGRect(0, 0, Bounds.Width, Bounds.Height), image);
            context.RestoreState();
         }
      }

      /// <summary>
      /// The context and buffer are released only when the view is disposed explicitly, not from a
      /// finalizer.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);

         if (disposing)
         {
            bmpContext?.Dispose();
            if (MemoryBuffer != null) MemoryBuffer.Dispose();
         }
      }

      public void RegionUpdated(CGRect rect)
      {
      }
   }
}
