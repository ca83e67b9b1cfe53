/*
 * Defines the general tools preferences page as a registered view and its controller. It follows
 * the same pattern as the remote-management page, with a different registered name and title. The
 * controller takes its title from UIResources.gbTools and exposes its loaded view with its
 * concrete type. Everything else comes from BasePreferencesViewController.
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
    /// The register name is how native code finds this class, so it must match the name the
    /// controller hands to its base.
    /// </summary>
    [Register("ToolsToolsPreferencesView")]

    public class ToolsToolsPreferencesView : BaseView
    {
        public ToolsToolsPreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ToolsToolsPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("ToolsToolsPreferencesViewController")]
    public class ToolsToolsPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public ToolsToolsPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The code-side constructor passes the registered view name to the base controller.
        /// </summary>
        public ToolsToolsPreferencesViewController() : base("ToolsToolsPreferencesView")
        {
        }

        /// <summary>
        /// This is the same image resource the remote-management page uses for its icon.
        /// </summary>
        public override NSImage Icon => ImageResources.PreferencesToolboxLarge.ToNSImage();


        /// <summary>
        /// A failed cast here raises InvalidCastException rather than returning null.
        /// </summary>
        public new ToolsToolsPreferencesView View => (ToolsToolsPreferencesView)base.View;

        protected override void Initialize()
        {
            // The title is assigned first so it is already set when base.Initialize executes.
            Title = UIResources.gbTools;
            base.Initialize();
            
        }

    }
}
