/*
 * Registers the native serial settings view with the Objective-C runtime. It adds nothing to
 * BaseView beyond the handle and coder constructors the runtime uses to create it.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Data;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NativeSerialConnectionSettingsView")]
	public class NativeSerialConnectionSettingsView : BaseView
	{
		#region Constructors

		public NativeSerialConnectionSettingsView(IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NativeSerialConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
