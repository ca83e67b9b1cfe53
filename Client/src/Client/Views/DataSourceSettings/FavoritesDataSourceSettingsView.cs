/*
 * A settings page built from the "FavoritesSystemSettingsView" object of a fresh GTK builder, with
 * its text translated. The data source passed in is not kept. Save writes nothing and returns
 * false.
 */
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;

namespace Client.Views.DataSourceSettings {
	using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;
	public class FavoritesDataSourceSettingsView : BgalvoTecSourceSettingsView {
		
		public FavoritesDataSourceSettingsView (BaseConnectionDataSource dataSource) :
			this(dataSource, BuilderHelper.CreateBuilder())
		{

		}

		/// <summary>
		/// The builder is created first so the base class can wrap the raw widget before
		/// Autoconnect binds fields and handlers to this instance.
		/// </summary>
		private FavoritesDataSourceSettingsView (BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("FavoritesSystemSettingsView")) {
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
		}

		public override bool Save(DataSourceSettings dataSourceSettings)
		{
			
			return false;
		}
	}

}
