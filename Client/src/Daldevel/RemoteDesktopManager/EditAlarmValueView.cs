/*
 * Registers EditAlarmValueView with the Objective-C runtime and supplies the native-handle and
 * NSCoder constructors, so instances can come from native code or archives; it adds no behaviour
 * beyond BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using RemoteDesktopManager.Business;
using ObjCRuntime;
using Client;
using Client.Controls;


namespace Daldevel.RemoteDesktopManager
{
    [Register("EditAlarmValueView")]
	public class EditAlarmValueView : BaseView
    {
		public EditAlarmValueView(IntPtr handle) : base(handle)
		{ }

        #region Constructors

        [Export("initWithCoder:")]		
		public EditAlarmValueView(NSCoder coder)
			: base(coder)
		{
		}

        #endregion
	}
}
