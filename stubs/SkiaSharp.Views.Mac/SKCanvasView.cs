// Stand-in for SkiaSharp.Views.Mac's SKCanvasView: an NSView (from the macOS stand-in) that draws
// through Skia. DrawRect paints into a raster surface of the view's size, which a caller may read
// back through Snapshot.
using System;
using AppKit;
using CoreGraphics;

namespace SkiaSharp.Views.Mac
{
	public class SKPaintSurfaceEventArgs : EventArgs
	{
		public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
		{
			Surface = surface;
			Info = info;
		}

		public SKSurface Surface { get; }

		public SKImageInfo Info { get; }
	}

	public class SKCanvasView : NSView
	{
		public SKCanvasView() { }

		public SKCanvasView(IntPtr handle) : base(handle) { }

		public SKCanvasView(CGRect frame) : base(frame) { }

		public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

		/// <summary>
		/// Draws in view points rather than backing pixels; the stand-in has a scale of 1 either way.
		/// </summary>
		public bool IgnorePixelScaling { get; set; }

		public SKSize CanvasSize { get; private set; }

		/// <summary>
		/// What the last DrawRect painted.
		/// </summary>
		public SKImage Snapshot { get; private set; }

		public override void DrawRect(CGRect dirtyRect)
		{
			var info = new SKImageInfo(Math.Max(1, (int)Bounds.Width), Math.Max(1, (int)Bounds.Height), SKColorType.Rgba8888, SKAlphaType.Premul);
			CanvasSize = new SKSize(info.Width, info.Height);
			using var surface = SKSurface.Create(info);
			OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
			surface.Canvas.Flush();
			Snapshot?.Dispose();
			Snapshot = surface.Snapshot();
		}

		protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);
	}

	public static class AppleExtensions
	{
		public static SKColor ToSKColor(this NSColor color) =>
			new SKColor((byte)(color.RedComponent * 255), (byte)(color.GreenComponent * 255), (byte)(color.BlueComponent * 255), (byte)(color.AlphaComponent * 255));

		public static NSColor ToNSColor(this SKColor color) =>
			NSColor.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);

		public static SKSize ToSKSize(this CGSize size) => new SKSize((float)size.Width, (float)size.Height);

		public static CGRect ToRect(this SKRect rect) => new CGRect(rect.Left, rect.Top, rect.Width, rect.Height);
	}
}
