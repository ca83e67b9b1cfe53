using System;
using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// Shows a font as its name and point size ("Menlo 12"); anything else as its text.
	/// </summary>
	[Register("FontFormatter")]
	public class FontFormatter : NSFormatter
	{
		public FontFormatter()
		{
		}

		public FontFormatter(IntPtr handle) : base(handle)
		{
		}

		public override string StringFor(NSObject value)
		{
			return value is NSFont font ? font.DisplayName + " " + font.PointSize : value?.ToString() ?? string.Empty;
		}
	}
}
