/*
 * Declares the native view for the timed message dialog, registered with the Objective-C runtime
 * and created by AppKit from a handle or an archive.
 */
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TimedMessageView")]
	public class TimedMessageView : BaseView
	{
		public TimedMessageView (System.IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public TimedMessageView(NSCoder coder) : base(coder)
		{

		}

		#region Dispose

		void ReleaseDesignerOutlets()
		{
		}
		#endregion
	}
}
