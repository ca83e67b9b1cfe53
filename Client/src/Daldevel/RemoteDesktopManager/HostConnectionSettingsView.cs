/*
 * Registers HostConnectionSettingsView with the Objective-C runtime so a nib can create it by that
 * name; both constructors only pass through to BaseView, and the class adds no outlets or
 * behavior.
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
    [Register("HostConnectionSettingsView")]
    public class HostConnectionSettingsView : BaseView
    {
		#region Properties

		#endregion Properties

		public HostConnectionSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public HostConnectionSettingsView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
