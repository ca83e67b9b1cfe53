using AppKit;
using CoreGraphics;

namespace Client
{
	/// <summary>
	/// A one-line separator: a custom box filled with the separator colour.
	/// </summary>
	public class BorderView : NSBox
	{
		public BorderView(CGRect frameRect) : base(frameRect)
		{
			BorderWidth = 0;
			FillColor = NSColor.Separator;
		}
	}
}
