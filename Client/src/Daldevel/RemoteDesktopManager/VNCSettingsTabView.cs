/*
 * Registers a BaseView subclass with the Objective-C runtime, with the handle and NSCoder
 * constructors used by native code and nibs.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Client;
	using Client.Controls;
	using Foundation;

	[Register ("VNCSettingsTabView")]
	public class VNCSettingsTabView : BaseView
	{
		#region Constructors

		public VNCSettingsTabView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public VNCSettingsTabView (NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
