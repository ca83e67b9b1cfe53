using Client;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("FTPConnectionTabView")]
	public class FTPConnectionTabView : BaseView
	{
		public FTPConnectionTabView (IntPtr handle) : base (handle)
		{ }

		[Foundation.Export("initWithCoder:")]
		public FTPConnectionTabView(Foundation.NSCoder coder) : base(coder)
		{ }

		void ReleaseDesignerOutlets()
		{}
	}
}
