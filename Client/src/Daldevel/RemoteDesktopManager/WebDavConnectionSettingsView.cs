using AppKit;
using CoreGraphics;
using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registers a view class by its Objective-C name so a nib can build it, either from a native
	/// handle or through initWithCoder.
	/// </summary>
	[Foundation.Register("WebDavConnectionSettingsView")]
    public class WebDavConnectionSettingsView : Client.BaseView
	{
		#region Constructors

		public WebDavConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public WebDavConnectionSettingsView(Foundation.NSCoder coder) : base(coder)
		{
		}

		#endregion

	}
}
