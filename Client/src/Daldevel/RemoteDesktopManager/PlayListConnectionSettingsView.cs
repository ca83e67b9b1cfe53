/*
 * Declares the view registered with Objective-C as PlayListConnectionSettingsView. It adds no
 * behaviour: its two constructors only pass a native handle or an NSCoder on to BaseView, so
 * native code or an archive can create it.
 */
using System;
using Foundation;
using AppKit;
using Localization;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.GlobalResources;
using Daldevel.RemoteDesktopManager.Utils;


namespace Daldevel.RemoteDesktopManager
{
    #region PlayListConnectionSettingsView
    [Register("PlayListConnectionSettingsView")]
    public class PlayListConnectionSettingsView : BaseView
    {
        public PlayListConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
    #endregion
}
