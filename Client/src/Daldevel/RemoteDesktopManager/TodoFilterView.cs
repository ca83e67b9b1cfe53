using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Register name must match the class name the XIB uses for this view.
	/// </summary>
	[Register ("TodoFilterView")]
	public class TodoFilterView : Client.BaseView
	{
		public TodoFilterView (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public TodoFilterView (NSCoder coder) : base (coder)
		{
		}
	}
}
