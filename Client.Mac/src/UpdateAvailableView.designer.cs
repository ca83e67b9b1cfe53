using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("UpdateAvailableView")]
	public class UpdateAvailableView : BaseView
	{
		public UpdateAvailableView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public UpdateAvailableView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
