/*
 * Registered Cocoa view with only the handle and coder constructors used to create it from native
 * code or a nib.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RegistrationOptionView")]
	public partial class RegistrationOptionView : BaseView
	{
		public RegistrationOptionView(IntPtr handle) :
			base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RegistrationOptionView(NSCoder coder)
			: base(coder)
		{
			
		}
    }
}
