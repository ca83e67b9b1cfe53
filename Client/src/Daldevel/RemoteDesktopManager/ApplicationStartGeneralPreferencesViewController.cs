/*
 * Declares a view class and its controller for the Application Start preferences page, both
 * registered under Objective-C names so they can be created from an archive through their
 * initWithCoder constructors. Unlike the other pages here, the controller builds no UI in code and
 * only supplies Title, Icon and a typed View.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ApplicationStartGeneralPreferencesView")]
    public class ApplicationStartGeneralPreferencesView : BaseView
    {
        public ApplicationStartGeneralPreferencesView(System.IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ApplicationStartGeneralPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("ApplicationStartGeneralPreferencesViewController")]
    public class ApplicationStartGeneralPreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public ApplicationStartGeneralPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public ApplicationStartGeneralPreferencesViewController() : base("ApplicationStartGeneralPreferencesView")
        {
        }

        public override AppKit.NSImage Icon
        {
            get
            {
                return AppKit.NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

        /// <summary>
        /// Hides the base View with a typed one; the cast throws if the loaded view is not an
        /// ApplicationStartGeneralPreferencesView.
        /// </summary>
        public new ApplicationStartGeneralPreferencesView View
        {
            get
            {
                return (ApplicationStartGeneralPreferencesView)base.View;
            }
        }

        protected override void Initialize()
        {
            this.Title = Properties.UIResources.butApplicationStart;
            base.Initialize();
        }
    }
}
