/*
 * Preferences page for the menu bar and dock settings: it supplies the system computer icon, sets
 * the page title from resources and exposes its view under the matching view type.
 */
using System.Drawing;

using Core.Credentials.Business;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.RemoteDesktopManager.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Logs;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Views.Preferences;

using Analytics;
using Client;
using Client.Common.Services.Security;
using Client.RemoteDesktopManager.Services.Security;
using Core.Windows;
using Daldevel.RemoteDesktopManager.Forex; 
using Daldevel.RemoteDesktopManager.Preferences;
using Daldevel.RemoteDesktopManager.Utils;

using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn.Components.Preferences;
using RemoteDesktopManager.Business;
using Docking;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.Advanced;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Core.Windows.PlatformServices;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TrayiconUserInterfacePreferencesViewController")]
	public class TrayiconUserInterfacePreferencesViewController : BasePreferencesViewController
	{
        [Export("initWithCoder:")]
        public TrayiconUserInterfacePreferencesViewController(NSCoder coder) : base(coder) {}

        /// <summary>
        /// Loads the controller from the nib of the same name.
        /// </summary>
        public TrayiconUserInterfacePreferencesViewController() : base("TrayiconUserInterfacePreferencesViewController") {}
        public override NSImage Icon
        {
            get
            {
                // Uses the standard AppKit computer image as the page's preferences icon.
                return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
            }
        }

        public new TrayiconUserInterfacePreferencesView View
        {
            // The cast throws InvalidCastException if the loaded view is of any other type.
            get { return (TrayiconUserInterfacePreferencesView)base.View; }
        }

        protected override void Initialize()
        {
            // The title is set before base.Initialize runs, so the base initialization already
            // sees the page title.
            this.Title = UIResources.gbMenuBarAndDock;
            base.Initialize();
        }
    }
}
