/*
 * Controller for the favorites preferences page, built from the nib named after its view. It shows
 * the system computer image as its icon and sets its title before the base initialization runs.
 */
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("FavoritesUserInterfacePreferencesViewController")]
	public class FavoritesUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		[Export("initWithCoder:")]
		public FavoritesUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{

		}

		public FavoritesUserInterfacePreferencesViewController() : base("FavoritesUserInterfacePreferencesView")
		{

		}

		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
			}
		}

		protected override void Initialize()
		{
			this.Title = UIResources.lblFavorites;

			base.Initialize();
		}

		/// <summary>
		/// Exposes the base view as its concrete type; the explicit cast throws if the loaded view
		/// is of some other class.
		/// </summary>
		public new FavoritesUserInterfacePreferencesView View => (FavoritesUserInterfacePreferencesView)base.View;
	}
}
