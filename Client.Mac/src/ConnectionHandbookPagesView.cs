using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered under this name so the XIB can instantiate the view; it adds no behaviour beyond
	/// BaseView.
	/// </summary>
	[Register("ConnectionHandbookPagesView")]
    public class ConnectionHandbookPagesView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ConnectionHandbookPagesView (nint handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ConnectionHandbookPagesView (NSCoder coder) : base (coder)
		{
		}

		#endregion

	}
}
