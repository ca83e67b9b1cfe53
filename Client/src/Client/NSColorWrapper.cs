/*
 * Wraps an NSColor as a ColorWrapper, made either from an existing native colour or from
 * calibrated RGBA components.
 */
using AppKit;

namespace Client
{
	public class NSColorWrapper : ColorWrapper
	{
		private readonly NSColor color;

		public NSColorWrapper(NSColor nativeColor)
		{
			this.color = nativeColor;
		}

		public NSColorWrapper(float red, float green, float blue, float alpha)
		{
			this.color = NSColor.FromCalibratedRgba(red, green, blue, alpha);
		}

		public NSColor NativeColor
		{
			get
			{
				return this.color;
			}
		}
	}
}
