/*
 * Designer-backed native view for the title bar preferences page, holding only its constructors.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using CrossUI.iOS.Dialog.Elements;
using CrossUI.macOS.Dialog.Elements;
using Client;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TitleBarUserInterfacePreferencesView")]
    public class TitleBarUserInterfacePreferencesView : Client.BaseView
    {
        /// <summary>
        /// Runtime wrapper constructor; the coder one below is used when unarchived from a nib.
        /// </summary>
        public TitleBarUserInterfacePreferencesView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public TitleBarUserInterfacePreferencesView(NSCoder coder) : base(coder)
        {
        }
    }
}
