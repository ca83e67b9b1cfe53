/*
 * Declares the nib-backed view class registered as DefaultEntrySettingsOptionsView, with the
 * handle and coder constructors the runtime uses to create it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DefaultEntrySettingsOptionsView")]
	public class DefaultEntrySettingsOptionsView : BaseView
	{
		#region Constructors

		public DefaultEntrySettingsOptionsView (IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public DefaultEntrySettingsOptionsView(NSCoder coder) : base(coder) { }

		#endregion
	}
}
