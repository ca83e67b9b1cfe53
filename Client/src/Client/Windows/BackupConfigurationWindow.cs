/*
 * Wraps a BackupDataSourceView for one data source in a modal dialog. OnOk validates the view,
 * saves it into the data source, saves the options, responds Ok and hides the dialog. Invalid
 * input keeps the dialog open with nothing saved.
 */
using Client.Utils;
using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows
{
	public class BackupConfigurationWindow : BaseModalDialog
	{
		[Builder.Object] private readonly Box boxSettings = null;

		private readonly BaseConnectionDataSource dataSource;
		private readonly BackupDataSourceView backupDataSourceView = new BackupDataSourceView();

		public BackupConfigurationWindow(BaseConnectionDataSource dataSource, bool isMigration = false)
			: base(EngineCurrencyManager.Engine(dataSource))
		{
			this.dataSource = dataSource;
			
			// The isMigration flag is passed straight through to the view when it loads the data
			// source.
			this.backupDataSourceView.LoadDataSource(dataSource, isMigration);
			this.boxSettings.Add(this.backupDataSourceView);
		}

		#region Event handling

		private void OnOk(object sender, EventArgs args)
		{
			if (!this.backupDataSourceView.ValidateDataSource())
			{
				return;
			}
			
			// Options are saved only after the view's settings have been written into the data
			// source.
			this.backupDataSourceView.SaveDataSource(this.dataSource);
			
			OptionManager.SaveOptionsSensitive();

			this.Respond(ResponseType.Ok);
			this.Hide();
		}

		#endregion
	}
}
