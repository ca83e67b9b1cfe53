/*
 * A Mac preferences view registered with the Objective-C runtime, constructible from a native
 * handle or, through initWithCoder:, when unarchived by a coder.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Class UserInterfaceUserInterfacePreferencesView.
	/// </summary>
	[Register("UserInterfaceUserInterfacePreferencesView")]
	public class UserInterfaceUserInterfacePreferencesView : BaseView
	{
        public UserInterfaceUserInterfacePreferencesView(IntPtr handle) : base(handle) {}

		[Export("initWithCoder:")]
		public UserInterfaceUserInterfacePreferencesView(NSCoder coder)  : base (coder) {}
	}
}
