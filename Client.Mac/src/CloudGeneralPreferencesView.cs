/*
 * Defines the Cloud page of the preferences window. The view class can be created from a native
 * handle or from a nib coder. The controller loads its nib by name, shows the standard General
 * preferences icon and takes its title from resources.
 */
using System;
using Foundation;
using AppKit;
using Client;
using CloudConnectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CloudGeneralPreferencesView")]
    public class CloudGeneralPreferencesView : BaseView
    {
        public CloudGeneralPreferencesView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public CloudGeneralPreferencesView(NSCoder coder) : base(coder) { }
    }

    [Register("CloudGeneralPreferencesViewController")]
    public class CloudGeneralPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public CloudGeneralPreferencesViewController (NSCoder coder) : base (coder) { }
        public CloudGeneralPreferencesViewController() : base("CloudGeneralPreferencesViewController")
        {

        }

        public new CloudGeneralPreferencesView View => (CloudGeneralPreferencesView)base.View;

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);

        /// <summary>
        /// The title is set before the base initialization runs.
        /// </summary>
        protected override void Initialize()
        {
            Title = UIResources.butCloud;
            base.Initialize();
        }
    }
}
