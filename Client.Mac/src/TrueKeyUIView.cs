/*
 * Registers the view class for the TrueKey UI nib; it only passes construction through to its base
 * view.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Client;
	using Foundation;

	[Register("TrueKeyUIView")]
	public class TrueKeyUIView : BaseView
	{
		public TrueKeyUIView(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public TrueKeyUIView(NSCoder coder) : base(coder)
		{
		}
	}
}
