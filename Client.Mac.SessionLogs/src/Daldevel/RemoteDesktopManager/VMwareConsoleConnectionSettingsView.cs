/*
 * Declares a nib-registered view for VMware console connection settings that has only the
 * native-handle and coder constructors and no outlets to release.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Resources;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VMwareConsoleConnectionSettingsView")]
    public class VMwareConsoleConnectionSettingsView : BaseView
    {
        #region Constructors

        public VMwareConsoleConnectionSettingsView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public VMwareConsoleConnectionSettingsView(NSCoder coder) : base(coder) { }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
