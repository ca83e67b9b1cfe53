/*
 * Declares the Cocoa view class that the AWS connection settings screen loads from its nib,
 * registered under its own name, with only the native constructors and no behaviour of its own.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.Mac.UI;
using Daldevel.UI;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The registered name lets the nib and Objective-C runtime resolve this managed class.
	/// </summary>
	[Register ("AwsConnectionSettingsView")]
	public class AwsConnectionSettingsView : BaseView
	{
		public AwsConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AwsConnectionSettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}
