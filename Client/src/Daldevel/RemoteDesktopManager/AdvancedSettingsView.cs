/*
 * Registers AdvancedSettingsView with the Objective-C runtime as a BaseView subclass that can be
 * built from a native handle or an archived coder.
 */
using System;
using Client;
using Client.Core;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedSettingsView")]
	public partial class AdvancedSettingsView : BaseView
	{
		public AdvancedSettingsView(IntPtr handle) : base(handle)
		{
		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public AdvancedSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
