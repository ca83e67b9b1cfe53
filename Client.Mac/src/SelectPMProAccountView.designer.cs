using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectPMProAccountView")]
	public partial class SelectPMProAccountView : BaseView
	{
		public SelectPMProAccountView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectPMProAccountView (NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
