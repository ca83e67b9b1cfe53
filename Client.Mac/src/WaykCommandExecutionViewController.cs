/*
 * Declares a view and its controller, each registered by name with the Objective-C runtime. The
 * parameterless controller constructor loads the WaykCommandExecutionViewController nib from the
 * main bundle, and View returns the loaded root view as a WaykCommandExecutionView.
 */
using AppKit;
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WaykCommandExecutionView")]
	public class WaykCommandExecutionView : BaseView
	{
		public WaykCommandExecutionView(IntPtr handle) : base(handle)
		{
			
		}

		[Export("initWithCoder:")]
		public WaykCommandExecutionView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register ("WaykCommandExecutionViewController")]
	public class WaykCommandExecutionViewController : BaseViewController
	{
		public WaykCommandExecutionViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykCommandExecutionViewController (NSCoder coder) : base (coder)
		{
		}

		public WaykCommandExecutionViewController () : base ("WaykCommandExecutionViewController", NSBundle.MainBundle)
		{
		}

		public new WaykCommandExecutionView View
		{
			get
			{
				// The cast throws if the nib's root view is of another class.
				return (WaykCommandExecutionView)base.View;
			}
		}
	}
}
