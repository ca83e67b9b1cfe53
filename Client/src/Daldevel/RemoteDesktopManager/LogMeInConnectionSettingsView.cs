/*
 * Exposes LogMeInConnectionSettingsView to the Objective-C runtime so a nib can instantiate it;
 * its constructors simply forward to BaseView, and it declares no outlets or logic of its own.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.PropertyEditors;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using MediaPlayer;
using ObjCRuntime;


namespace Daldevel.RemoteDesktopManager
{
    [Register("LogMeInConnectionSettingsView")]
    public class LogMeInConnectionSettingsView : BaseView
    {
        #region Properties

        #endregion Properties

        public LogMeInConnectionSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public LogMeInConnectionSettingsView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
