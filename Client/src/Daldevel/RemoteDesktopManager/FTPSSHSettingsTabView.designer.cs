using System;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{

	[Foundation.Register("FTPSSHSettingsTabView")]
	public class FTPSSHSettingsTabView : BaseView
	{
		public FTPSSHSettingsTabView (IntPtr handle) : base (handle)
		{ }

        [Foundation.Export("initWithCoder:")]
        public FTPSSHSettingsTabView(Foundation.NSCoder coder) : base(coder)
        { }
    }
}
