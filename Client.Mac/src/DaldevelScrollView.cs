using AppKit;

namespace Client
{
	/// <summary>
	/// The scroll view a session view shows an unscaled remote screen in; written from its caller (the VNC view). With
	/// DisableScrollWheel set it doesn't scroll on the wheel: the wheel goes on to the session view around it.
	/// </summary>
	public class DaldevelScrollView : NSScrollView
	{
		public bool DisableScrollWheel { get; set; }

		public override void ScrollWheel(NSEvent theEvent)
		{
			if (DisableScrollWheel)
			{
				Superview?.ScrollWheel(theEvent);
				return;
			}

			base.ScrollWheel(theEvent);
		}
	}
}
