/*
 * Declares the Cocoa view class used by the embedded AWS session, registered for the nib and
 * Objective-C runtime, with only the two native constructors.
 */
using System;
using Foundation;
using Client;
using Client.Controls;
using CoreGraphics;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Other;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Mac.UI;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.ObjectisticService;
using Daldevel.Mac.UI.Hub;
using Daldevel.ObjectisticService.Server;
using Daldevel.ObjectisticService.Server.Methods;
using Daldevel.RemoteDesktopManager.Utils.Network;
using CoreImage;
using Wayk.Native.macOS;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedAwsView")]
	public class EmbeddedAwsView : BaseView
	{
		/// <summary>
		/// Wraps an existing native view instance by its handle.
		/// </summary>
		public EmbeddedAwsView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Used when the view is created from an archived nib through initWithCoder.
		/// </summary>
		[Export ("initWithCoder:")]
		public EmbeddedAwsView (NSCoder coder) : base (coder)
		{
		}
	}
}
