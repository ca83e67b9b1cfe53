/*
 * Registers a BaseView subclass for the terminal preferences nib and gives it the native-handle
 * and coder constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TerminalSessionTypePreferencesView")]
	public class TerminalSessionTypePreferencesView : BaseView
	{
		public TerminalSessionTypePreferencesView(IntPtr handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public TerminalSessionTypePreferencesView(NSCoder coder) : base(coder)
		{ }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
