using System;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("FTPAdvancedTabView")]
	public class FTPAdvancedTabView : BaseView
	{
		public FTPAdvancedTabView (IntPtr handle) : base (handle)
		{ }

		[Foundation.Export("initWithCoder:")]
		public FTPAdvancedTabView(Foundation.NSCoder coder) : base(coder)
		{ }

		void ReleaseDesignerOutlets()
		{}
	}
}
