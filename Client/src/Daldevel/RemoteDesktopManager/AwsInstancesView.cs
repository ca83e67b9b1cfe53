/*
 * Registers an AppKit view type under the Objective-C name AwsInstancesView, creatable from a
 * native handle or from a coder when loaded from an interface file.
 */
using AppKit;
using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsInstancesView")]
	public class AwsInstancesView : BaseView
	{
		public AwsInstancesView (System.IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsInstancesView (NSCoder coder) : base (coder)
		{
		}

		#region Dispose
		void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
