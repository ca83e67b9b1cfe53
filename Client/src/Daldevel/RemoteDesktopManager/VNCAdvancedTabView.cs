/*
 * Declares the native view class for the VNC advanced settings tab, with the handle and NSCoder
 * constructors AppKit uses to recreate it.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("VNCAdvancedTabView")]
    public class VNCAdvancedTabView : BaseView
    {
        #region Constructors

        public VNCAdvancedTabView (IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public VNCAdvancedTabView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
