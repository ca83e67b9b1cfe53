/*
 * Base GTK container for data source settings pages; it wraps a native widget handle, and its
 * default Save returns false.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.DataSourceSettings {
	public class BgalvoTecSourceSettingsView : Container {
		protected BgalvoTecSourceSettingsView (IntPtr raw) : base (raw){}
		
		public virtual bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
		{
			return false;
		}
	}
}
