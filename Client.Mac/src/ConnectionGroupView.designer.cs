using System;

using Foundation;
using Client;


namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionGroupView")]
	public class ConnectionGroupView : BaseView
	{
		public ConnectionGroupView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public ConnectionGroupView (NSCoder coder) : base (coder)
		{			
		}

		void ReleaseDesignerOutlets ()
		{
		}
		
	}
}
