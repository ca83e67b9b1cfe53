/*
 * Declares the Objective-C-registered view that backs the SecureCRT connection settings nib, with
 * the handle and coder constructors the runtime uses to wrap it or unarchive it.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client;
using System.Windows.Forms;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecureCRTConnectionSettingsView")]
	public class SecureCRTConnectionSettingsView : BaseView
	{
		public SecureCRTConnectionSettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SecureCRTConnectionSettingsView(NSCoder coder) : base(coder) { }
	}
}
