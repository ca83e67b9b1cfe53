/*
 * Registers ConnectionDetailView with the Objective-C runtime as a BaseView subclass that adds
 * only the constructors for wrapping a native handle and for unarchiving from a nib.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;


namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionDetailView")]
    public class ConnectionDetailView : BaseView
	{
        #region Constructors

        public ConnectionDetailView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionDetailView(NSCoder coder) : base(coder)
        {
		}

        #endregion
    }
}
