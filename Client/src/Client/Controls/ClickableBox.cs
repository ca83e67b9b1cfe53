using System;
using AppKit;
using Foundation;

namespace Client.Controls
{
	/// <summary>
	/// A box that tells its owner of a double click inside it (the profiling viewer's bottom box).
	/// </summary>
	[Register("ClickableBox")]
	public class ClickableBox : NSBox
	{
		public event EventHandler OnDoubleClick;

		public ClickableBox() { }
		public ClickableBox(IntPtr handle) : base(handle) { }
		[Export("initWithCoder:")]
		public ClickableBox(NSCoder coder) : base(coder) { }

		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);
			if (theEvent.ClickCount == 2)
			{
				OnDoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
