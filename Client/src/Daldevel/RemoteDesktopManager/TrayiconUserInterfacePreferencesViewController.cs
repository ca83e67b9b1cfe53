/*
 * Supplies one preferences pane: the parameterless constructor passes the class name to the base
 * constructor, the pane uses the system computer image as its icon, and Initialize sets the title
 * before base initialization runs, so base logic already sees it.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TrayiconUserInterfacePreferencesViewController")]
    public class TrayiconUserInterfacePreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public TrayiconUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public TrayiconUserInterfacePreferencesViewController() : base(nameof(TrayiconUserInterfacePreferencesViewController))
        {

        }

        public override NSImage Icon { get => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer); }

        public new TrayiconUserInterfacePreferencesView View => (TrayiconUserInterfacePreferencesView)base.View;

        protected override void Initialize()
        {
            Title = UIResources.gbMenuBarAndDock;

			base.Initialize();
		}
	}
}
