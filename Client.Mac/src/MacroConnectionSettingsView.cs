using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Backing view for the macro settings page, created from the XIB.
	/// </summary>
	[Register("MacroConnectionSettingsView")]
	public class MacroConnectionSettingsView : BaseView
	{
		public MacroConnectionSettingsView (IntPtr handle) : base (handle)
		{

		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MacroConnectionSettingsView(NSCoder coder) : base(coder)
		{

		}
	}
}
