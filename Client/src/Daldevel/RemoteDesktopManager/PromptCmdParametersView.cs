/*
 * Registers the PromptCmdParametersView view with Objective-C, along with the handle and coder
 * constructors the runtime uses.
 */
using System;

using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptCmdParametersView")]
	public class PromptCmdParametersView : BaseView
	{
		public PromptCmdParametersView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PromptCmdParametersView(NSCoder coder) : base(coder)
		{
		}
	}
}
