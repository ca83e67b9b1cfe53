/*
 * View controller for a MySQL connection tab. It derives two bindable flags from the connection
 * model's host, credentials and database, and its button actions test the server or schema,
 * create, upgrade, validate or send the schema, and show the upgrade script. AwakeFromNib computes
 * the flags and then observes five model properties. ObserveValue recomputes the flags on each
 * change, and Release removes those observers once the base release succeeds.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.AddOn.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MySQLUpgradeTabViewController")]
	public partial class MySQLUpgradeTabViewController : BgalvoTecSourceViewController
	{
        #region Constructors

		public MySQLUpgradeTabViewController(IntPtr handle): base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MySQLUpgradeTabViewController(NSCoder coder): base(coder)
		{
		}

		public MySQLUpgradeTabViewController(MySQLConnectionDataSource dataSource): base(Resources.DataSources, NSBundle.MainBundle, dataSource)
		{
		}

        #endregion

        #region Properties

        /// <summary>
        /// The base value is cast with "as", so this returns null when the base holds another model
        /// type. Every handler below dereferences it without a check.
        /// </summary>
        public MySQLConnectionDataSourceModel ConnectionDataSource
        {
            get
            {
                return base.ConnectionDataSource as MySQLConnectionDataSourceModel;
            }
            set
            {
                base.ConnectionDataSource = value;
            }
        }

		bool isReadyToConnect = false;
		[Export("isReadyToConnect")]
		public bool IsReadyToConnect
		{
			get
			{
				return isReadyToConnect;
			}
			set
			{
				// Wrapping the assignment in WillChangeValue/DidChangeValue raises key-value
				// notifications so bindings on "isReadyToConnect" refresh. The key string must
				// match the Export name.
				this.WillChangeValue("isReadyToConnect");
				isReadyToConnect = value;
				this.DidChangeValue("isReadyToConnect");
			}
		}

		bool isSchemaAvailable = false;
		[Export("isSchemaAvailable")]
		public bool IsSchemaAvailable
		{
			get
			{
				return isSchemaAvailable;
			}
			set
			{
				this.WillChangeValue("isSchemaAvailable");
				isSchemaAvailable = value;
				this.DidChangeValue("isSchemaAvailable");
			}
		}

		public new MySQLUpgradeTabView View
		{
			get { return (MySQLUpgradeTabView)base.View; }
		}

        #endregion

		[Action ("butCreateSchemaClick:")]
		void butCreateSchemaClick (Foundation.NSObject sender)
		{
            MySQLDataSourceViewController.CreateSchema(this.ConnectionDataSource);

		}

		[Action ("butEmailSchemaClick:")]
		void butEmailSchemaClick (Foundation.NSObject sender)
		{

            // The schema is sent to support only after a schema connection test, run under a wait
            // cursor, returns an empty error.
            string error;

			using (new WaitCursor())
			{
				error = MySQLHelper.TestSchemaConnection(this.ConnectionDataSource.MySqlConnectionString);
			}

			if (!string.IsNullOrEmpty(error))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToSchemaCrLfCrLf + error);
			}
			else
			{
				this.ConnectionDataSource.SendSchemaToSupport();
			}
		}


        [Action ("butTestHostClick:")]
        void butTestHostClick (Foundation.NSObject sender)
        {
			// This tests the server-level connection string, while butTestSchemaClick tests the
			// schema connection string.
			var error = this.ConnectionDataSource.MySQLConnectionDataSource.TestConnection(ConnectionDataSource.ServerConnectionString);

			if (string.IsNullOrEmpty(error))
			{
				Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful);
			}
			else
			{
				MySQLDataSourceViewController.ShowHostError(error, this.ConnectionDataSource.Host);
			}
        }

		[Action ("butTestSchemaClick:")]
		void butTestSchemaClick (Foundation.NSObject sender)
		{
			var error = MySQLHelper.TestSchemaConnection(this.ConnectionDataSource.MySqlConnectionString);

			if (string.IsNullOrEmpty(error))
			{
				Kernel.UIService.ShowMessage(MsgResources.ConnectionToTheSchemaSuccessful);
			}
			else
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToSchemaCrLfCrLf + error);
			}
		}

		[Action ("butUpdateSchemaClick:")]
		void butUpdateSchemaClick (Foundation.NSObject sender)
		{
			// The order is: the host must be reachable, the schema must exist, and an upgrade must
			// be required. Only then does the init script run before Upgrade. If no upgrade is
			// needed, it returns without any message. The success message appears only when
			// Upgrade returns true. Exceptions from the schema check, the script or the upgrade
			// are logged and shown.
			var error = this.ConnectionDataSource.MySQLConnectionDataSource.TestConnection(this.ConnectionDataSource.ServerConnectionString);

			if (!string.IsNullOrEmpty(error))
			{
				MySQLDataSourceViewController.ShowHostError(error, this.ConnectionDataSource.Host);
				return;
			}

			try
			{
				if (!MySQLHelper.SchemaExists(this.ConnectionDataSource.Database, this.ConnectionDataSource.ServerConnectionString))
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.TheSchemaDoesNotExist);
					return;
				}

				if (!ConnectionDataSource.Upgrader.IsUpgradeRequired)
				{
					return;
				}

				MySQLHelper.ExecuteNonQuery(ConnectionDataSource.Upgrader.DBScriptInit, ConnectionDataSource.MySqlConnectionString);
				if (ConnectionDataSource.Upgrader.Upgrade(true, null))
					Kernel.UIService.ShowMessage(string.Format(MsgResources.XUpdateSuccessful, UIResources.lblSchema));
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
				Kernel.UIService.ShowValidationMessage(string.Format(MsgResources.UnableToUpdateXCrLfCrLf, UIResources.lblSchema.ToLower()) + ex.Message);
			}
		}

		[Action ("butValidateSchemaClick:")]
		void butValidateSchemaClick(NSObject sender)
		{
			// Unlike the other handlers, this passes null rather than a connection string to
			// TestConnection.
			var error = ConnectionDataSource.MySQLConnectionDataSource.TestConnection(null);
			if (!string.IsNullOrEmpty(error))
			{
				ShowHostError(error, this.ConnectionDataSource.Host);
				return;
			}

			ValidateDatabase(this.ConnectionDataSource.MySQLConnectionDataSource, UIResources.lblSchema.ToLower());
		}

		[Action ("butViewScriptClick:")]
		void butViewScriptClick(NSObject sender)
		{
			Kernel.ActionService.ShowLogFile(this.ConnectionDataSource.Upgrader.DBScriptFullUpgrade);
		}

        #region Override Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.DataChanged();

			// With the Initial option, each registration fires ObserveValue at once, so
			// DataChanged runs again for each key.
			this.ConnectionDataSource.AddObserver(this, "Host".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			this.ConnectionDataSource.AddObserver(this, "IntegratedSecurity".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			this.ConnectionDataSource.AddObserver(this, "User".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			this.ConnectionDataSource.AddObserver(this, "Password".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			this.ConnectionDataSource.AddObserver(this, "Database".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if (observed == ConnectionDataSource)
			{
				// These keys must match the registered ones. Any other notification is forwarded
				// to the base implementation.
				if (keyPath == "Host" || keyPath == "IntegratedSecurity" || keyPath == "User" || keyPath == "Password" || keyPath == "Database")
				{
					this.DataChanged();
					return;
				}
			}

			base.ObserveValue(keyPath, observed, change, context);
		}

		public override bool Release()
		{
			// Observers are removed only when the base release returns true. On false, it returns
			// early and the registrations stay in place.
			if (!base.Release())
			{
				return false;
			}

			this.ConnectionDataSource.RemoveObserver(this, "Host", IntPtr.Zero);
			this.ConnectionDataSource.RemoveObserver(this, "IntegratedSecurity", IntPtr.Zero);
			this.ConnectionDataSource.RemoveObserver(this, "User", IntPtr.Zero);
			this.ConnectionDataSource.RemoveObserver(this, "Password", IntPtr.Zero);
			this.ConnectionDataSource.RemoveObserver(this, "Database", IntPtr.Zero);
			return true;
		}

        #endregion

		private void DataChanged()
		{
			// Example: Host "db1", IntegratedSecurity false, User "sa" and Password "" give false.
			// Setting IntegratedSecurity true makes it true whatever the credentials are.
			this.IsReadyToConnect = !string.IsNullOrWhiteSpace(this.ConnectionDataSource.Host) && (this.ConnectionDataSource.IntegratedSecurity || (!string.IsNullOrWhiteSpace(this.ConnectionDataSource.User) && !string.IsNullOrWhiteSpace(this.ConnectionDataSource.Password)));

			// The schema counts as available only when a connection is ready and Database is not
			// blank.
			this.IsSchemaAvailable = this.IsReadyToConnect && !string.IsNullOrWhiteSpace(this.ConnectionDataSource.Database);
		}

		/// <summary>
		/// The wait progress shown here is hidden in finally on every path. It returns true only
		/// when the helper's validation passes, and skipSuccess suppresses the success message.
		/// Exceptions are logged and shown, and the method returns false. The window argument is
		/// null when View or its Window is null.
		/// </summary>
		private bool ValidateDatabase(DatabaseConnectionDataSource dataSourceHelper, string fieldName, bool skipSuccess = false, bool testCrypto = false)
		{
			Kernel.UIService.ShowWaitProgress(string.Format(MsgResources.ValidatingX, fieldName));
			try
			{
				if (!dataSourceHelper.ValidateDatabase(null, this.View?.Window?.ToIWindow(), testCrypto)) return false;
				if (!skipSuccess)
				{
					Kernel.UIService.ShowMessage(string.Format(MsgResources.XPassedBasicValidation, fieldName));
				}

				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogError(ex);
				Kernel.UIService.ShowValidationMessage(string.Format(MsgResources.UnableToUpdateXCrLfCrLf, fieldName) + ex.Message);
			}
			finally
			{
				Kernel.UIService.HideWaitProgress();
			}

			return false;
		}
	}
}
