using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Image view with no outlets or behaviour of its own beyond the base view.
	/// </summary>
	[Register("ConnectionHandbookImagesView")]
	public class ConnectionHandbookImagesView : Client.BaseView
	{
		public ConnectionHandbookImagesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionHandbookImagesView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
