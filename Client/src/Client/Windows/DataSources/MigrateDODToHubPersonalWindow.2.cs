/*
 * Runs a three-step wizard that migrates chosen drive data sources from the given source into a
 * newly created data source. The steps are: tick drives in a checkbox list, watch per-drive
 * progress bars, then read the success, skip and error counts. The step enum's order drives both
 * OnNext, which just increments it, and the stack page that SetControlStates shows. Progress
 * reports fill a name-keyed map of progress widgets and a map of exceptions, and the result counts
 * are computed from both. Global sync, refresh-timer and data-source-changed flags are captured on
 * open, overridden during the migration, and restored when the window is destroyed.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Gtk;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;

namespace Client.Windows.DataSources
{
	public class MigrateDODToHubPersonalWindow : BaseModalDialog
	{
		/// <summary>
		/// Values must stay in page order, because OnNext advances by adding one to the underlying
		/// int. Each name also serves as the stack page name.
		/// </summary>
		private enum MigrationStep
		{
			FileSelection,
			Migration,
			Result
		}

		// Column identifier
		private const int SELECTDATASOURCES_CHECKED = 1;
		/// <summary>
		/// Store columns: 0 holds the display name, 1 the checked flag and 2 the drive info object,
		/// matching the AppendValues order in the constructor.
		/// </summary>
		private const int SELECTDATASOURCES_FILE = 2;

		// Control & objects
		[Builder.ObjectAttribute] private readonly Button butCancel;
		[Builder.ObjectAttribute] private readonly Button butFinish;
		[Builder.ObjectAttribute] private readonly Button butNext;
		[Builder.ObjectAttribute] private readonly Grid gridMigration;
		[Builder.ObjectAttribute] private readonly Grid gridResult;
		[Builder.ObjectAttribute] private readonly Label lblSuccessCount;
		[Builder.ObjectAttribute] private readonly Label lblErrorsCount;
		[Builder.ObjectAttribute] private readonly Label lblSkipCount;
		[Builder.ObjectAttribute] private readonly ListStore storeSelectDataSources;
		[Builder.ObjectAttribute] private readonly Stack stackDisplay;
		[Builder.ObjectAttribute] private readonly TextView txtResultMessage;
		[Builder.ObjectAttribute] private readonly TreeView tvSelectDataSources;

		/// <summary>
		/// Keyed by drive name from progress reports. A UserCancelConnectionException counts as a
		/// skip, and any other exception counts as an error.
		/// </summary>
		readonly Dictionary<string, Exception> exceptions = new Dictionary<string, Exception>();
		/// <summary>
		/// One progress widget per drive name. The count of entries is the total used on the result
		/// page.
		/// </summary>
		readonly Dictionary<string, MigrationProgress> progresses = new Dictionary<string, MigrationProgress>();

		readonly bool connectionRefreshDisabled;
		readonly bool dataSourceChangedDisabled;
		readonly DaldevelOnlineDriveConnectionDataSource source;
		readonly bool syncManagerDisabled;
		MigrationStep currentMigrationStep;
		bool migrationCompleted;
		
		public MigrateDODToHubPersonalWindow(DaldevelOnlineDriveConnectionDataSource source) : this(source, BuilderHelper.CreateBuilder())
		{
		}
		
		MigrateDODToHubPersonalWindow(DaldevelOnlineDriveConnectionDataSource source, Builder builder) : base(builder.GetRawOwnedObject("MigrateDODToHubPersonalWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			
			this.source = source;

			Destroyed += OnWindowClosed;
			currentMigrationStep = MigrationStep.FileSelection;

			stackDisplay.AddNamed(tvSelectDataSources, MigrationStep.FileSelection.ToString());
			stackDisplay.AddNamed(gridMigration, MigrationStep.Migration.ToString());
			stackDisplay.AddNamed(gridResult, MigrationStep.Result.ToString());

			// The flags are read before being changed so that OnWindowClosed can restore them.
			// DisableDataSourceChanged is only recorded here and is toggled around data source
			// creation in Migrate.
			connectionRefreshDisabled = ConnectionManager.DisableRefreshTimer;
			dataSourceChangedDisabled = DataSourceManager.DisableDataSourceChanged;
			syncManagerDisabled = SyncTypeManager.Disabled;

			SyncTypeManager.Disabled = true;
			ConnectionManager.DisableRefreshTimer = true;

			// Every drive starts checked, so Next is enabled immediately if at least one drive
			// exists.
			foreach (var drive in this.source.Client.GetDriveDataSources())
			{
				storeSelectDataSources.AppendValues(drive.Name, true, drive);
			}

			SetControlStates();

			AnalyticsManager.AddFeatureEvent(FeatureType.DodToHubPersonalMigrationTool, "Opened");
		}

		void CreateWaitProgess(string name)
		{
			// Reports repeat for the same name, so a widget is created only for the first one.
			if (progresses.ContainsKey(name)) return;

			var progress = new MigrationProgress();
			progress.Text = name;
			progress.Value = 0;
			gridMigration.Add(progress);
			progresses.Add(name, progress);
		}

		private void Migrate(IProgress<DataSourceMigratorProgress> progress)
		{
			gridMigration.ClearWidgets();
			progresses.Clear();
			
			var files = new List<string>();

			// The callback returns false to keep iterating, so every checked row's drive name is
			// collected.
			storeSelectDataSources.Foreach((model, path, iter) =>
			{
				if (!(bool)model.GetValue(iter, SELECTDATASOURCES_CHECKED)) return false;
				var file = model.GetValue(iter, SELECTDATASOURCES_FILE) as RDMODriveDataSourceInfo;
				files.Add(file.Name);
				return false;
			});

			var migrator = new DODToHubPersonalMigrator(source, files.ToArray());
			
			try
			{
				BaseConnectionDataSource dest;

				try
				{
					// Data-source-changed notifications are enabled while the destination is
					// created. Afterwards they are disabled again only if they were disabled when
					// the window opened, even if creation throws.
					DataSourceManager.DisableDataSourceChanged = false;
					dest = migrator.CreateDataSource(progress, source.IsDefault);
				}
				finally
				{
					if (dataSourceChangedDisabled) DataSourceManager.DisableDataSourceChanged = true;
				}

				// A null destination closes the wizard without migrating anything.
				if (dest == null)
				{
					Respond(ResponseType.Close);
					return;
				}

				migrator.Migrate(progress, dest);
				SetControlStates();
			}
			catch (Exception ex)
			{
				// Any failure is logged silently, returns the wizard to file selection and shows
				// the exception message in a modal error dialog.
				LogManager.LogSilentError(ex);
				currentMigrationStep = MigrationStep.FileSelection;
				SetControlStates();
				using (var dialog = new MessageDialog(this, DialogFlags.Modal, MessageType.Error, ButtonsType.Ok, false, "{0}", ex.Message))
				{
					dialog.Run();
					dialog.Destroy();
				}
			}
		}
		
		void OnNext(object sender, EventArgs args)
		{
			// Advances exactly one step. Going past Result cannot happen because Next is never
			// sensitive on the result page.
			currentMigrationStep = (MigrationStep)((int)currentMigrationStep + 1);
			SetControlStates();

			switch (currentMigrationStep)
			{
				case MigrationStep.Migration:
					var progress = new Progress<DataSourceMigratorProgress>();
					progress.ProgressChanged += UpdateProgress;
					Migrate(progress);
					break;
				case MigrationStep.Result:
					// Example: 5 progress widgets with one cancel exception and one other
					// exception give 3 successes, 1 skip and 1 error. Only drives that reported
					// progress count toward the total.
					var total = progresses.Count;
					var errorsCount = exceptions.Count(x => !(x.Value is UserCancelConnectionException));
					var skipCount = exceptions.Count(x => x.Value is UserCancelConnectionException);

					lblSuccessCount.Text = $"{total - errorsCount - skipCount}";
					lblSkipCount.Text = $"{skipCount}";
					lblErrorsCount.Text = $"{errorsCount}";

					// Each failed or skipped drive is listed on its own line as "name : message".
					txtResultMessage.Buffer.Text = errorsCount + skipCount == 0
						? MsgResources.AllFilesWereMigratedSuccessfully
						: MsgResources.TheFollowingFilesWerentSuccessfullyMigrated + " " + string.Join("\r\n",
							  exceptions.Select(x => x.Key + " : " + x.Value.Message));
					break;
			}
		}

		void UpdateProgress(object sender, DataSourceMigratorProgress report)
		{
			CreateWaitProgess(report.Name);

			// A zero-progress report only creates the widget or records an exception, and leaves
			// the bar's value unchanged.
			if (report.Progress > 0)
			{
				progresses[report.Name].Value = report.Progress;
			}

			if (report.Exception != null)
			{
				exceptions[report.Name] = report.Exception;
			}

			// Next unlocks once every bar reaches 100. An empty map also counts as complete,
			// because All returns true for no elements.
			migrationCompleted = progresses.All(p => p.Value.Value >= 100);
			SetControlStates();
		}

		void SetControlStates()
		{
			var isAnyChecked = false;

			switch (currentMigrationStep)
			{
				case MigrationStep.FileSelection:
					stackDisplay.SetVisibleChildFull(MigrationStep.FileSelection.ToString(), StackTransitionType.None);
					storeSelectDataSources.Foreach(
						  (model, path, iter) =>
						  {
							  // Returning true ends Foreach, so iteration stops at the first
							  // checked row and isAnyChecked stays true. It ends false only if no
							  // row is checked.
							  isAnyChecked = (bool)model.GetValue(iter, SELECTDATASOURCES_CHECKED);

							  return isAnyChecked;
						  }
					  );
					break;
				case MigrationStep.Migration:
					stackDisplay.SetVisibleChildFull(MigrationStep.Migration.ToString(), StackTransitionType.None);
					break;
				case MigrationStep.Result:
					stackDisplay.SetVisibleChildFull(MigrationStep.Result.ToString(), StackTransitionType.None);
					break;
			}

			butNext.Sensitive = (currentMigrationStep == MigrationStep.FileSelection && isAnyChecked) ||
				(currentMigrationStep == MigrationStep.Migration && migrationCompleted);
			butCancel.Sensitive = currentMigrationStep == MigrationStep.FileSelection;
			// Finish is both shown and enabled only on the result page, while Cancel works only
			// before migration starts.
			butFinish.Visible = butFinish.Sensitive = currentMigrationStep == MigrationStep.Result;
		}

		void OnCellToggled(object sender, ToggledArgs args)
		{
			TreeIter iter;

			// Flips the checked flag of the clicked row, then re-evaluates whether Next may be
			// enabled.
			if (!storeSelectDataSources.GetIter(out iter, new TreePath(args.Path))) return;

			if (storeSelectDataSources.GetValue(iter, SELECTDATASOURCES_CHECKED) is bool isChecked)
			{
				storeSelectDataSources.SetValue(iter, SELECTDATASOURCES_CHECKED, !isChecked);
			}

			SetControlStates();
		}

		void OnWindowClosed(object sender, EventArgs args)
		{
			// This will reload the data sources (DataSources UI)
			DataSourceManager.DisableDataSourceChanged = true;

			// Notifications stay disabled during the refresh. They are re-enabled afterwards only
			// if they were on when the window opened, even if the refresh throws.
			try
			{
				UIService.FrmMain.RefreshDataSources();
			}
			finally
			{
				if (!dataSourceChangedDisabled) DataSourceManager.DisableDataSourceChanged = false;
			}

			if (ConnectionManager.IsReady) UIService.FrmMain.RefreshView();

			// Sync and the refresh timer are turned back on only if they were on before the window
			// disabled them.
			if (!syncManagerDisabled) SyncTypeManager.Disabled = false;
			if (!connectionRefreshDisabled) ConnectionManager.DisableRefreshTimer = false;
		}
	}
}
