/*
 * Preferences page for title bar options. It supplies a system computer image as its icon and sets
 * its title before the base preferences setup runs.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using CrossUI.iOS.Dialog.Elements;
using CrossUI.macOS.Dialog.Elements;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TitleBarUserInterfacePreferencesViewController")]
    public class TitleBarUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public TitleBarUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public TitleBarUserInterfacePreferencesViewController() : base("TitleBarUserInterfacePreferencesViewController")
        {

        }

        /// <summary>
        /// Built from a system image name, so no bundled image asset is needed.
        /// </summary>
        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

        public new TitleBarUserInterfacePreferencesView View => (TitleBarUserInterfacePreferencesView)base.View;

        #region Methods

        protected override void Initialize()
        {
            // The title is set before base.Initialize, so it is already in place during the base
            // class setup.
            Title = UIResources.gbTitleBar;

            base.Initialize();
        }

        #endregion
    }
}
