/*
 * A view registered for Objective-C under its own name; it keeps only the native-handle and coder
 * constructors, both passing straight to BaseView, and adds no members of its own.
 */
using System;
using AppKit;
using Client;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Core;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OneDriveMyAccountSettingsView")]
    public class OneDriveMyAccountSettingsView : BaseView
    {
        #region Constructors

        public OneDriveMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }


        [Export("initWithCoder:")]
        public OneDriveMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
