/*
 * Shows and edits the backup settings of one connection data source in an AppKit dialog. A header
 * and three overlapping tab views are built: one for no backup, one for file system backup and one
 * for account-based online backup. The backup-type popups on those tabs all bind to
 * selectedBackupType, and SetControlStates shows only the tab that matches it. Editable values
 * live in exported properties that raise WillChangeValue/DidChangeValue so Cocoa bindings stay in
 * sync. On OK, OnBeforeOKClick validates the input and SaveDataSource writes the values back.
 * Migrate reopens this same controller in migration mode on a clone of the data source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;
using Client.Scaffolds;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    public partial class BackupConfigurationViewController : BaseViewController
    {
        #region Constants

        /// <summary>
        /// Widths used by every row builder below: the label column (also reused as the spacer
        /// width), the popups, and the text and check box cells.
        /// </summary>
        const int LABEL_WIDTH = 150;
        const int POPUP_WIDTH = 200;
        const int TEXTFIELD_WIDTH = 300;

        #endregion

        #region Private Members

		/// <summary>
		/// Shared by the text field bindings so the bound property changes on every keystroke
		/// rather than only when editing ends.
		/// </summary>
		private readonly AppKit.BindingOptions updateContinuously = new BindingOptions { ContinuouslyUpdatesValue = true };

        /// <summary>
        /// The data source being edited. Its Engine is handed to the base class, SaveDataSource
        /// writes into it on OK, and ShowMigrateButton and Migrate read its saved backup type.
        /// </summary>
        BaseConnectionDataSource dataSource;

        /// <summary>
        /// The first ("Settings") tab box of each tab view. The Build*SettingsBox methods fill
        /// them, so they must be assigned before those methods run.
        /// </summary>
        UIBox fileSettingsBox;
		UIBox onlineSettingsBox;
		UIBox noBackupbBox;

		/// <summary>
		/// All three are embedded at the same place under the header. SetControlStates hides all
		/// but one of them, depending on selectedBackupType.
		/// </summary>
		UITabView noBackupTabView;
		UITabView fileTabView;
		UITabView onlineTabView;

		/// <summary>
		/// These are created in BuildDaldevelAccountBox. SetControlStates dereferences them, so it
		/// can only run after LoadView has built that box.
		/// </summary>
		UIButtonCell loginButton;
		UIButtonCell createAccountButton;
		UIButtonCell logoutButton;

		/// <summary>
		/// Backing fields for the exported properties below. Assigning a field directly skips the
		/// change notifications, so bound controls would not refresh.
		/// </summary>
		string backupName;
		string username;
		string fileName;
		string folderName;
		string backupMasterkey;
		BackupConnectionType selectedBackupType;
		/// <summary>
		/// Kept on the ConnectionDataSource model under the key "backupFileVersion" instead of in a
		/// field. Reading gives RDM_v2 when the model is null or when the stored number is not a
		/// defined RDMExportVersion. Writing does nothing when the model is null.
		/// </summary>
		RDMExportVersion currentBackupVersion
        {
            get
            {
                if (this.ConnectionDataSource == null)
                {
                    return RDMExportVersion.RDM_v2;
                }

                NSNumber value = this.ConnectionDataSource.ValueForKey("backupFileVersion".ToNSString()) as NSNumber;
                if (value != null && Enum.IsDefined(typeof(RDMExportVersion), value.Int32Value))
                {
                    return (RDMExportVersion)value.Int32Value;
                }

                return RDMExportVersion.RDM_v2;
            }
            set
            {
                if (this.ConnectionDataSource == null)
                {
                    return;
                }

                this.ConnectionDataSource.SetValueForKey(NSNumber.FromInt32((int)value), "backupFileVersion".ToNSString());
            }
        }
		bool onEntryModification;
		bool onApplicationClose;
		bool beforeSwitchingDatasource;
		/// <summary>
		/// Interval in minutes, as the "min" label in BuildTriggersBox shows. SaveDataSource
		/// converts it to milliseconds.
		/// </summary>
		uint backupInterval;
		bool backupIntervalSupported;

		/// <summary>
		/// Lazily built arrays of enum value models. Once built they are cached for the life of the
		/// controller.
		/// </summary>
		NSArray availableBackupType;
		NSArray availableBackupFileVersions;

		/// <summary>
		/// Fixed by the constructor. It decides which backup types AvailableBackupType offers.
		/// </summary>
		readonly bool migration;

		#endregion

		#region Public Members

		/// <summary>
		/// The popups in the advanced tabs write their selection here. A null or undefined value
		/// falls back to RDM_v2, and the value is stored through currentBackupVersion.
		/// </summary>
		[Export("currentBackupFileVersion")]
		EnumValueModel CurrentBackupFileVersionValue
		{
			set
			{
				WillChangeValue("currentBackupFileVersion");
				if (value is null || !Enum.IsDefined(typeof(RDMExportVersion), value.Value))
				{
                    currentBackupVersion = RDMExportVersion.RDM_v2;
				}
                else
                {
                    currentBackupVersion = (RDMExportVersion)value.Value;
                }

				DidChangeValue("currentBackupFileVersion");
			}
		}

		/// <summary>
		/// The getter searches the full BackupConnectionType value list for the entry whose Value
		/// matches the field, and returns null if none matches. The setter maps null or undefined
		/// values to None and then calls SetControlStates. Because of that call, it must not be
		/// assigned before LoadView has created the tab views and buttons.
		/// </summary>
		[Export("selectedBackupType")]
		EnumValueModel SelectedBackupType
		{
			get { return UIHelper.GetEnumValues<BackupConnectionType>().ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)this.selectedBackupType); }
			set
			{
				WillChangeValue("selectedBackupType");
                if (value is null || !Enum.IsDefined(typeof(BackupConnectionType), value.Value))
                {
                    this.selectedBackupType = BackupConnectionType.None;
				}
                else
                {
                    this.selectedBackupType = (BackupConnectionType)value.Value;
                }

				DidChangeValue("selectedBackupType");

				this.SetControlStates();
			}
		}

		/// <summary>
		/// This and the following string and bool properties are plain KVO wrappers. Text fields,
		/// check boxes and a label bind to them by their exported names.
		/// </summary>
		[Export("backupName")]
		string BackupName
		{
			get { return backupName; }
			set
			{
				WillChangeValue("backupName");
				backupName = value;
				DidChangeValue("backupName");
			}
		}

		[Export("username")]
		string Username
		{
			get { return username; }
			set
			{
				WillChangeValue("username");
				username = value;
				DidChangeValue("username");
			}
		}


		[Export("fileName")]
		string FileName
		{
			get { return fileName; }
			set
			{
				WillChangeValue("fileName");
				fileName = value;
				DidChangeValue("fileName");
			}
		}

		[Export("folderName")]
		string FolderName
		{
			get { return folderName; }
			set
			{
				WillChangeValue("folderName");
				folderName = value;
				DidChangeValue("folderName");
			}
		}

		[Export("backupMasterKey")]
		string BackupMasterKey
		{
			get { return backupMasterkey; }
			set
			{
				WillChangeValue("backupMasterKey");
				backupMasterkey = value;
				DidChangeValue("backupMasterKey");
			}
		}

		[Export("onEntryModification")]
		bool OnEntryModification
		{
			get { return onEntryModification; }
			set
			{
				WillChangeValue("onEntryModification");
				onEntryModification = value;
				DidChangeValue("onEntryModification");
			}
		}

		[Export("onApplicationClose")]
		bool OnApplicationClose
		{
			get { return onApplicationClose; }
			set
			{
				WillChangeValue("onApplicationClose");
				onApplicationClose = value;
				DidChangeValue("onApplicationClose");
			}
		}

		[Export("beforeSwitchingDatasource")]
		bool BeforeSwitchingDatasource
		{
			get { return beforeSwitchingDatasource; }
			set
			{
				WillChangeValue("beforeSwitchingDatasource");
				beforeSwitchingDatasource = value;
				DidChangeValue("beforeSwitchingDatasource");
			}
		}

		/// <summary>
		/// Setting the interval also drives the check box. Zero clears backupIntervalSupported and
		/// any other value sets it. For example, typing 15 checks the box and entering 0 unchecks
		/// it. Checking the box by hand leaves the interval unchanged.
		/// </summary>
		[Export("backupInterval")]
		uint BackupInterval
		{
			get
			{
				return backupInterval;
			}
			set
			{
				WillChangeValue("backupInterval");
				backupInterval = value;
				DidChangeValue("backupInterval");
				BackupIntervalSupported = value != 0;
			}
		}

		[Export("backupIntervalSupported")]
		bool BackupIntervalSupported
		{
			get { return backupIntervalSupported; }
			set
			{
				WillChangeValue("backupIntervalSupported");
				backupIntervalSupported = value;
				DidChangeValue("backupIntervalSupported");
			}
		}

		/// <summary>
		/// This reads the saved type on dataSource, not the current popup selection. It raises no
		/// change notifications. The Migrate button binds to it through a negating transformer, so
		/// the button is enabled only while the saved type is DaldevelAccount, the same condition
		/// Migrate checks.
		/// </summary>
		[Export("showMigrateButton")]
		bool ShowMigrateButton => !(dataSource.BackupConnectionType == BackupConnectionType.DaldevelAccount);

		#endregion

		#region Dynamic Properties
		/// <summary>
		/// In migration mode the list offers None and DaldevelAccount. Otherwise it offers only
		/// DaldevelAccount. In both cases the DaldevelAccount entry is labelled with the deprecated
		/// tag. Because the result is cached, migration must be settled before the first read,
		/// which the readonly constructor field ensures.
		/// </summary>
		[Export("availableBackupType")]
		NSArray AvailableBackupType
		{
			get
			{
				if (availableBackupType == null)
				{
					if (migration)
					{
						availableBackupType = UIHelper.GetEnumValues(new[] {BackupConnectionType.None, BackupConnectionType.DaldevelAccount}, new  Dictionary<BackupConnectionType, string>{ {BackupConnectionType.DaldevelAccount, $"{BackupConnectionType.DaldevelAccount} [{UIResources.lblDeprecated}]"}});
					}
					else
					{
						availableBackupType = UIHelper.GetEnumValues(new[] {BackupConnectionType.DaldevelAccount}, new Dictionary<BackupConnectionType, string> { { BackupConnectionType.DaldevelAccount, $"{BackupConnectionType.DaldevelAccount} [{UIResources.lblDeprecated}]" } });
					}
				}

				return availableBackupType;
			}
		}

		/// <summary>
		/// Offers every RDMExportVersion value. Both advanced tabs bind to this one array.
		/// </summary>
		[Export("availableBackupFileVersions")]
		NSArray AvailableBackupFileVersions
		{
			get
			{
				if (availableBackupFileVersions == null)
				{
					availableBackupFileVersions = UIHelper.GetEnumValues<RDMExportVersion>();
				}

				return availableBackupFileVersions;
			}
		}

        /// <summary>
        /// Created on first read by ConnectionDataSourceModelFactory from the Engine and
        /// dataSource. currentBackupVersion reads and writes through this model.
        /// </summary>
        [Export("connectionDataSource")]
        NSObject ConnectionDataSource
        {
            get
            {
                if (connectionDataSource == null)
                {
                    connectionDataSource = ConnectionDataSourceModelFactory.CreateModel(this.Engine, this.dataSource);
                }

                return connectionDataSource;
            }

            set
            {
                this.WillChangeValue("connectionDataSource");
                connectionDataSource = value;
                this.DidChangeValue("connectionDataSource");
            }
        }

        NSObject connectionDataSource;

		#endregion

		/// <summary>
		/// isMigration is false for normal use. Migrate passes true to get the reduced type list.
		/// </summary>
		public BackupConfigurationViewController(BaseConnectionDataSource dataSource, bool isMigration = false) : base(dataSource.Engine)
		{
			this.dataSource = dataSource;
			this.migration = isMigration;
		}

		/// <summary>
		/// Order matters here. The header is created first because the tab views embed under it.
		/// The boxes are created before the Build* methods that fill them. The same advanced
		/// builder serves both the file tab and the online tab, so both popups bind to one
		/// property. LoadData runs last, once every control and binding exists.
		/// </summary>
		public override void LoadView()
		{
			base.LoadView();

			var header = new HeaderView()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = UIResources.gbBackupConfiguration,
				Image = ImageResources.GetSvgLargeImage("Backup", Managers.ImagePaletteType.BW, Managers.ImageEffect.None),
			};
			header.EmbedUnder(View);

			noBackupTabView = new UITabView(this.Class.Name, false);
			var noBackupTabSettings = noBackupTabView.AddTab(UIResources.lblSettings);

			fileTabView = new UITabView(this.Class.Name, false);
			var fileTabSettings = fileTabView.AddTab(UIResources.lblSettings);
			var fileTabTriggers = fileTabView.AddTab(UIResources.lblTriggers);
			var fileAdvanced = fileTabView.AddTab(UIResources.lblAdvanced);

			onlineTabView = new UITabView(this.Class.Name, false);
			var onlineTabSettings = onlineTabView.AddTab(UIResources.lblSettings);
			var onlineTabDaldevelAccount = onlineTabView.AddTab(UIResources.lblDaldevelAccount);
			var onlineAdvanced = onlineTabView.AddTab(UIResources.lblAdvanced);

			noBackupbBox = noBackupTabSettings.TabGrid.CreateBox();
			onlineSettingsBox = onlineTabSettings.TabGrid.CreateBox();
			fileSettingsBox = fileTabSettings.TabGrid.CreateBox();
			var daldevelAccountBox = onlineTabDaldevelAccount.TabGrid.CreateBox();
			var box3 = fileTabTriggers.TabGrid.CreateBox();
			var box4 = fileAdvanced.TabGrid.CreateBox();
			var box5 = onlineAdvanced.TabGrid.CreateBox();

			BuildNoBackupSettingsBox();
			BuildOnlineSettingsBox();
			BuildFileSettingsBox();
			BuildDaldevelAccountBox(daldevelAccountBox);
			BuildTriggersBox(box3);
			BuildAdvancedSettingsBox(box4);
			BuildAdvancedSettingsBox(box5);

			// All three tab views are anchored under the same header, so they overlap. Only their
			// Hidden flags decide which one is seen.
			noBackupTabView.EmbedUnder(View, header);
			fileTabView.EmbedUnder(View, header);
			onlineTabView.EmbedUnder(View, header);
			View.PreferredSize = new CGSize(700, 475);

			LoadData(this.dataSource, migration);
		}

		/// <summary>
		/// The base check runs first and can veto. A file system backup then needs a non-empty
		/// master key. Returning false shows the error without saving anything.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (base.OnBeforeOKClick() == false)
			{
				return false;
			}

			if (selectedBackupType == BackupConnectionType.FileSystem && backupMasterkey.IsNullOrEmpty() )
			{
                UIManager.ShowErrorMessage(MsgResources.BackupMasterkeyIsEmpty);
				return false;
			}

			this.SaveDataSource(this.dataSource);

			return true;
		}
		/// <summary>
		/// Does nothing for a null argument. File name, directory and master key are cleared first,
		/// so every type except FileSystem saves them empty. Only the FileSystem case copies the
		/// paths, key, trigger flags and interval. For other types the existing trigger and
		/// interval values on the data source are left as they were.
		/// </summary>
		public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
		{
			if (connectionDataSource == null)
			{
				return;
			}

			connectionDataSource.BackupConnectionType = this.selectedBackupType;
			connectionDataSource.BackupFileName = string.Empty;
			connectionDataSource.BackupDirectory = string.Empty;
			connectionDataSource.BackupMasterkey = string.Empty;

			switch (this.selectedBackupType)
			{
				case BackupConnectionType.FileSystem:
                    // A blank folder skips the existence check. If the user declines to create a
                    // missing folder, the path is still saved as entered.
                    if (!string.IsNullOrWhiteSpace(this.FolderName) && !Directory.Exists(this.FolderName))
                    {
                        if (UIManager.ShowYesNoQuestionMessage(MsgResources.TheDirectoryDoesNotExistCreateItNow) == DialogResult.Yes)
                        {
                            Directory.CreateDirectory(this.FolderName);
                        }
                    }
					connectionDataSource.BackupFileName = this.FileName;
					connectionDataSource.BackupDirectory = this.FolderName;
					connectionDataSource.BackupMasterkey = this.BackupMasterKey;
                    connectionDataSource.BackupAfterEntryEdited = this.OnEntryModification;
                    connectionDataSource.BackupBeforeDataSourceChanged = this.BeforeSwitchingDatasource;
                    connectionDataSource.BackupOnApplicationClose = this.OnApplicationClose;

					if (this.BackupIntervalSupported)
					{
						// Converts minutes to milliseconds in uint. For example, 15 minutes gives
						// 15 * 1000 * 60 = 900000. 71582 minutes is the largest value whose
						// product fits in uint.
						connectionDataSource.BackupInterval = this.backupInterval * 1000 * 60;
					}
					else
					{
						connectionDataSource.BackupInterval = 0;
					}

					break;
			}

            // The background backup timer is reset only when the edited data source's ID equals
            // ConnectionManager.DataSourceID. Other data sources are saved without touching it.
            if (ConnectionManager.DataSourceID.Equals(connectionDataSource.IDString))
            {
                BackupManager.ResetBackgroundBackupTimer(this.Engine.DataSource);
            }
        }

		/// <summary>
		/// Opens a directory panel that starts at the current folder. Only a non-blank first
		/// selection that exists on disk replaces FolderName, and any exception is swallowed, so a
		/// failure leaves the folder unchanged.
		/// </summary>
		void BrowseBackup(object sender, System.EventArgs e)
		{
			try
			{
				DialogHelper.ShowOpenDirectoryPanel(false, true, (folders) =>
				{
					// If no folder is selected, then do not change.
					if ((folders.IsNullOrEmpty() == false) && !(string.IsNullOrWhiteSpace(folders[0])))
					{
						if (Directory.Exists(folders[0]))
						{
							this.FolderName = folders[0];
						}
					}
				}, this.FolderName);
			}
			catch
			{
                //nop
			}  
		}

		/// <summary>
		/// Refreshes the button visibility and user name afterwards, since the account action can
		/// change the login state.
		/// </summary>
		void CreateAccount(object sender, System.EventArgs e)
		{
			ActionManager.CreateRDMOAccount();
			this.SetControlStates();
		}

		/// <summary>
		/// The go-offline flag is reset in finally, so it is restored even when login fails, throws
		/// or returns early. On a failed login the method returns before SetControlStates, so the
		/// account tab keeps its previous state.
		/// </summary>
		void Login(object sender, System.EventArgs e)
		{
			try
			{
				// Populate the user name with the last known user name
				OptionManager.Options.RDMOUserName = OptionManager.Options.DaldevelAccountUsername;

				// Avoid the Login dialog to automatically switch to Offline mode
				CloudManager.DisableGoOfflineFromLucidLogin = true;

				// Try to login online
				var onLineCheck = ActionManager.RDMOLogin();

				if (!onLineCheck)
				{
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
					return;
				}
			}
			finally
			{
				CloudManager.DisableGoOfflineFromLucidLogin = false;
			}

			this.SetControlStates();
		}

		void Logout(object sender, System.EventArgs e)
		{
			ActionManager.RDMOLogout();
			this.SetControlStates();
		}

		/// <summary>
		/// Runs only when the saved type is DaldevelAccount and the backup descriptor allows a
		/// backup. The nested controller edits a clone, in migration mode, and is released whatever
		/// the dialog result. Its OK path saves the new choice into the clone. Assign between the
		/// clone and this data source happens only when MigrateTo reports success. LoadData then
		/// reloads this dialog either way.
		/// </summary>
		void Migrate(object sender, System.EventArgs e)
		{
			if (dataSource.BackupConnectionType != BackupConnectionType.DaldevelAccount)
			{
				return;
			}

			if (BackupManager.GetBackupDescriptor(this.Engine).CanDoBackup() == false)
			{
				return;
			}

			var connectionDataSource = dataSource.Clone();
			var backupController = new BackupConfigurationViewController(connectionDataSource, true);

			try
			{
				if (backupController.ShowDialog() != DialogResult.OK)
				{
					return;
				}
			}
			finally
			{
				backupController.Release();
			}

            if (BackupManager.MigrateTo(this.dataSource, connectionDataSource))
			{
				connectionDataSource.Assign(this.dataSource);
			}

			LoadData(this.dataSource, false);
		}

		/// <summary>
		/// Requires a logged-in account before and again after LoadDataSources. If the second check
		/// fails, it returns without a message. A selection confirmed in the sheet replaces
		/// BackupName.
		/// </summary>
		void SelectRDMO(object sender, System.EventArgs e)
		{
			if (CloudManager.IsLogged == false)
			{
				UIManager.ShowMessage(MsgResources.MustBeLoggedInWithDaldevelAccount);
				return;
			}

			var backupController = new SelectBackupDataSourceViewController(this.Engine);
			
			backupController.LoadDataSources();

			if (CloudManager.IsLogged == false)
			{
				return;
			}

			if (DialogHelper.RunSheetForController(backupController, true) == DialogResult.OK)
			{
				this.BackupName = backupController.SelectedDataSource;
			}
		}

		/// <summary>
		/// The first responder is captured before the variable picker opens, so the result goes to
		/// whichever text field had focus, through its NSTextView field editor. Nothing is inserted
		/// when focus is not on a text view or the result is blank.
		/// </summary>
		void SelectVariable(object sender, System.EventArgs e)
		{
			var textView = this.View.Window.FirstResponder as NSTextView;
			var param = new SelectVariableParameter(false) { IncludeGlobal = true, IncludeEnvironment = true };
			var result = UIService.SelectVariable(param);
			if (!string.IsNullOrWhiteSpace(result))
			{
				textView?.InsertText(result.ToNSString());
			}
		}

		#region Private Methods

		/// <summary>
		/// None, FileSystem and DaldevelAccount each show exactly one tab view. Any other type
		/// value hides all three. Login and create-account buttons appear while logged out and
		/// logout while logged in. The shown user name is emptied when logged out.
		/// </summary>
		void SetControlStates()
		{
			noBackupTabView.NativeTabView.Hidden = this.selectedBackupType != BackupConnectionType.None;
			fileTabView.NativeTabView.Hidden = !(this.selectedBackupType == BackupConnectionType.FileSystem);
			onlineTabView.NativeTabView.Hidden = !(this.selectedBackupType == BackupConnectionType.DaldevelAccount);

			this.loginButton.Visible = !CloudManager.IsLogged;
			this.createAccountButton.Visible = !CloudManager.IsLogged;
			this.logoutButton.Visible = CloudManager.IsLogged;

			this.Username = CloudManager.IsLogged ? CloudManager.LoggedUserName : string.Empty;
		}

		/// <summary>
		/// Each button handler is registered through EventSubscriptionHandler with matching add and
		/// remove lambdas. The user name label only displays the bound username property.
		/// </summary>
		void BuildDaldevelAccountBox(UIBox box)
		{
			loginButton = new UIButtonCell(UIResources.lblLogin);
			EventSubscriptionHandler.RegisterEventHandler(
				Login,
				(eventHandler) => loginButton.NativeButton.Activated += eventHandler,
				(eventHandler) => loginButton.NativeButton.Activated -= eventHandler);

			logoutButton = new UIButtonCell(UIResources.butLogout);
			EventSubscriptionHandler.RegisterEventHandler(
				Logout,
				(eventHandler) => logoutButton.NativeButton.Activated += eventHandler,
				(eventHandler) => logoutButton.NativeButton.Activated -= eventHandler);

			createAccountButton = new UIButtonCell(UIResources.lblCreateAccount);
			EventSubscriptionHandler.RegisterEventHandler(
				CreateAccount,
				(eventHandler) => createAccountButton.NativeButton.Activated += eventHandler,
				(eventHandler) => createAccountButton.NativeButton.Activated -= eventHandler);

			box.CreateStandardRow(
				new UISpaceCell(LABEL_WIDTH),
				loginButton,
				logoutButton,
				createAccountButton);

			var userNameLabel = new UILabelCell(string.Empty, false);
			userNameLabel.NativeLabel.Alignment = NSTextAlignment.Left;
			userNameLabel.NativeLabel.Bind("value", this, "username", null);
			
			box.CreateStandardRow(userNameLabel);
		}

		/// <summary>
		/// The popup takes its items from availableBackupFileVersions, shows each item's text, and
		/// writes the chosen item to currentBackupFileVersion. This method is called for both the
		/// file and the online advanced tabs.
		/// </summary>
		void BuildAdvancedSettingsBox(UIBox box)
		{
			var popUpButton = new UIPopUpButtonCell(POPUP_WIDTH);

			popUpButton.NativeButton.Bind(
				"content",
				this,
				"self.availableBackupFileVersions",
				null);

			popUpButton.NativeButton.Bind(
				"contentValues",
				this,
				"self.availableBackupFileVersions.text",
				null);

			popUpButton.NativeButton.Bind(
				"selectedObject",
				this,
				"self.currentBackupFileVersion",
				null);

			box.CreateStandardRow(
				new UILabelCell(UIResources.lblExportFileVersion, LABEL_WIDTH),
				popUpButton);
		}

		/// <summary>
		/// The type popup binds to selectedBackupType, like those on the other tabs, so a change
		/// here switches the visible tab. The ".rdm" label is only displayed next to the name
		/// field. The Variable button inserts into whichever field has focus, not only this tab's
		/// fields.
		/// </summary>
		void BuildFileSettingsBox()
		{
			var popUpButton = new UIPopUpButtonCell(POPUP_WIDTH);

			popUpButton.NativeButton.Bind(
				"content",
				this,
				"self.availableBackupType",
				null);

			popUpButton.NativeButton.Bind(
				"contentValues",
				this,
				"self.availableBackupType.text",
				null);

			popUpButton.NativeButton.Bind(
				"selectedObject",
				this,
				"self.selectedBackupType",
				null);

			fileSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.lblBackup, LABEL_WIDTH),
				popUpButton);

			var textFolderName = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1f };
			textFolderName.NativeTextField.Bind("value", this, "folderName", updateContinuously);
			var folderNameButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
			EventSubscriptionHandler.RegisterEventHandler(
				BrowseBackup,
				(eventHandler) => folderNameButton.NativeButton.Activated += eventHandler,
				(eventHandler) => folderNameButton.NativeButton.Activated -= eventHandler);

			fileSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.lblFolder, LABEL_WIDTH),
				textFolderName, folderNameButton);

			var textFileName = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1f };
			textFileName.NativeTextField.Bind("value", this, "fileName", updateContinuously);

			fileSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.gbFilename, LABEL_WIDTH),
				textFileName,
				new UILabelCell(".rdm", false) { NativeLabel = { Alignment = NSTextAlignment.Left } });



			var textMasterKey = new UIPasswordViewCell(this.Engine, TEXTFIELD_WIDTH);
			textMasterKey.NativePasswordView.TextField.Bind("value", this, "backupMasterKey", updateContinuously);
			textMasterKey.NativePasswordView.ShowToggleButton = true;

			fileSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.lblMasterKey, LABEL_WIDTH),
				textMasterKey);

			var variableButton = new UIButtonCell(UIResources.lblVariable);
			EventSubscriptionHandler.RegisterEventHandler(
				SelectVariable,
				(eventHandler) => variableButton.NativeButton.Activated += eventHandler,
				(eventHandler) => variableButton.NativeButton.Activated -= eventHandler);

			fileSettingsBox.CreateStandardRow(
				new UISpaceCell(LABEL_WIDTH),
				variableButton);
		}

		/// <summary>
		/// This tab holds only the type popup, so the user can leave None by picking another type.
		/// </summary>
		void BuildNoBackupSettingsBox()
		{
			var popUpButton = new UIPopUpButtonCell(POPUP_WIDTH);

			popUpButton.NativeButton.Bind(
				"content",
				this,
				"self.availableBackupType",
				null);

			popUpButton.NativeButton.Bind(
				"contentValues",
				this,
				"self.availableBackupType.text",
				null);

			popUpButton.NativeButton.Bind(
				"selectedObject",
				this,
				"self.selectedBackupType",
				null);

			noBackupbBox.CreateStandardRow(
				new UILabelCell(UIResources.lblBackup, LABEL_WIDTH),
				popUpButton);
		}

		/// <summary>
		/// The master key field binds to the same backupMasterKey property as the file tab, so both
		/// tabs show one value. The backup name can be typed or picked through SelectRDMO.
		/// </summary>
		void BuildOnlineSettingsBox()
		{
			var popUpButton = new UIPopUpButtonCell(POPUP_WIDTH);

			popUpButton.NativeButton.Bind(
				"content",
				this,
				"self.availableBackupType",
				null);

			popUpButton.NativeButton.Bind(
				"contentValues",
				this,
				"self.availableBackupType.text",
				null);

			popUpButton.NativeButton.Bind(
				"selectedObject",
				this,
				"self.selectedBackupType",
				null);

			onlineSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.lblBackup, LABEL_WIDTH),
				popUpButton);

			// Flips showMigrateButton before it reaches the button's enabled binding.
			var negateBooleanTransformerBinding = new BindingOptions()
			{
				ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
			};

			var textBackupName = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1f };
			textBackupName.NativeTextField.Bind("value", this, "backupName", updateContinuously);
			var backupNameButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
			EventSubscriptionHandler.RegisterEventHandler(
				SelectRDMO,
				(eventHandler) => backupNameButton.NativeButton.Activated += eventHandler,
				(eventHandler) => backupNameButton.NativeButton.Activated -= eventHandler);

			onlineSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.lblBackupName, LABEL_WIDTH),
				textBackupName, backupNameButton);

			var textMasterKey = new UIPasswordViewCell(this.Engine, TEXTFIELD_WIDTH);
			textMasterKey.NativePasswordView.TextField.Bind("value", this, "backupMasterKey", updateContinuously);
			textMasterKey.NativePasswordView.ShowToggleButton = true;

			onlineSettingsBox.CreateStandardRow(
				new UILabelCell(UIResources.lblMasterKey, LABEL_WIDTH),
				textMasterKey);

			var migrateButton = new UIButtonCell(UIResources.lblMigrate);
			migrateButton.NativeButton.Bind("enabled", this, "self.showMigrateButton", negateBooleanTransformerBinding);
			EventSubscriptionHandler.RegisterEventHandler(
				Migrate,
				(eventHandler) => migrateButton.NativeButton.Activated += eventHandler,
				(eventHandler) => migrateButton.NativeButton.Activated -= eventHandler);

			onlineSettingsBox.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), migrateButton);
		}

		/// <summary>
		/// The interval check box binds to backupIntervalSupported. The number field binds to
		/// backupInterval, in minutes, through NullToZeroTransformer with continuous updates, so
		/// each edit also re-evaluates the check box through the BackupInterval setter.
		/// </summary>
		void BuildTriggersBox(UIBox box)
		{
			var checkOnEntryModification = new UICheckBoxCell(UIResources.lblOnEntryModification, TEXTFIELD_WIDTH);
			checkOnEntryModification.NativeButton.Bind("value", this, "onEntryModification", null);

			var checkBackupInterval = new UICheckBoxCell(UIResources.lblBackupInterval, TEXTFIELD_WIDTH);
			checkBackupInterval.NativeButton.Bind("value", this, "backupIntervalSupported", null);

			box.CreateStandardRow(
				checkOnEntryModification,
				checkBackupInterval);

			var checkBeforeSwitchingDataSource = new UICheckBoxCell(UIResources.lblBeforeSwitchingDataSource, TEXTFIELD_WIDTH);
			checkBeforeSwitchingDataSource.NativeButton.Bind("value", this, "beforeSwitchingDatasource", null);

			var numBackupInterval = new UINumFieldCell(150, 0, int.MaxValue) { RightPadding = 1f };

			numBackupInterval.NativeTextField.Bind("value", this, "backupInterval",
				new BindingOptions()
				{
					ContinuouslyUpdatesValue = true,
					ValueTransformer = new NullToZeroTransformer(),
				});

			box.CreateStandardRow(
						checkBeforeSwitchingDataSource,
						numBackupInterval,
						new UILabelCell("min", false) { NativeLabel = { Alignment = NSTextAlignment.Left } });

			var checkOnApplicationClosed = new UICheckBoxCell(UIResources.lblOnApplicationClose, TEXTFIELD_WIDTH);
			checkOnApplicationClosed.NativeButton.Bind("value", this, "onApplicationClose", null);

			box.CreateStandardRow(checkOnApplicationClosed);
		}

		#endregion
		}
}
