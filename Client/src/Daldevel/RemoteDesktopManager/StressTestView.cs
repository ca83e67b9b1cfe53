/*
 * Exposes BaseView under the Objective-C name StressTestView, adding no behaviour; constructors
 * just pass through.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("StressTestView")]
	public class StressTestView : BaseView
	{
		public StressTestView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public StressTestView (NSCoder coder) : base (coder)
		{
		}
	}
}
