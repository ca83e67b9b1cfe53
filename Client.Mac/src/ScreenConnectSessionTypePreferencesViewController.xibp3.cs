/*
 * Declares the view class and the controller for the ScreenConnect page in preferences. The
 * controller loads the nib named "ScreenConnectSessionTypePreferencesView", uses the system
 * network image as its icon, and sets its title from resources before base initialization.
 */
using System;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ScreenConnectSessionTypePreferencesView")]
    public class ScreenConnectSessionTypePreferencesView : BaseView
    {
        public ScreenConnectSessionTypePreferencesView(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public ScreenConnectSessionTypePreferencesView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("ScreenConnectSessionTypePreferencesViewController")]
    public class ScreenConnectSessionTypePreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public ScreenConnectSessionTypePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public ScreenConnectSessionTypePreferencesViewController() : base("ScreenConnectSessionTypePreferencesView")
        {
        }

        /// <summary>
        /// The icon is looked up by the system network image name each time the property is read.
        /// </summary>
        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

        public new ScreenConnectSessionTypePreferencesView View => (ScreenConnectSessionTypePreferencesView)base.View;

        /// <summary>
        /// Assigns the title first, so it is already set when base.Initialize runs.
        /// </summary>
        protected override void Initialize()
        {
            this.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butScreenConnect;
            base.Initialize();
        }
    }
}
