/*
 * Drives a dialog that restores an online backup into one of three destinations: the current data
 * source, a newly created data source, or an encrypted file protected by a master key. Three
 * boolean properties act as a radio group. The OK button's enabled state is bound to the computed
 * canFinish key, which SetControlStates re-announces after every relevant change. A backup can be
 * passed to the constructor or picked from a history sheet, and OK stays disabled until one is
 * chosen. OnBeforeOKClick rechecks canFinish and then runs the chosen restore inside a
 * wait-progress call.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;
using System.Windows.Forms;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOBackupRestoreViewController")]
	public class RDMOBackupRestoreViewController : BaseViewController
	{
		#region Variables

		/// <summary>
		/// The defaults select restoring into the current data source, with a backup taken first.
		/// </summary>
		private bool backupBeforeRestore = true;
		private bool currentDataSource = true;
		private bool fileWithEncryption;
		private bool newDataSource;

		private string newDataSourceName;
		private string masterKey;

		#endregion

		#region Properties 

		/// <summary>
		/// The source whose backup history is listed and restored from, read from BackupManager on
		/// each access.
		/// </summary>
		string DataSourceName => BackupManager.DestinationName;
		/// <summary>
		/// Requires a selected backup, then checks the input the chosen destination needs: none for
		/// the current data source, a non-empty name for a new one, and a non-empty master key for
		/// the encrypted file. For example, with NewDataSource true and an empty name it returns
		/// false.
		/// </summary>
		[Export("canFinish")]
		private bool CanFinish
		{
			get
			{
				if (this.BackupHistoryModel == null)
					return false;

				if (CurrentDataSource)
					return true;

				if (NewDataSource)
					return !string.IsNullOrEmpty(NewDataSourceName);

				if (FileWithEncryption)
					return !string.IsNullOrEmpty(MasterKey);

				return true;
			}
		}

		[Export("backupBeforeRestore")]
		private bool BackupBeforeRestore
		{
			get
			{
				return backupBeforeRestore;
			}
			set
			{
				this.WillChangeValue("backupBeforeRestore");
				this.backupBeforeRestore = value;
				this.DidChangeValue("backupBeforeRestore");
			}
		}

		private RDMOBackupHistoryModel backupHistoryModel;

		[Export("backupHistoryModel")]
		private RDMOBackupHistoryModel BackupHistoryModel
		{
			get
			{
				return backupHistoryModel;
			}
			set
			{
				this.WillChangeValue("backupHistoryModel");
				backupHistoryModel = value;
				this.DidChangeValue("backupHistoryModel");
			}
		}

		[Export("currentDataSource")]
		private bool CurrentDataSource
		{
			get
			{
				return currentDataSource;
			}
			// Setting a destination flag to true clears the other two, and their setters do
			// nothing further when given false, so nothing loops back; setting a flag to false
			// changes only that flag. Together with the initial values, this keeps at most one
			// destination selected.
			set
			{
				this.WillChangeValue("currentDataSource");
				currentDataSource = value;
				if (currentDataSource)
				{
					NewDataSource = false;
					FileWithEncryption = false;
					SetControlStates();
				}
				this.DidChangeValue("currentDataSource");
			}
		}

		[Export("fileWithEncryption")]
		private bool FileWithEncryption
		{
			get
			{
				return fileWithEncryption;
			}
			set
			{
				this.WillChangeValue("fileWithEncryption");
				fileWithEncryption = value;
				if (fileWithEncryption)
				{
					CurrentDataSource = false;
					NewDataSource = false;
					SetControlStates();
				}
				this.DidChangeValue("fileWithEncryption");
			}
		}

		[Export("masterKey")]
		private string MasterKey
		{
			get
			{
				return masterKey;
			}
			set
			{
				this.WillChangeValue("masterKey");
				masterKey = value;
				SetControlStates();
				this.DidChangeValue("masterKey");
			}
		}

		[Export("newDataSource")]
		private bool NewDataSource
		{
			get
			{
				return newDataSource;
			}
			set
			{
				this.WillChangeValue("newDataSource");
				newDataSource = value;
				if (newDataSource)
				{
					CurrentDataSource = false;
					FileWithEncryption = false;
					SetControlStates();
				}
				this.DidChangeValue("newDataSource");
			}
		}

		[Export("newDataSourceName")]
		private string NewDataSourceName
		{
			get
			{
				return newDataSourceName;
			}
			set
			{
				this.WillChangeValue("newDataSourceName");
				newDataSourceName = value;
				SetControlStates();
				this.DidChangeValue("newDataSourceName");
			}
		}

		#endregion

		#region Ios

		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		RDMPasswordView pvMasterKey { get; set; }

		#endregion

		#region Constructors

		public RDMOBackupRestoreViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOBackupRestoreViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// A null history leaves BackupHistoryModel null, so CanFinish stays false until a backup
		/// is picked with the select button.
		/// </summary>
		public RDMOBackupRestoreViewController(RDMOBackupHistory history) : base("RDMOBackupRestoreViewController", NSBundle.MainBundle)
		{
			if (history != null)
				BackupHistoryModel = new RDMOBackupHistoryModel(history);
		}

		#endregion

		#region Methods
		public RDMOBackupRestoreView View => (RDMOBackupRestoreView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmRDMOBackupRestoreWizard_WizardTitle;
			headerView.Image = ImageResources.RibbonRDMOBackupRestoreLarge;

			pvMasterKey.ShowOptionButton = true;
			pvMasterKey.ShowToggleButton = true;
			// The continuous-update option pushes each keystroke into MasterKey, so canFinish is
			// re-evaluated while typing rather than only when editing ends.
			pvMasterKey.TextField.Bind("value".ToNSString(), this, "masterKey", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromBoolean(true)));
			pvMasterKey.Bind(nameof(fileWithEncryption).ToNSString(), this, nameof(fileWithEncryption), ObjectHelper.NSDictionaryEmpty);
			// The OK button's enabled state follows canFinish through this binding and is
			// refreshed whenever SetControlStates fires its change notification.
			DialogHost.OKButton.Bind("enabled".ToNSString(), this, "canFinish", ObjectHelper.NSDictionaryEmpty);

			SetControlStates();
		}

		/// <summary>
		/// canFinish has no setter, so this empty will/did change pair is what makes observers such
		/// as the OK button binding re-read it.
		/// </summary>
		void SetControlStates()
		{
			WillChangeValue("canFinish");
			DidChangeValue("canFinish");
		}

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (pvMasterKey != null)
			{
				pvMasterKey.Dispose();
				pvMasterKey = null;
			}
		}

		/// <summary>
		/// The base check runs first, and its refusal is returned unchanged; a false CanFinish
		/// refreshes the button state and keeps the dialog open.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			bool r = base.OnBeforeOKClick();
			if (!r)
				return r;

			if (!CanFinish)
			{
				SetControlStates();
				return false;
			}

			Daldevel.RemoteDesktopManager.Kernel.UIService.ShowWaitProgress(MsgResources.RestoringCloudBackup, () =>
			{
				// When requested, a forced backup of the current data source and its connections
				// is taken before restoring over it by the backup's ID.
				if (currentDataSource)
				{
					if (backupBeforeRestore)
						BackupManager.BackupForce(ConnectionManager.DataSource, ConnectionManager.Connections, EngineCurrencyManager.CurrentUIEngine.Stats.EntryCount);

					bool result = BackupManager.Restore(backupHistoryModel.ID.ToString());

					Daldevel.RemoteDesktopManager.Kernel.UIService.RefreshView();

					r = true;
				}

				if (newDataSource)
				{
					bool result = BackupManager.RestoreToNewDatasource(DataSourceName, backupHistoryModel.ID.ToString(), newDataSourceName);

					Daldevel.RemoteDesktopManager.Kernel.UIService.RefreshView();
					r = true;
				}

				// The master key is passed as a secure string, and the view is refreshed only on
				// success; a failed restore sets r to false.
				if (fileWithEncryption)
				{
					bool result = BackupManager.RestoreToSecureRdmFile(DataSourceName, backupHistoryModel.ID.ToString(), masterKey.ToSecureString());


					if (result)
					{
						Daldevel.RemoteDesktopManager.Kernel.UIService.RefreshView();
						r = true;
					}
					else
						r = false;
				}

			}, null);


			return r;
		}

		#endregion

		#region Actions

		[Action("butSelectClick:")]
		void ButSelectClick(NSObject sender)
		{
			ShowViewController();
		}

		#endregion

		#region Screens

		/// <summary>
		/// Opens the backup history as a sheet in restore mode; on OK the selected backup replaces
		/// the model and canFinish is re-announced, while cancelling keeps the previous choice.
		/// </summary>
		void ShowViewController()
		{
			RDMOBackupHistoryViewController form = new RDMOBackupHistoryViewController();
			form.LoadBackupHistory(DataSourceName, RDMOBackupHistoryViewController.BackupHistoryMode.Restore);
			if (DialogHelper.RunSheetForController(form) == DialogResult.OK)
			{
				BackupHistoryModel = new RDMOBackupHistoryModel(form.SelectedBackupHistory);
				SetControlStates();
			}
		}

		#endregion
	}
}
