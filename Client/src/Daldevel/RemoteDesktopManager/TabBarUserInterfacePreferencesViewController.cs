/*
 * Supplies the tab bar preferences pane: it passes its class name to the base constructor, shows
 * the system computer image as its icon, and takes its title from the butTabBar resource during
 * initialization.
 */
using Foundation;
using AppKit;

using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TabBarUserInterfacePreferencesViewController")]
    public class TabBarUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        #region Inherited Methods

        [Export("initWithCoder:")]
        public TabBarUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public TabBarUserInterfacePreferencesViewController() : base(nameof(TabBarUserInterfacePreferencesViewController))
        {
        }

        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the loaded view has a different class.
        /// </summary>
        public new TabBarUserInterfacePreferencesView View => (TabBarUserInterfacePreferencesView)base.View;

        protected override void Initialize()
        {
            // The title is assigned before base initialization runs.
            Title = UIResources.butTabBar;

            base.Initialize();
        }

        #endregion
    }
}
