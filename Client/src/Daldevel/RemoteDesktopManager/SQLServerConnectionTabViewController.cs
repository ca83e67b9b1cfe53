/*
 * Drives a macOS settings tab for a SQL Server data source. AwakeFromNib binds the password and
 * two-factor views, registers observers that keep canTestServer current, snapshots the load-time
 * connection values and sets up the database-login popover. That popover snapshots the login name
 * and password when it opens, and its delegate restores them if Cancel closed it. OnBeforeOKClick
 * validates the required fields before saving. It then clears the offline cache when the
 * connection identity changed while caching or offline mode was active at load time.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SQLServerConnectionTabViewController")]
	public class SQLServerConnectionTabViewController : BgalvoTecSourceViewController
	{
		/// <summary>
		/// Load-time snapshot taken in AwakeFromNib, read only by NeedToClearOfflineCacheOnSave.
		/// </summary>
		private string lastSever;
		private string lastUser;
		private string lastDatabase;
		private bool lastIntegratedSecurity = false;
		private OfflineMode lastOfflineMode;
		private SessionCachingType lastSessionCachingType = SessionCachingType.None;

		public SQLServerConnectionTabViewController(IntPtr handle) : base(handle)
        {

        }

		[Export("initWithCoder:")]
		public SQLServerConnectionTabViewController(NSCoder coder) : base(coder)
		{
		}

		public SQLServerConnectionTabViewController(SQLServerConnectionDataSource dataSource) : base("SQLServerConnectionTabView", NSBundle.MainBundle, dataSource)
		{
		}

		public new SQLServerConnectionDataSourceModel ConnectionDataSource 
		{
			// The as cast yields null when the base holds a model of another type, and every
			// member below then throws on access.
			get { return base.ConnectionDataSource as SQLServerConnectionDataSourceModel; }
			set { base.ConnectionDataSource = value; }
		}

		public new SQLServerConnectionTabView View
		{
			get { return (SQLServerConnectionTabView) base.View; }
		}

		#region Outlet

		[Outlet]
		NSButton butSettings { get; set; }

		[Outlet]
		NSPopover poDatabaseLogin { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }
		
		[Outlet]
		TwoFactorDataSourceView twoFactorDataSourceView { get; set; }
		#endregion

        #region Actions

		/// <summary>
		/// Set only by Cancel and reset each time the popover opens. If the Semitransient popover
		/// closes by an outside click, edits are kept.
		/// </summary>
		bool CancelChange = false;
		string dbPassword = string.Empty;
		string dbUser = string.Empty;

		[Export("canTestServer")]
		bool canTestServer 
		{
			get { return canRefreshServerFromDataSource; }
			// The WillChangeValue/DidChangeValue pair raises KVO notices, so bindings on the
			// exported canTestServer key refresh.
			set { 
				WillChangeValue("canTestServer");
				canRefreshServerFromDataSource = value; 
				DidChangeValue("canTestServer");
			}
		}
		[Export("showTestServerButton")]
		bool showTestServerButton 
		{
			get 
			{ 
				// The server test is offered for every data source except SQL Azure ones.
				return !(ConnectionDataSource.SqlAzure);
			}
		}
		bool canRefreshServerFromDataSource = false;

		[Action("butCancelClick:")]
		void butCancelClick(NSObject id)
		{
			CancelChange = true;
			poDatabaseLogin.Close();
		}

		[Action("butDoneClick:")]
		void butDoneClick(NSObject id)
		{
			poDatabaseLogin.Close();
		}

		[Action("butSettingsClick:")]
		void butSettingsClick(NSObject id)
		{
			if (poDatabaseLogin.Shown)
            {
                poDatabaseLogin.Close();
            }
            else
            {
				CancelChange = false;
				// Snapshots the login name and password so that DidClose can restore them after a
				// Cancel.
				dbUser = ConnectionDataSource.DBLoginUserName;
				dbPassword = ConnectionDataSource.DBLoginPassword;

                poDatabaseLogin.Show(butSettings.Frame, View, NSRectEdge.MinYEdge);
            }
		}


		[Action("butTestDatabaseClick:")]
		void butTestDatabaseClick(NSObject id)
		{
			// Returns null on success, or else the exception. A user-cancelled connection is
			// dropped silently and shows no message.
			var ex = SQLServerConnectionDataSource.TestDatabaseConnection( ConnectionDataSource.SqlServerConnectionString);

			if (ex == null)
			{
				Kernel.UIService.ShowMessage(MsgResources.ConnectionToTheDatabaseSuccessful);
			}
			else
			{
				if (ErrorManager.IsException<UserCancelConnectionException>(ex))
				{
					return;
				}

				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + ex.Message);
			}
		}

		[Action("butTestServerClick:")]
		void butTestServerClick(NSObject id)
		{
			// An empty or null string means success, and any other text is the error shown after
			// the prefix.
			var ret = ((DatabaseConnectionDataSource)this.ConnectionDataSource.SQLServerConnectionDataSource).TestConnection(this.ConnectionDataSource.ServerConnectionString);
			
			if (string.IsNullOrEmpty(ret))
			{
				Kernel.UIService.ShowMessage(MsgResources.ConnectionSuccessful);
			}
			else
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheServerCrLfCrLf + ret);
			}
		}

		[Action("ShowIntegratedSecurityHelp:")]
		void ShowIntegratedSecurityHelp(NSObject id)
		{
			ErrorManager.ShowKerberosConfigurationHelpPage();
		}
		#endregion

		/// <summary>
		/// Each outlet is disposed and then nulled, and the null checks make a repeat call
		/// harmless.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (butSettings != null)
			{
				butSettings.Dispose();
				butSettings = null;
			}

			if (poDatabaseLogin != null)
			{
				poDatabaseLogin.Dispose();
				poDatabaseLogin = null;
			}

			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (twoFactorDataSourceView != null)
			{
				twoFactorDataSourceView.Dispose();
				twoFactorDataSourceView = null;
			}
		}

        #region Events

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pvPassword.TextField.Bind("stringValue", ConnectionDataSource, "DBLoginPassword", new NSObjectExtensions.BindingOptions()
			                          {
				ContinuouslyUpdatesValue = true
			});
			pvPassword.Bind("editable", this, "self.isLocalDB", new NSObjectExtensions.BindingOptions()
			{
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			});
			pvPassword.Bind("hidden", ConnectionDataSource, "IsLocalDb", new NSObjectExtensions.BindingOptions()
			{
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			});
			// Binding keys are resolved by name at runtime, so a renamed model property breaks the
			// binding without any compile error.
			pvPassword.Bind("enabled", ConnectionDataSource, "HasCredentialEntry", (NSObjectExtensions.BindingOptions)null);
			
			ObservingHandler.StartObserving(ConnectionDataSource, "IntegratedSecurity", 
				NSKeyValueObservingOptions.New, 
				(self, name, change) => {
					if ((change.ObjectForKey(AppkitConstants.NSKeyValueChangeNewKey) as NSNumber).BoolValue) 
					{
						ConnectionDataSource.IntegratedSecurity = false;
					}
				});

			ObservingHandler.StartObserving(ConnectionDataSource, "SQLServerConnectionDataSource.LoginMode", 
				NSKeyValueObservingOptions.New, 
				(self, name, change) => {
					// Testing is disabled only when LoginMode is 2 and the login user name is
					// empty. For example, mode 2 with user "" gives false, and mode 2 with user
					// "sa" gives true.
					canTestServer = !(ConnectionDataSource.LoginMode.Value == 2 && string.IsNullOrEmpty(ConnectionDataSource.DBLoginUserName));
				});

			ObservingHandler.StartObserving(ConnectionDataSource, "SQLServerConnectionDataSource.DBLoginUserName", 
				NSKeyValueObservingOptions.New, 
				(self, name, change) => {
					canTestServer = !(ConnectionDataSource.LoginMode.Value == 2 && string.IsNullOrEmpty(ConnectionDataSource.DBLoginUserName));
				});

			SQLServerConnectionDataSource dataSource = this.DataSource as SQLServerConnectionDataSource;

			// Without a SQL Server data source this returns before the snapshot, the two-factor
			// bindings, the popover setup and the initial canTestServer value.
			if (dataSource == null)
			{
				return; 
			}

			lastSever = dataSource.Server;
			lastUser = dataSource.User;
			lastDatabase = dataSource.Database;
			lastOfflineMode = dataSource.OfflineMode;
			lastSessionCachingType = dataSource.SessionCachingType;
			lastIntegratedSecurity = dataSource.IntegratedSecurity; 

			twoFactorDataSourceView.Bind("dataSource", this, "ConnectionDataSource", (NSObjectExtensions.BindingOptions)null);
			twoFactorDataSourceView.Bind("hidden", this, "self.isLocalDB", new NSObjectExtensions.BindingOptions()
			{
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			});
			twoFactorDataSourceView.Bind("enabled", this, "HasCredentialEntry", (NSObjectExtensions.BindingOptions)null);

			poDatabaseLogin.Delegate = new NSPopoverDelegateItem(this);
			// Sizes the popover to its content view's current frame.
			poDatabaseLogin.ContentSize = poDatabaseLogin.ContentViewController.View.Frame.Size;
			poDatabaseLogin.Animates = true;
			poDatabaseLogin.Behavior = NSPopoverBehavior.Semitransient;


			canTestServer = ConnectionDataSource.LoginMode.Value != 2 || !string.IsNullOrEmpty(ConnectionDataSource.DBLoginUserName);
		}

		public override bool OnBeforeOKClick()
		{
			if (ConnectionDataSource.AlwaysAskForPassword == false)
			{
				ConnectionDataSource.UserNameEditable = false;
			}

			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Name))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
				return false;
			}
			
			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Server))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheServerNameIsRequired);
				return false;
			}
			
			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Database))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheDatabaseNameIsRequired);
				return false;
			}

			// An empty user name passes only while the field stays editable.
			if (string.IsNullOrWhiteSpace(ConnectionDataSource.User))
			{
				if(!ConnectionDataSource.UserNameEditable)
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
					return false;
				}
			}

			// An empty password passes only when the password is asked for at each connection.
			if (string.IsNullOrWhiteSpace(ConnectionDataSource.Password))
			{
				if(!ConnectionDataSource.AlwaysAskForPassword)
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
					return false;
				}
			}

			if (ConnectionDataSource.AlwaysAskForPassword)
			{
				// When AlwaysAskForPassword is set, any password entered is discarded before
				// saving.
				ConnectionDataSource.Password = string.Empty;
			}

			// Runs after all validation has passed, so a rejected save never clears the cache.
			if(NeedToClearOfflineCacheOnSave())
			{
				OfflineManager.ClearCache(this.DataSource);
			}

			return true;
		}

		private bool NeedToClearOfflineCacheOnSave()
		{
			// Compares against the load-time values, not against earlier saves. For example, with
			// offline mode other than Deny at load and the server changed from "A" to "B", it
			// returns true. With caching None and offline mode Deny, it returns false whatever
			// changed.
			if (this.lastSessionCachingType != SessionCachingType.None || this.lastOfflineMode != OfflineMode.Deny)
			{
		
				if (this.lastSever != ConnectionDataSource.Server)
				{
					return true;
				}
				if (this.lastUser != ConnectionDataSource.User)
				{
					return true;
				}
				if (this.lastDatabase != ConnectionDataSource.Database)
				{
					return true;
				}
				if (this.lastIntegratedSecurity != ConnectionDataSource.IntegratedSecurity)
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		private class NSPopoverDelegateItem : NSPopoverDelegate
		{
			/// <summary>
			/// Holds a strong reference to the controller so that DidClose can read its cancel flag
			/// and snapshot.
			/// </summary>
			private readonly SQLServerConnectionTabViewController SsController;
			public NSPopoverDelegateItem(SQLServerConnectionTabViewController sqlServerController) 
			{
				SsController = sqlServerController;
			}
			public override void DidClose(Foundation.NSNotification notification)
			{
				
				// Restores the values captured when the popover opened, undoing the edits made in
				// it. A close through Done or an outside click leaves the edits in place.
				if (SsController.CancelChange == true)
				{
					SsController.ConnectionDataSource.DBLoginUserName = SsController.dbUser;
					SsController.ConnectionDataSource.DBLoginPassword = SsController.dbPassword;
				}
			}
		}
	}
}
