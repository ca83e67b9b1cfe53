using System;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Register name must match the class name the XIB uses for this view.
	/// </summary>
	[Register ("EmbeddedTodoView")]
	public class EmbeddedTodoView : Client.BaseView
	{
		public EmbeddedTodoView (IntPtr handle) : base (handle)
		{

		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public EmbeddedTodoView (NSCoder coder) : base (coder)
		{
		}
	}
}
