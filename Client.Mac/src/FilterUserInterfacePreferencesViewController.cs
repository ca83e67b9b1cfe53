/*
 * Preferences page for search-field settings, registered for nib loading. It shows the computer
 * system image as its icon and offers a typed View accessor.
 */
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Client.Scaffolds.Controllers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using ObjCRuntime;
using SystemConfiguration;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FilterUserInterfacePreferencesViewController")]
	public class FilterUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		[Export("initWithCoder:")]
		public FilterUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public FilterUserInterfacePreferencesViewController() : base(nameof(FilterUserInterfacePreferencesViewController))
		{
		}

		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

		public FilterUserInterfacePreferencesView View => (FilterUserInterfacePreferencesView) base.View;

		protected override void Initialize()
		{
			// The title is assigned before base.Initialize runs, so it is already in place during
			// the base setup.
			this.Title = UIResources.gbSearchField;

			base.Initialize();
		}
	}
}
