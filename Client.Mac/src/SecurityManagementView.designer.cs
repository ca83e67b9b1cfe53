using Client;
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecurityManagementView")]
	public class SecurityManagementView : BaseView
	{
		public SecurityManagementView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SecurityManagementView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
