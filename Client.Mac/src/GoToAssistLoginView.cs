/*
 * Registers GoToAssistLoginView with the Objective-C runtime and forwards its native-handle and
 * NSCoder constructors to Client.BaseView, adding nothing else.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("GoToAssistLoginView")]
	public class GoToAssistLoginView : Client.BaseView
	{
		#region Constructors

		public GoToAssistLoginView(IntPtr handle) : base (handle)
		{
		}
		[Export("initWithCoder:")]
		public GoToAssistLoginView(NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
