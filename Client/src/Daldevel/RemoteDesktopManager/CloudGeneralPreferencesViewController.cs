/*
 * Preferences pane for the cloud general settings, which loads the nib named
 * CloudGeneralPreferencesViewController when built in code. It uses the system general-preferences
 * image as its icon and takes its title from the UI resources.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CloudGeneralPreferencesViewController")]
    public class CloudGeneralPreferencesViewController : BasePreferencesViewController
    {
        #region Constructors

        [Export("initWithCoder:")]
        public CloudGeneralPreferencesViewController(NSCoder coder)
            : base(coder)
        {

        }


        public CloudGeneralPreferencesViewController()
            : base("CloudGeneralPreferencesViewController")
        {

        }

        #endregion Constructors

        public new CloudGeneralPreferencesView View
        {
            get
            {
                // The cast throws InvalidCastException if the nib's root view is not a
                // CloudGeneralPreferencesView.
                return (CloudGeneralPreferencesView)base.View;
            }
        }

        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed((string)Client.AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }

        protected override void Initialize()
        {
            // The title is assigned before the base initialization runs rather than after it.
            Title = Properties.UIResources.butCloud;
            base.Initialize();
        }
    }
}
