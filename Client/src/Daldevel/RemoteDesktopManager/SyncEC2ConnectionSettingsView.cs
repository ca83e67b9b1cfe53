/*
 * Registered view for the EC2 sync settings editor. It has no logic of its own and only passes
 * native-handle and initWithCoder: construction to the shared base view.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SyncEC2ConnectionSettingsView")]
    public partial class SyncEC2ConnectionSettingsView : Client.BaseView
    {
        #region Constructors

        public SyncEC2ConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SyncEC2ConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }
}
