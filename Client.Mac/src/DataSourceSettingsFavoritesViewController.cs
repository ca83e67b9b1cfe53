/*
 * Controller for the favorites data source settings page. The parameterless constructor loads the
 * nib of the same name from the main bundle, and View returns the base view cast to the favorites
 * view type.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(DataSourceSettingsFavoritesViewController))]
	public class DataSourceSettingsFavoritesViewController : BgalvoTecSourceSettingsViewController
	{
		public DataSourceSettingsFavoritesViewController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public DataSourceSettingsFavoritesViewController (NSCoder coder) : base (coder) {}

		public DataSourceSettingsFavoritesViewController () : base ("DataSourceSettingsFavoritesViewController", NSBundle.MainBundle) {}

		public new DataSourceSettingsFavoritesView View
		{
			get { return (DataSourceSettingsFavoritesView)base.View; }
		}
	}
}
