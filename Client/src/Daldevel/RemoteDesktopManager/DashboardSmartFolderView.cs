/*
 * Registers a view class with the Objective-C runtime under a fixed name, and gives it the two
 * constructors that native code uses to make it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client.Controls;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DashboardSmartFolderView")]
    public class DashboardSmartFolderView : RDMBaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native instance by its handle.
        /// </summary>
        public DashboardSmartFolderView (IntPtr handle) : base (handle)
        {

        }
        public DashboardSmartFolderView(NSCoder coder) : base(coder)
        {
        }
    }
}
