/*
 * Hosts the asset settings pages in a notebook and coordinates them for the connection being
 * edited. The constructor adds the pages in a fixed order, leaving out the contact page for
 * RemoteSessionInfo connections, and disables every settings page when the role cannot edit
 * information. SaveInConnection hands the save to each page implementing IConnectionSettingPage,
 * and OptionChanged passes host and team changes to the network and summary pages.
 */
using System;
using Gtk;
using Client.Interfaces;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.AssetSettings
{
	public class ConnectionAssetSettingsView : BaseConnectionSettingsView, IOptionChangeAware
	{
		
		[Builder.Object] readonly Notebook notebook = null;

		#region Constructor

		public ConnectionAssetSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
		{
			notebook.AppendPage(new ConnectionAssetSettingsSummaryView(engine, Connection), new Label(UIResources.lblSummary));
			notebook.AppendPage(new ConnectionAssetSettingsNetworkView(engine, Connection), new Label(UIResources.lblNetwork));
			notebook.AppendPage(new ConnectionAssetSettingsSoftwareView(engine, Connection), new Label(UIResources.lblSoftware));
			notebook.AppendPage(new ConnectionAssetSettingsHardwareView(engine, Connection), new Label(UIResources.lblHardware));
			notebook.AppendPage(new ConnectionAssetSettingsLocationView(engine, Connection), new Label(UIResources.lblLocation));
			if (Connection.ConnectionType != ConnectionType.RemoteSessionInfo)
			{
				notebook.AppendPage(new ConnectionAssetSettingsContactView(engine, Connection), new Label(UIResources.lblContact));
			}
			notebook.AppendPage(new ConnectionAssetSettingsPurchaseView(engine, Connection), new Label(UIResources.lblPurchase));
			notebook.AppendPage(new ConnectionAssetSettingsNotesView(engine, Connection), new Label(UIResources.lblNotes));

			// Every settings page gets the same sensitivity, so a role without edit rights sees
			// all of them read-only.
			foreach (Widget child in notebook)
			{
				if (child is BaseConnectionSettingsView childSettingsView)
				{
					child.Sensitive = engine.Role.CanEditInformation(Connection);
				}
			}
		}

		#endregion

		#region Base Class Override

		public override bool SaveInConnection(Connection connectionToSave)
		{
			// Without edit rights nothing is saved, yet true is returned to report success.
			if (!Engine.Role.CanEditInformation(Connection))
			{
				return true;
			}

			// All stops at the first page returning false, so later pages are not saved and the
			// result is false.
			return notebook.OfType<IConnectionSettingPage>().All(page => { return page.SaveInConnection(connectionToSave); });
		}

		/// <summary>
		/// After the base view-only handling, the contact page is also put into its own view mode.
		/// </summary>
		public override void SetViewOnly()
		{
			base.SetViewOnly();

			foreach (var child in notebook)
			{
				if (child is ConnectionAssetSettingsContactView contactPage)
				{
					contactPage.SetViewMode();
				}
			}
		}


		#endregion

		/// <summary>
		/// Host sets the network page's host and TeamChanged selects the team with the given ID on
		/// the summary page; other names, or values that are not strings, are ignored.
		/// </summary>
		public void OptionChanged(string optionName, object option)
		{
			switch (optionName)
			{
				case "Host":
					if (option is string host)
					{
						foreach (var child in notebook)
						{
							if (child is ConnectionAssetSettingsNetworkView assetSettingsNetworkView)
							{
								assetSettingsNetworkView.Host = host;
							}
						}

					}
					break;
				case "TeamChanged":

					if (option is string teamId)
					{
						foreach (var child in notebook)
						{
							if (child is ConnectionAssetSettingsSummaryView assetSettingsView)
							{
								assetSettingsView.ContactTeamLinkID = teamId;
							}
						}
					}
					break;
			}
		}
	}
}
