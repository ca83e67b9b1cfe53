/*
 * Backs the view for choosing AWS connection options; its two constructors pass the native handle
 * or the coder straight to BaseView.
 */
using System;
using Client;
using Core.Helpers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AwsCreateConnectionOptionsView")]
	public partial class AwsCreateConnectionOptionsView : BaseView
	{
		public AwsCreateConnectionOptionsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsCreateConnectionOptionsView (NSCoder coder) : base (coder)
		{
		}
	}
}
