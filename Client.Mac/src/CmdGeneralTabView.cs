using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("CmdGeneralTabView")]
	public class CmdGeneralTabView : BaseView
	{
		public CmdGeneralTabView(IntPtr handle) : base(handle)
		{

		}

		#if XAMMAC2
		[Export("initWithCoder:")]
		#else
        [Export("initWithCoder:"), CompilerGenerated]
        #endif
        public CmdGeneralTabView(NSCoder coder) : base(coder)
		{

		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
