/*
 * Preferences page for the title bar settings, shown with the system computer icon and a localized
 * title. View casts the base view to its concrete type.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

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

		public override NSImage Icon
		{
			get { return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer); }
		}

		public new TitleBarUserInterfacePreferencesView View
		{
			get { return (TitleBarUserInterfacePreferencesView)base.View; }
		}

		protected override void Initialize()
		{
			// The title is set before the base call, so any setup there that reads Title finds it
			// already set.
			Title = UIResources.gbTitleBar;

			base.Initialize();
		}
	}
}
