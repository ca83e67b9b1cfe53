/*
 * Preferences page for tab bar settings, whose contents come from the nib named after the class.
 * It shows the system computer image as its icon, and its title comes from the localized resources
 * and is assigned before base initialization runs.
 */
using System.Linq;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(TabBarUserInterfacePreferencesViewController))]
	public class TabBarUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		#region Constructors

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public TabBarUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public TabBarUserInterfacePreferencesViewController() : base("TabBarUserInterfacePreferencesViewController")
		{
		}
		#endregion
		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

		public new TabBarUserInterfacePreferencesView View => (TabBarUserInterfacePreferencesView)base.View;

		protected override void Initialize()
		{
			this.Title = UIResources.butTabBar;
			base.Initialize();
		}
	}
}
