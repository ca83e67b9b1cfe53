/*
 * Hosts the four event pages as notebook tabs, in the order before connect, after connect, before
 * disconnect and after disconnect. SaveInConnection asks each page to save into the same
 * connection.
 */
using Client.Core.Views;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.EventsSettings
{
	public class ConnectionEventsSettingsView : BaseConnectionSettingsView
	{
		[Builder.Object] readonly Notebook notebook;

		public ConnectionEventsSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
		{
			notebook.AppendPage(new ConnectionEventsSettingsBeforeOpenView(Engine, Connection), new Label(UIResources.lblBeforeConnect));
			notebook.AppendPage(new ConnectionEventsSettingsAfterOpenView(Engine, Connection), new Label(UIResources.lblAfterConnect));
			notebook.AppendPage(new ConnectionEventsSettingsBeforeCloseView(Engine, Connection), new Label(UIResources.lblBeforeDisconnect));
			notebook.AppendPage(new ConnectionEventsSettingsAfterCloseView(Engine, Connection), new Label(UIResources.lblAfterDisconnect));
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			// Children that do not implement IConnectionSettingPage are skipped. Saving stops at
			// the first page that returns false, so later tabs are not written.
			foreach (Widget widget in notebook)
			{
				IConnectionSettingPage page = widget as IConnectionSettingPage;
				if (page != null && !page.SaveInConnection(connectionToSave))
				{
					return false;
				}
			}

			return true;
		}
	}
}
