/*
 * Builds the Quick Connect preferences page from a registered view class and a controller tied to
 * a view named "QuickConnectGeneralPreferencesView". The page shows the system general-preferences
 * icon. Its title is assigned before base initialization runs. It adds no close or release
 * handling of its own.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("QuickConnectGeneralPreferencesView")]
    public class QuickConnectGeneralPreferencesView : BaseView
    {
        public QuickConnectGeneralPreferencesView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public QuickConnectGeneralPreferencesView(NSCoder coder) : base(coder)
        {

        }
    }

    [Register("QuickConnectGeneralPreferencesViewController")]
    public class QuickConnectGeneralPreferencesViewController : BasePreferencesViewController
    {
        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the loaded view is not a
        /// QuickConnectGeneralPreferencesView.
        /// </summary>
        public new QuickConnectGeneralPreferencesView View
        {
            get
            {
                return (QuickConnectGeneralPreferencesView)base.View;
            }
        }

        [Export("initWithCoder:")]
        public QuickConnectGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// The base constructor receives the registered name of this page's view.
        /// </summary>
        public QuickConnectGeneralPreferencesViewController() : base("QuickConnectGeneralPreferencesView") { }

        protected override void Initialize()
        {
            Title = UIResources.butQuickConnect;

            base.Initialize();
        }
    }
}
