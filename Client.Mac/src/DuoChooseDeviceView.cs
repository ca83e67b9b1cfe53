/*
 * View class for the Duo device selection dialog; it only forwards the native constructors to
 * BaseView.
 */
using System;

using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class DuoChooseDeviceView : BaseView
	{
		public DuoChooseDeviceView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DuoChooseDeviceView (NSCoder coder) : base (coder)
		{
		}
	}
}
