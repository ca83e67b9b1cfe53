/*
 * Native view behind the add-on settings layout. It adds nothing to BaseView and only supplies the
 * two constructors the runtime uses to create it.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AddOnSimpleHelpSettingsView")]
	public class AddOnSimpleHelpSettingsView : BaseView
	{
	    #region Constructors

        public AddOnSimpleHelpSettingsView(IntPtr handle) : base(handle)
        { }

		[Export("initWithCoder:")]
		public AddOnSimpleHelpSettingsView(NSCoder coder) : base(coder)
        { }

		#endregion Constructors
	}
}
