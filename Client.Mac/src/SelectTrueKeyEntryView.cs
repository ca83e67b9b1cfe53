/*
 * Registers the view class for the TrueKey entry picker so its nib can create it; it adds nothing
 * to its base.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using Client;
	using Foundation;

	[Register("SelectTrueKeyEntryView")]
	public class SelectTrueKeyEntryView : BaseView
	{
		public SelectTrueKeyEntryView(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectTrueKeyEntryView(NSCoder coder) : base(coder)
		{
		}
	}
}
