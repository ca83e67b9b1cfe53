/*
 * Declares a view class registered with the Objective-C runtime, with one constructor for wrapping
 * an existing native handle and one exported as initWithCoder: so nib loading can create it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Kernel = Daldevel.RemoteDesktopManager.Managers.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedNativeSerialView")]
	public class EmbeddedNativeSerialView : BaseView
	{
		public EmbeddedNativeSerialView(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public EmbeddedNativeSerialView(NSCoder coder) : base(coder) { }
	}
}
