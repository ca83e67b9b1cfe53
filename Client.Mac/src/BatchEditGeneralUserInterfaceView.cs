/*
 * Provides the view type that BatchEditGeneralUserInterfaceViewController casts its View to. It is
 * registered for Objective-C and only forwards its two constructors.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditGeneralUserInterfaceView")]
	public class BatchEditGeneralUserInterfaceView : Client.BaseView
	{
		#region Constructors

		public BatchEditGeneralUserInterfaceView(IntPtr handle) : base (handle)
		{
		}
		[Export("initWithCoder:")]
		public BatchEditGeneralUserInterfaceView(NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
