/*
 * Registers the view class that ViewPasswordViewController casts its base View to, adding only the
 * handle and coder constructors to BaseView.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;
using Client;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ViewPasswordView")]
	public class ViewPasswordView : BaseView
	{
        #region Constructors

        public ViewPasswordView(IntPtr handle) : base(handle)
		{
            
		}

        [Export("initWithCoder:")]
        public ViewPasswordView(NSCoder coder) : base(coder)
        {
            
        }
        #endregion

        /// <summary>
        /// No outlets are declared here, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
