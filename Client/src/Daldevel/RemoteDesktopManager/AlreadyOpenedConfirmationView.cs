/*
 * Supplies the native view class the confirmation dialog's nib creates. Both constructors only
 * pass the native handle or coder on to BaseView.
 */
using System;

using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AlreadyOpenedConfirmationView")]
	public class AlreadyOpenedConfirmationView : BaseView
	{
		public AlreadyOpenedConfirmationView (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public AlreadyOpenedConfirmationView (NSCoder coder) : base (coder) {}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
