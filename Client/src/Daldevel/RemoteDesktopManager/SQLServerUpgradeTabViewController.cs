/*
 * Backs the SQL Server tab of a data source editor. It derives two bindable flags from the
 * connection fields and handles buttons that test the server or database, create, update or
 * validate the database, send its schema, and show the upgrade script. AwakeFromNib observes the
 * server, security, user, password and database keys so that UpdateConnectionState reruns on each
 * edit. The flags raise key-value notifications so that bound controls follow them. All handlers
 * share the ConnectionDataSource model and report through Kernel.UIService messages.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.AddOn.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ImageResources = Daldevel.RemoteDesktopManager.Managers.ImageResources;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLServerUpgradeTabViewController")]
	public class SQLServerUpgradeTabViewController : BgalvoTecSourceViewController
	{
		public SQLServerUpgradeTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SQLServerUpgradeTabViewController (NSCoder coder) : base (coder)
		{
		}

		public SQLServerUpgradeTabViewController (SQLServerConnectionDataSource dataSource) : 
			base ("SQLServerUpgradeTabView", NSBundle.MainBundle, dataSource)
		{
		}

		/// <summary>
		/// Uses as, so this is null when the base holds a different data source type; every handler
		/// below dereferences it.
		/// </summary>
		public SQLServerConnectionDataSourceModel ConnectionDataSource
		{
			get { return base.ConnectionDataSource as SQLServerConnectionDataSourceModel; }
			set	{ base.ConnectionDataSource = value; }
		}

		bool isDatabaseAvailable;

		[Export ("isDatabaseAvailable")]
		public bool IsDatabaseAvailable
		{
			get { return isDatabaseAvailable; }

			set
			{
				// WillChangeValue and DidChangeValue must bracket the write so that Cocoa bindings
				// on isDatabaseAvailable see the new value; setting the field alone would leave
				// bound controls stale.
				WillChangeValue ("isDatabaseAvailable");
				isDatabaseAvailable = value;
				DidChangeValue ("isDatabaseAvailable");
			}
		}

		public SQLServerUpgradeTabView View
		{
			get { return (SQLServerUpgradeTabView)base.View; }
		}

		/// <summary>
		/// Exported so the view can bind to it; it is false when SqlAzure is set.
		/// </summary>
		[Export ("showTestServerButton")]
		bool ShowTestServerButton => !ConnectionDataSource.SqlAzure;

		bool isReadyToConnect;

		[Export ("isReadyToConnect")]
		public bool IsReadyToConnect
		{
			get { return isReadyToConnect; }

			set
			{
				WillChangeValue ("isReadyToConnect");
				isReadyToConnect = value;
				DidChangeValue ("isReadyToConnect");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Computes the flags once before observation starts; the Initial option also runs the
			// callback at each registration, and again on every change of that key.
			UpdateConnectionState();

			ObservingHandler.StartObserving(ConnectionDataSource, "server", NSKeyValueObservingOptions.Initial, UpdateConnectionState);
			ObservingHandler.StartObserving(ConnectionDataSource, "integratedSecurity", NSKeyValueObservingOptions.Initial, UpdateConnectionState);
			ObservingHandler.StartObserving(ConnectionDataSource, "user", NSKeyValueObservingOptions.Initial, UpdateConnectionState);
			ObservingHandler.StartObserving(ConnectionDataSource, "password", NSKeyValueObservingOptions.Initial, UpdateConnectionState);
			ObservingHandler.StartObserving(ConnectionDataSource, "database", NSKeyValueObservingOptions.Initial, UpdateConnectionState);
		}

		void UpdateConnectionState()
		{
			// Ready needs a non-blank server plus either integrated security or both a non-blank
			// user and password. For example, server "srv" with integrated security off, user "sa"
			// and a blank password gives false.
			IsReadyToConnect = !string.IsNullOrWhiteSpace(ConnectionDataSource.Server)
				&& (ConnectionDataSource.IntegratedSecurity
					|| (!string.IsNullOrWhiteSpace(ConnectionDataSource.User) && !string.IsNullOrWhiteSpace(ConnectionDataSource.Password)));

			// Reads IsReadyToConnect, so it must be assigned after it; when not ready, this is
			// false whatever the database name.
			IsDatabaseAvailable = IsReadyToConnect && !string.IsNullOrWhiteSpace(ConnectionDataSource.Database);
		}

		/// <summary>
		/// Runs the data source's own validation under a wait indicator and returns whether it
		/// passed. silent suppresses only the success message, and an exception is logged, shown
		/// and turned into false. The finally block hides the indicator on every path, including
		/// the early false return.
		/// </summary>
		bool ValidateDatabase(DatabaseConnectionDataSource dataSource, string name, bool silent = false, bool extendedValidation = false)
		{
			Kernel.UIService.ShowWaitProgress(string.Format(MsgResources.ValidatingX, name));

			try
			{
				// Null-conditional access gives a null window when the view or its window is not
				// available.
				var window = View?.Window?.ToIWindow();

				if (!dataSource.ValidateDatabase(null, window, extendedValidation))
				{
					return false;
				}

				if (!silent)
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.XPassedBasicValidation, name));
				}

				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
				Kernel.UIService.ShowValidationMessage(string.Format(MsgResources.UnableToUpdateXCrLfCrLf, name) + ex.Message);
				return false;
			}
			finally
			{
				Kernel.UIService.HideWaitProgress();
			}
		}


		#region Actions

		[Export("butCreateDatabaseClick:")]
		void OnCreateDatabase(NSObject sender)
		{
			// Tests the server-level connection string rather than the database one, since the
			// database may not exist yet.
			string validationError = ConnectionDataSource.SQLServerConnectionDataSource.TestConnection(ConnectionDataSource.ServerConnectionString);

			// Variables are expanded only in this local copy; the stored Database value keeps
			// them.
			var dbName = VariableManager.ExpandVariables(ConnectionDataSource.Database);

			if (!string.IsNullOrEmpty(validationError))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + validationError);
				return;
			}

			// With no name, the user is asked for one; the answer is written back to the model and
			// used for creation.
			if (string.IsNullOrEmpty(dbName))
			{
				var dlg = new NewNameViewController(UIResources.lblSQLServer, null, ImageResources.RibbonDataSourcesLarge) { Label = UIResources.lblDatabaseName + ":" };

				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				ConnectionDataSource.Database = dlg.TextValue;
				dbName = dlg.TextValue;
			}
			
			// Filled by the settings dialog and applied only after the schema upgrade succeeds.
			var tmp = new Client.Scaffolds.CreateDatabaseSettings();
			var dlgconfig = new CreateDatabaseViewController(tmp);

			if (dlgconfig.ShowDialog() == DialogResult.Cancel)
			{
				return;
			}


			if (!string.IsNullOrEmpty(dbName))
			{
				// Names containing characters that are invalid in file names are rejected before
				// any server call.
				if (dbName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
				{
					var notAllowEdit = "()[\\/\"";

					Kernel.UIService.ShowValidationMessage(string.Format(MsgResources.DatabaseNameContainsInvalidCharactersX, notAllowEdit));
					return;
				}
			}

			// Works on a clone with an empty Database, so the connection string targets the server
			// and the model stays unchanged; Database is set on the clone only after creation.
			var tmpdata = (SQLServerConnectionDataSource)ConnectionDataSource.SQLServerConnectionDataSource.Clone();

			tmpdata.Database = string.Empty;

				try
				{
					// Check if the database already exists!
					if (SqlClientUtils.DatabaseExists(dbName, ConnectionDataSource.ServerConnectionString))
					{
						Kernel.UIService.ShowValidationMessage(MsgResources.DatabaseAlreadyExists);
						return;
					}

					if (ConnectionDataSource.SqlAzure)
					{
						return;
					}

					SqlClientUtils.CreateDatabase(dbName, tmpdata.SqlServerConnectionString);
					// Pauses one second between creating the database and running scripts against
					// it.
					Kernel.UIService.Sleep(1000);
					tmpdata.Database = dbName;

					// The init script runs before Upgrade builds the schema, and SilentUpdate is
					// set on the clone before upgrading.
					SqlClientUtils.ExecuteNonQuery(tmpdata.Upgrader.DBScriptInit, tmpdata.SqlServerConnectionString);

					//Create the database schema
					tmpdata.SilentUpdate = true;
					// Settings are applied and success is reported only when Upgrade returns true;
					// a false result ends with no message.
					if (tmpdata.Upgrader.Upgrade())
					{
						tmpdata.ApplyCreateDatabaseSettings(DataSource.Engine, tmp, tmpdata.SqlServerConnectionString);

						Kernel.UIService.ShowMessage(MsgResources.DatabaseCreationSuccessful);
					}
				}
				catch (Exception exception)
				{
					LogManager.LogError(exception);
					Kernel.UIService.ShowValidationMessage(MsgResources.UnableToCreateDatabaseCrLfCrLf + exception.Message);
				}
		}

		[Export("butEmailSchemaClick:")]
		void OnEmailDatabaseSchema(NSObject sender)
		{
			Exception exception;

			// The wait cursor covers only the connection test, so it is gone before any message
			// appears; a user cancellation returns silently.
			using(new WaitCursor())
			{
				exception = SQLServerConnectionDataSource.TestDatabaseConnection(ConnectionDataSource.SqlServerConnectionString);

				if(ErrorManager.IsException<UserCancelConnectionException>(exception))
				{
					return;
				}
			}

			if(exception != null)
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + exception.Message);
				return;
			}

			ConnectionDataSource.SendSchemaToSupport(null);
		}

		[Export("butTestDatabaseClick:")]
		void OnTestDatabase(NSObject sender)
		{
			Exception exception = SQLServerConnectionDataSource.TestDatabaseConnection(ConnectionDataSource.SqlServerConnectionString);

			if (exception == null)
			{
				Kernel.UIService.ShowMessage(MsgResources.ConnectionToTheDatabaseSuccessful);
			}
			else
			{
				if (ErrorManager.IsException<UserCancelConnectionException>(exception))
				{
					return;
				}

				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + exception.Message);
			}
		}

		[Export("butTestServerClick:")]
		void OnTestServer(NSObject sender)
		{

			string validationError = ConnectionDataSource.SQLServerConnectionDataSource.TestConnection(ConnectionDataSource.ServerConnectionString);

			if (string.IsNullOrEmpty(validationError))
			{
				Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful);
			}
			else
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + validationError);
			}
		}

		[Export("butUpdateDatabaseClick:")]
		void OnUpdateDatabase(NSObject sender)
		{
			string validationError = ConnectionDataSource.SQLServerConnectionDataSource.TestConnection(ConnectionDataSource.ServerConnectionString);

			if (!string.IsNullOrEmpty(validationError))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + validationError);
				return;
			}

			try
			{
				// The existence check is skipped for SQL Azure; otherwise a missing database stops
				// the update.
				if (!ConnectionDataSource.SqlAzure && !SqlClientUtils.DatabaseExists(ConnectionDataSource.Database, ConnectionDataSource.ServerConnectionString))
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.TheDatabaseDoesNotExist);
					return;
				}

				// Returns with no message when the upgrader reports that no upgrade is needed.
				if (!ConnectionDataSource.Upgrader.IsUpgradeRequired)
				{
					return;
				}

				SqlClientUtils.ExecuteNonQuery(ConnectionDataSource.Upgrader.DBScriptInit, ConnectionDataSource.SqlServerConnectionString);
				if (ConnectionDataSource.Upgrader.Upgrade())
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.XUpdateSuccessful, UIResources.lblDatabase));
				}
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
				Kernel.UIService.ShowValidationMessage(string.Format(MsgResources.UnableToUpdateXCrLfCrLf, UIResources.lblDatabase.ToLower()) + ex.Message);
			}
		}

		[Export("butValidateDatabaseClick:")]
		void OnValidateDatabase(NSObject sender)
		{
			// Uses the database-level connection string, not the server one tested by the create,
			// update and test-server handlers.
			string validationError = ConnectionDataSource.SQLServerConnectionDataSource.TestConnection(ConnectionDataSource.SqlServerConnectionString);

			if (!string.IsNullOrEmpty(validationError))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + validationError);
				return;
			}

			ValidateDatabase(ConnectionDataSource.SQLServerConnectionDataSource, UIResources.lblDatabase.ToLower());
		}

		[Export("butViewScriptClick:")]
		void OnViewScript(NSObject sender)
		{
			// Opens the upgrader's full upgrade script in the log file viewer.
			Kernel.ActionService.ShowLogFile(ConnectionDataSource.Upgrader.DBScriptFullUpgrade, null, false, false);
		}


		#endregion
	}
}
