/*
 * A Cocoa sheet controller for picking the online backup data source name and entering its master
 * key, with login status shown alongside. Exported properties serve as key-value binding targets,
 * and each setter wraps the change in WillChangeValue/DidChangeValue so bound controls refresh.
 * AwakeFromNib binds the password field, then UpdateFromDataSource copies the name and key from
 * ConnectionManager.DataSource into those properties. The login, logoff and select buttons change
 * state and refresh the status images, and OnBeforeOKClick writes the name and key back and saves
 * options.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOBackupSubscriptionViewController")]
	public class RDMOBackupSubscriptionViewController : BaseViewController
	{
		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private RDMPasswordView masterKeyPasswordView { get; set; }

		public new RDMOBackupSubscriptionView View
		{
			get
			{
				return (RDMOBackupSubscriptionView)base.View;
			}
		}

		[Export("backupMasterKey")]
		private string BackupMasterKey
		{
			get
			{
				return backupMasterKey;
			}
			set
			{
				// The name and key setters both end in RefreshUI, so every assignment, including
				// each edit pushed in by the bound password field, recomputes the status images.
				WillChangeValue("backupMasterKey");
				backupMasterKey = value;
				DidChangeValue("backupMasterKey");

				RefreshUI();
			}
		}

		[Export("backupName")]
		private string BackupName
		{
			get
			{
				return backupName;
			}
			set
			{
				WillChangeValue("backupName");
				backupName = value;
				DidChangeValue("backupName");

				RefreshUI();
			}
		}			

		[Export("backupNamePresentImage")]
		private NSImage BackupNamePresentImage
		{
			get
			{
				return backupNamePresentImage;
			}
			set
			{
				WillChangeValue("backupNamePresentImage");
				backupNamePresentImage = value;
				DidChangeValue("backupNamePresentImage");
			}
		}

		[Export("connectedImage")]
		private NSImage ConnectedImage
		{
			get
			{
				// Backed by the loggedImage field; RefreshUI sets it to the success or fail image.
				return loggedImage;
			}
			set
			{
				WillChangeValue("connectedImage");
				loggedImage = value;
				DidChangeValue("connectedImage");
			}
		}

		[Export("isLogged")]
		private bool IsLogged
		{
			get
			{
                // Read live from RDMOManager on every get; no code here raises change
                // notifications for isLogged.
                return RDMOManager.IsLogged;
			}
		}

		[Export("loggedUserName")]
		private string LoggedUserName
        {
            get { return loggedUserName; }
			set
			{
				WillChangeValue("loggedUserName");
				loggedUserName = value;
				DidChangeValue("loggedUserName");
			}
        }


        public RDMOBackupSubscriptionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOBackupSubscriptionViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib named after the class from the main bundle.
		/// </summary>
		public RDMOBackupSubscriptionViewController() : base("RDMOBackupSubscriptionViewController", NSBundle.MainBundle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			//Localization
			headerView.Title = UIResources.FrmRDMOBackupSubscription_WizardTitle;
			headerView.Image = ImageResources.RibbonRDMOBackupLarge;

			masterKeyPasswordView.ShowOptionButton = false;
            masterKeyPasswordView.ShowToggleButton = true;

            // ContinuouslyUpdatesValue pushes every edit into BackupMasterKey rather than waiting
            // for the field to end editing.
            masterKeyPasswordView.TextField.Bind("Value", this, "backupMasterKey", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });

            // Runs after the binding, so assigning BackupMasterKey notifies the field and it shows
            // the stored key.
            UpdateFromDataSource();
		}

		public override bool OnBeforeOKClick()
		{
            if (base.OnBeforeOKClick())
			{
				// Values reach the data source only when the base validation passes; otherwise
				// nothing is written and false is returned.
				ConnectionManager.DataSource.OnlineBackupDataSourceName = this.BackupName;
				ConnectionManager.DataSource.BackupMasterkey = this.BackupMasterKey;				

                if (!string.IsNullOrEmpty(ConnectionManager.DataSource.OnlineBackupDataSourceName))
                {
					// A connection type is filled in only for a non-empty name whose type is still
					// Undefined, so a type already set is kept.
					if(ConnectionManager.DataSource.BackupConnectionType == BackupConnectionType.Undefined)
					{
						ConnectionManager.DataSource.BackupConnectionType = BackupManager.OnlineBackupDescriptor.BackupConnectionType;
					}
				}

				OptionManager.SaveOptions(false);

				return true;
			}
            return false;
		}

		[Action("butCreateAFreeAccountClick:")]
		private void butCreateAFreeAccountClick(NSObject sender)
		{
            ActionManager.CreateRDMOAccount();
        }

		[Action("butLogInClick:")]
		private void butLogInClick(NSObject sender)
		{
			try
			{
                // The view reloads only when login reports success; any exception is logged at
                // debug level and swallowed, leaving the view unchanged.
                if (ActionManager.RDMOLogin(true))
                {
                    UpdateFromDataSource();
                }
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
			}
		}

		[Action("butLogOffClick:")]
		private void butLogOffClick(NSObject sender)
		{
			ActionManager.RDMOLogout();
			// Reloading after logout turns the connected indicator back to the fail image.
			UpdateFromDataSource();

		}

		[Action("butSelectBackupNameClick:")]
		private void butSelectBackupNameClick(NSObject sender)
		{
			RDMOSelectBackupDataSourceViewController frmBackups = new RDMOSelectBackupDataSourceViewController();
			frmBackups.LoadDataSources();

			// BackupName changes only when the sheet returns OK; its setter then updates the name
			// indicator.
			if(DialogHelper.RunSheetForController(frmBackups) == DialogResult.OK)
			{
				this.BackupName = frmBackups.SelectedDataSource;
			}
		}

		private NSImage backupNamePresentImage = null;
		private NSImage loggedImage = null;

		/// <summary>
		/// Both indicators share these two images: success when the condition holds, fail
		/// otherwise.
		/// </summary>
		readonly NSImage notPresentImage = ImageResources.StatusFailSmall;
		readonly NSImage presentImage = ImageResources.StatusSuccessSmall;
		
		private string loggedUserName = "";
		/// <summary>
		/// Starts null, unlike the other string fields, until UpdateFromDataSource fills it.
		/// </summary>
		private string backupMasterKey;
		private string backupName = "";

        void UpdateFromDataSource()
		{
			// Each assignment goes through the setters, which already notify observers and call
			// RefreshUI.
			BackupName = ConnectionManager.DataSource.OnlineBackupDataSourceName;
			BackupMasterKey = ConnectionManager.DataSource.BackupMasterkey;

            RefreshUI();
		}

        void RefreshUI()
        {
			// An empty Will/Did pair makes bindings re-read loggedUserName even when the value has
			// not changed.
			this.WillChangeValue("loggedUserName");
			this.DidChangeValue("loggedUserName");

            if (RDMOManager.IsLogged)
			{
				ConnectedImage = presentImage;
			}
			else
			{
				ConnectedImage = notPresentImage;
			}

            if (!string.IsNullOrEmpty(BackupName))
            {
				BackupNamePresentImage = presentImage;
			}
			else
			{
				BackupNamePresentImage = notPresentImage;
			}


			// Set only while logged in, so after logoff the previous name stays in the field.
			if (RDMOManager.IsLogged)
			{
				LoggedUserName = RDMOManager.LoggedUserName;
            }
        }	

		public override void DisposeManaged()
		{
			if (headerView != null)
			{
				// Nulling each outlet after disposing means a repeated call skips it.
				headerView.Dispose();
				headerView = null;
			}

			if (masterKeyPasswordView != null)
			{
				masterKeyPasswordView.Dispose();
				masterKeyPasswordView = null;
			}
		}
	}
}
