/*
 * Objective-C registered view named EmbeddedPortForwardView whose constructors only forward the
 * native handle or coder to BaseView.
 */
using System;

using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedPortForwardView")]
	public partial class EmbeddedPortForwardView : BaseView
	{
		#region Constructors

		public EmbeddedPortForwardView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public EmbeddedPortForwardView(NSCoder coder)
			: base(coder)
		{
		}
        #endregion
    }
}
