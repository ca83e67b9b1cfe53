using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ViewLogFileView")]
	public class ViewLogFileView : BaseView
	{
		public ViewLogFileView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ViewLogFileView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
