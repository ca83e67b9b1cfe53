/*
 * Controls the SQLite advanced tab. Its one action opens the advanced settings sheet on the data
 * source's AdvancedParameters, passing the labels in ignoreTab, and stores the edited values back
 * only when the sheet returns OK.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Controllers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLiteAdvancedTabViewController")]
	public class SQLiteAdvancedTabViewController : BgalvoTecSourceViewController
	{
		#region Constructors

		public SQLiteAdvancedTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SQLiteAdvancedTabViewController(NSCoder coder) : base(coder)
		{
		}

		public SQLiteAdvancedTabViewController(BaseConnectionDataSource dataSource) : 
			base("SQLiteAdvancedTabView", NSBundle.MainBundle, dataSource)
		{
		}

		#endregion
		/// <summary>
		/// Resource label texts handed to the advanced settings dialog; the array is filled from
		/// UIResources each time a controller instance is created.
		/// </summary>
		readonly string[] ignoreTab = {
			UIResources.lblDefaultSettings,
			UIResources.lblSessionTimeOut,
			UIResources.lblColor,
			UIResources.lblCyan,
			UIResources.lblMagenta,
			UIResources.lblYellow,
			UIResources.lblBlack,
			UIResources.lblSessionOptions,
			UIResources.lblUseStandardRDPPort,
			UIResources.lblNoAdminMode,
			UIResources.lblClipboard,
			UIResources.lblAutoResolution,
			UIResources.lblColorDepth,
			UIResources.lblDesktopComposition
		};

		#region Actions

		[Export("butAdvancedSettingsClick:")]
		void OnAdvancedSettings(NSObject sender)
		{
			var dlg = new DataSourcesAdvancedSettingsController(ignoreTab);
			// The cast throws if DataSource is not a SQLite data source; cancelling the sheet
			// leaves AdvancedParameters unchanged.
			var tmp = (SQLiteConnectionDataSource)DataSource;
			dlg.AdvancedSettings = tmp.AdvancedParameters;

			if (DialogHelper.RunSheetForController(dlg) == DialogResult.OK)
			{
				tmp.AdvancedParameters = dlg.AdvancedSettings;
			}
		}

		#endregion

		/// <summary>
		/// Gets the view
		/// </summary>
		public new SQLiteAdvancedTabView View
		{
			// Hides the base View with the typed view; the cast throws if the loaded view is of
			// another type.
			get { return (SQLiteAdvancedTabView) base.View; }
		}
	}
}
