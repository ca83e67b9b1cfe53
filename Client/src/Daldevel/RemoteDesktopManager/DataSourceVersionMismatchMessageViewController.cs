/*
 * Builds a warning dialog for when the connected data source and the application differ in
 * version, comparing only the major and minor numbers. LoadView starts from a default update
 * recommendation. It replaces that text with a server-version comparison for the RDMS data source,
 * or a hub-version comparison for the two hub types. If the application is the older side, the
 * Update button is shown and wired to an update check; otherwise it is hidden. The "don't show
 * again" checkbox is bound through key-value coding to DontShowMessageAgain.
 */
#nullable enable

using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceVersionMismatchMessageViewController : BaseViewController
	{
		/// <summary>
		/// Backing field for the checkbox state exposed as DontShowMessageAgain.
		/// </summary>
		private bool dontShowMessageAgain;
		private readonly NSButton chkDontShowAgain = new NSButton();
		private readonly NSButton updateBtn = new NSButton();

		/// <summary>
		/// Both buttons go into the dialog host's extra control area rather than the grid;
		/// updateBtn is listed here even when LoadView later hides it.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls => new[]
		{
			this.chkDontShowAgain,
			this.updateBtn,
		};

		[Export("dontShowMessageAgain")]
		public bool DontShowMessageAgain
		{
			get { return this.dontShowMessageAgain; }
			set
			{
				// Will/DidChangeValue notify the checkbox binding; the key string must match the
				// Export name or the bound control misses the change.
				this.WillChangeValue("dontShowMessageAgain");
				this.dontShowMessageAgain = value;
				this.DidChangeValue("dontShowMessageAgain");
			}
		}

		public DataSourceVersionMismatchMessageViewController() : base()
		{
			this.chkDontShowAgain.BezelStyle = NSBezelStyle.RoundRect;
			this.chkDontShowAgain.SetButtonType(NSButtonType.Switch);
			this.chkDontShowAgain.Title = UIResources.lblDontShowAgain;
			this.updateBtn.Title = UIResources.lblUpdate;
		}

		public override void LoadView()
		{
			base.LoadView();

			// Hiding Cancel leaves Continue as the only standard button for closing the dialog.
			if (this.DialogHost != null)
			{
				this.DialogHost.CancelButton.Hidden = true;
				this.DialogHost.OKButton.Title = UIResources.lblContinue;
			}

			var headerView = new HeaderView();
			headerView.TranslatesAutoresizingMaskIntoConstraints = false;
			headerView.Title = UIResources.lblWarning;
			headerView.Image = ImageResources.WarningLarge;
			headerView.EmbedUnder(this.View);

			var grid = new Daldevel.UIGrid.UIGrid(this.Class.Name);
			var box = grid.CreateBox(false);

			// isLower becomes true only when the application is older than the server or hub, and
			// it alone decides whether the Update button is shown.
			var isLower = false;
			var str = MsgResources.WeRecommendUpdatingRDM;

			if (ConnectionManager.DataSource.DataSourceType == DataSourceType.RDMSDataSource && ConnectionManager.DataSource is RDMSConnectionDataSource rdmsds)
			{
				var dataSourceVersionStr = rdmsds.ServerVersion;
				if (dataSourceVersionStr != null)
				{
					// System.Version throws on a string it cannot parse, including one with a
					// single component such as "5", so ServerVersion must have at least
					// major.minor.
					var dsVersion = new System.Version(dataSourceVersionStr);
					var rdmVersion = new System.Version(ApplicationManager.Version);
					var dsVersionStr = dsVersion.Major + "." + dsVersion.Minor;
					var rdmVersionStr = rdmVersion.Major + "." + rdmVersion.Minor;

					// Only major.minor are compared: a server at 2023.2.10 and an application at
					// 2023.2.15 match, so the default message is kept.
					if(dsVersion.Major != rdmVersion.Major || dsVersion.Minor != rdmVersion.Minor)
					{
						str = string.Format(MsgResources.TheRDMSVersionXAndRDMVersionXAreMismatched, dsVersionStr, rdmVersionStr);
						// Example: application 2023.1 with server 2023.2 has the same major and a
						// smaller minor, so it counts as lower and updating is recommended.
						// Application 2024.1 with server 2023.3 falls to the else branch.
						if (rdmVersion.Major < dsVersion.Major || (rdmVersion.Major == dsVersion.Major && rdmVersion.Minor < dsVersion.Minor))
						{
							str += " " + MsgResources.WeRecommendUpdatingRDM;
							isLower = true;
						}
						else
						{
							str += " " + MsgResources.WeRecommendUpdatingBRAROVANOrDowngradingRDM;
						}
					}
				}
			}

			// The RDMS and hub source types are distinct values, so at most one of the two blocks
			// rewrites the message.
			if (ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelHub || ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelHubBusiness || ConnectionManager.DataSource.DataSourceType == DataSourceType.DaldevelServer)
			{
				// Only the two hub types query a version; the server type gets null, so the
				// comparison below is skipped for it.
				var hubVersion = ConnectionManager.DataSource.DataSourceType switch
				{
					DataSourceType.DaldevelHub
					or DataSourceType.DaldevelHubBusiness => DaldevelHubDataSourceManager.GetVersion(ConnectionManager.DataSource.ID),
					_ => null,
				};
				var rdmVersion = new System.Version(ApplicationManager.Version);

				if (hubVersion != null)
				{
					var hubVersionStr = hubVersion.Major + "." + hubVersion.Minor;
					var rdmVersionStr = rdmVersion.Major + "." + rdmVersion.Minor;
					if (hubVersion.Major != rdmVersion.Major || hubVersion.Minor != rdmVersion.Minor)
					{
						str = string.Format(MsgResources.TheHubVersionXAndRDMVersionYAreMismatched, hubVersionStr, rdmVersionStr);
						if (rdmVersion.Major < hubVersion.Major || (rdmVersion.Major == hubVersion.Major && rdmVersion.Minor < hubVersion.Minor))
						{
							str += " " + MsgResources.WeRecommendUpdatingRDM;
							isLower = true;
						}
						else
						{
							// When the application is newer than the hub, a read-only notice is
							// appended instead of an update recommendation.
							str += " " + MsgResources.YourDatasourceIsInReadOnlyMode;
						}
					}
				}
			}

			// The message goes into a 600-wide, 50-high multi-line label placed in a 50-high row.
			var fieldCell = new UIMultiLineLabelCell(str, 600, 50);
			box.CreateRow(50, fieldCell);
			if (!isLower)
			{
				this.updateBtn.Hidden = true;
			}
			else
			{
				EventSubscriptionHandler.RegisterEventHandler(this.Update, eventHandler => this.updateBtn.Activated += eventHandler, eventHandler => this.updateBtn.Activated -= eventHandler);
			}

			var size = grid.GetMinimumSize();
			// Adds 75 points beyond the grid's minimum height; the view also holds the header
			// embedded above the grid.
			size.Height += 75;
			this.View.PreferredSize = size;

			grid.EmbedUnder(this.View, headerView);
			// Binding the checkbox value to the exported key keeps DontShowMessageAgain in step
			// with clicks on the checkbox.
			this.chkDontShowAgain.Bind(Extensions.ToNSString("value"), this, "dontShowMessageAgain", null);
		}

		private void Update(object sender, EventArgs e)
		{
			// Starts an update check only; it does not close the dialog.
			ActionManager.CheckForUpdate(true);
		}
	}
}
