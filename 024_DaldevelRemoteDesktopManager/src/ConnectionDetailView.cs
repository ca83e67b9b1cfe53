using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Client.UI.Controls;
using Client;
using Client.AppKit.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Properties;


namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View class registered under this name so the nib can instantiate it; all behavior comes from
    /// BaseView.
    /// </summary>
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
