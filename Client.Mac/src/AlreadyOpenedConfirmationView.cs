/*
 * Empty view subclass registered with the Objective-C runtime, constructible from a native handle
 * or from a coder when loaded from an interface file.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AlreadyOpenedConfirmationView")]
	public class AlreadyOpenedConfirmationView : BaseView
	{
		#region Constructor
		public AlreadyOpenedConfirmationView(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public AlreadyOpenedConfirmationView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
