using System;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("FTPProxySettingsTabView")]
	public class FTPProxySettingsTabView : BaseView
	{
		public FTPProxySettingsTabView (IntPtr handle) : base (handle)
		{ }

		[Foundation.Export("initWithCoder:")]
		public FTPProxySettingsTabView(Foundation.NSCoder coder) : base(coder)
		{ }

		void ReleaseDesignerOutlets()
		{}
	}
}
