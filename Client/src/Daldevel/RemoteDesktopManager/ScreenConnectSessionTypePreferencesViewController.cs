/*
 * Defines the ScreenConnect session type preferences pane: a view class that only passes its
 * native constructors to BaseView, and a controller that loads the nib named
 * ScreenConnectSessionTypePreferencesView. The controller shows the system network image as its
 * icon and takes its title from UIResources.butScreenConnect.
 */
using System;
using Client;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("ScreenConnectSessionTypePreferencesView")]
    public class ScreenConnectSessionTypePreferencesView : BaseView
    {
        public ScreenConnectSessionTypePreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public ScreenConnectSessionTypePreferencesView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }

    [Foundation.Register("ScreenConnectSessionTypePreferencesViewController")]
    public class ScreenConnectSessionTypePreferencesViewController : BasePreferencesViewController
    {
        [Foundation.Export("initWithCoder:")]
        public ScreenConnectSessionTypePreferencesViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public ScreenConnectSessionTypePreferencesViewController() : base("ScreenConnectSessionTypePreferencesView")
        {
        }

        public override AppKit.NSImage Icon
        {
            get
            {
                return AppKit.NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);
            }
        }
                
        public new ScreenConnectSessionTypePreferencesView View
        {
            get { return (ScreenConnectSessionTypePreferencesView)base.View; }
        }

        #region overrides

        /// <summary>
        /// The title is assigned before base.Initialize runs, so it is already set during the base
        /// initialization.
        /// </summary>
        protected override void Initialize()
        {            
            this.Title = UIResources.butScreenConnect;
            base.Initialize();            
        }
        #endregion
    }
}
