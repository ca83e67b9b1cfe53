/*
 * Registers the proxy server settings view with the Objective-C runtime as a BaseView subclass. It
 * has constructors for wrapping a native handle and for unarchiving from a nib, plus an
 * outlet-release method whose body is empty.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Client.ViewModels.ConnectionSettings;
using Client.Controls;
using Exception = System.Exception;
using System.Security;


namespace Daldevel.RemoteDesktopManager
{
    [Register("ProxyServerConnectionSettingsView")]
    public class ProxyServerConnectionSettingsView : BaseView
	{
        #region Constructors

        public ProxyServerConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ProxyServerConnectionSettingsView(NSCoder coder) : base(coder)
        {
		}

        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
