/*
 * Defines the remote-management preferences page as a registered view plus its controller. The
 * controller takes its icon from ImageResources and its title from UIResources. It exposes the
 * loaded view with its concrete type. All other behaviour comes from BasePreferencesViewController
 * and BaseView.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.FreeRDP;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.AddOn;
using Daldevel.RemoteDesktopManager.DataSources;
using Daldevel.RemoteDesktopManager.Mac.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name is the one native code uses to create this view, so renaming it breaks
    /// any lookup by the old name.
    /// </summary>
    [Register("RemoteManagementToolsPreferencesView")]

    public class RemoteManagementToolsPreferencesView : BaseView
    {
        public RemoteManagementToolsPreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteManagementToolsPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }

    /// <summary>
    /// Each of these overrides plugs into the page contract of BasePreferencesViewController.
    /// </summary>
    [Register("RemoteManagementToolsPreferencesViewController")]
    public class RemoteManagementToolsPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public RemoteManagementToolsPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The string passed to the base must match the registered view name declared above.
        /// </summary>
        public RemoteManagementToolsPreferencesViewController() : base("RemoteManagementToolsPreferencesView")
        {
        }

        public override NSImage Icon => ImageResources.PreferencesToolboxLarge.ToNSImage();

        /// <summary>
        /// The cast throws InvalidCastException if base.View holds any other view type.
        /// </summary>
        public new RemoteManagementToolsPreferencesView View => (RemoteManagementToolsPreferencesView)base.View;

        protected override void Initialize()
        {
            // Title is set before base.Initialize runs, so it already holds the resource text
            // during that base step.
            Title = UIResources.gbRemoteManagement;
            base.Initialize();

        }

    }
}
