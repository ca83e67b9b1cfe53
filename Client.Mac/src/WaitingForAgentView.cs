/*
 * Registers a view type with the Objective-C runtime, passing native-handle and coder construction
 * straight to the base view.
 */
using System;
using Client;
using Foundation;
using Foundation.Mac;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaitingForAgentView")]
    public class WaitingForAgentView : BaseView
    {
		public WaitingForAgentView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WaitingForAgentView(NSCoder coder) : base(coder)
		{
		}
    }
}
