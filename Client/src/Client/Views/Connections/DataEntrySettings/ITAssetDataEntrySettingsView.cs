/*
 * Shows the IT asset settings by placing a ConnectionAssetSettingsView inside this view, with
 * saving and view-only mode passed on to it.
 */
using Client.Typings;
using Client.Interfaces;
using Client.Views.Connections.AssetSettings;
using Client.Windows.Edit;
using Client.Windows.Select;
using Client.Windows.Settings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Favorite;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Services;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.DataEntrySettings
{
	[EditorForTypeDescriptor(typeof(DataEntryITAssetConnectionTypeDescriptor))]
	public class ITAssetDataEntrySettingsView : BaseConnectionSettingsView
	{
		private readonly ConnectionAssetSettingsView informationView;

		public ITAssetDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
		{
			this.informationView = new ConnectionAssetSettingsView(this.Engine, this.Connection);

			this.Add(this.informationView);
		}

		#region Base Method Overide
		public override bool SaveInConnection(Connection connectionToSave)
		{
			// The save result is exactly what the inner view returns.
			return this.informationView.SaveInConnection(connectionToSave);
		}

		public override void SetViewOnly()
		{
			base.SetViewOnly();
			// The base view is made read-only first, then the inner view, which handles its own
			// widgets.
			this.informationView.SetViewOnly();
		}
		#endregion
	}
}
