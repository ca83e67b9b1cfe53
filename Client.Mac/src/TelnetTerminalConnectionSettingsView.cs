using Client;
using CoreGraphics;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Exposed to Objective-C under this name, so nib files must use it rather than the C# class
	/// name.
	/// </summary>
	[Register("TelnetTerminalConnectionSettingsView")]
	public class TelnetTerminalConnectionSettingsView : BaseView
	{
        //The handle that was used to create this wrapper instance, and
        //might be null if the instance was created from managed code.
		public TelnetTerminalConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}
    
        [Export("initWithCoder:")]
		public TelnetTerminalConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Left empty; no setting change currently triggers any action.
		/// </summary>
		void ValueChanged()
		{
		}
	};
}
