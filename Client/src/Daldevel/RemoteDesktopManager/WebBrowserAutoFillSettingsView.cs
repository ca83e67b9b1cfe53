/*
 * Declares the view class that the WebBrowserAutoFillSettingsViewController casts its View to,
 * with constructors for native creation and nib unarchiving.
 */
#pragma warning disable 1591,0169

using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;

using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

using static Daldevel.RemoteDesktopManager.FilterConsts;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The nib looks the class up by this Objective-C name, so the string must match it.
	/// </summary>
	[Register ("WebBrowserAutoFillSettingsView")]
	public class WebBrowserAutoFillSettingsView : BaseView
	{
		public WebBrowserAutoFillSettingsView (NativeHandle handle) : base (handle) {}

		/// <summary>
		/// Runs when the view is unarchived from the nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public WebBrowserAutoFillSettingsView (NSCoder coder) : base (coder) {}
	}
}
