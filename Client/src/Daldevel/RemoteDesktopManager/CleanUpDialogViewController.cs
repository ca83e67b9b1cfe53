/*
 * A dialog that collects the options for deleting history older than a date: a cutoff date and a
 * scope. When opened with backup, it also asks whether to back up the deleted log to a file and
 * whether to include administration logs. Its properties are key-value compliant and bound to the
 * grid controls built in LoadView. OnBeforeOKClick checks the backup file or asks for
 * confirmation, moves the date to the end of the picked day, and only then defers to the base.
 */
using AppKit;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.IO;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	public partial class CleanUpDialogViewController : Client.BaseViewController
	{
		private readonly BaseConnectionDataSource dataSource;
		private readonly Image image;
		private readonly string title;

		private NSArray availableScopes;
		private bool backup;
		private NSDate date;
		private string filename;
		private bool includeAdministrationLogs;
		private DeleteHistoryScope scope;
		
		/// <summary>
		/// The backup flag decides whether LoadView builds the backup rows, and it also sets the
		/// checkbox's starting state.
		/// </summary>
		public CleanUpDialogViewController(ConnectionEngine engine, string title, Image image, BaseConnectionDataSource dataSource, bool backup = false) : base(engine)
		{
			this.title = title;
			this.image = image;
			this.dataSource = dataSource;
			this.backup = backup;
		}
		
		public DeleteHistoryScope Scope 
		{
			get => this.scope;
			set 
			{
				WillChangeValue("scope");
				scope = value;
				DidChangeValue("scope");
			}
		}
		
		[Export("backup")]
		public bool Backup 
		{
		  get => this.backup; 
		  set 
		  {
				WillChangeValue("backup");
				this.backup = value;
				DidChangeValue("backup");
		  }
		}
		
		[Export("date")]
		public Foundation.NSDate Date 
		{
		  get => this.date; 
		  set 
		  {
				WillChangeValue("date");
				this.date = value;
				DidChangeValue("date");
		  }
		}
		
		[Export("filename")]
		public string FileName {
		  get => this.filename; 
		  set 
		  {
				WillChangeValue("filename");
				this.filename = value;
				DidChangeValue("filename");
		  }
		}

		[Export("includeAdministrationLogs")]
		public bool IncludeAdministrationLogs 
		{
		  get => this.includeAdministrationLogs; 
		  set 
		  {
				WillChangeValue("includeAdministrationLogs");
				this.includeAdministrationLogs = value;
				DidChangeValue("includeAdministrationLogs");
		  }
		}

		/// <summary>
		/// Write-only and exported as "scope", so the pop-up's selectedObject binding can set it
		/// with an EnumValueModel. A null model or a value that is not in DeleteHistoryScope falls
		/// back to Entry; for example, 99 becomes Entry.
		/// </summary>
		[Export("scope")]
		private Client.Scaffolds.EnumValueModel ScopeValue
		{
			set
			{
				WillChangeValue("scope");
				Scope = value == null || !Enum.IsDefined(typeof(DeleteHistoryScope), value.Value)
					? DeleteHistoryScope.Entry
					: (DeleteHistoryScope)value.Value;
				DidChangeValue("scope");
			}
		}
		
		public override void LoadView()
		{
			base.LoadView ();

			// The default scope is Everywhere in user vault mode and Entry otherwise.
			if (dataSource.UserVaultMode)
			{
				Scope = DeleteHistoryScope.Everywhere;
			}
			else
			{
				Scope = DeleteHistoryScope.Entry;
			}

			var header = new Client.HeaderView();
			header.TranslatesAutoresizingMaskIntoConstraints = false;
			header.Title = this.title;
			header.Image = image;
			header.EmbedUnder(View);

			var grid = new UIGrid.UIGrid(Class.Name);
			var box = grid.CreateBox(false);

			var dateToolCell = new UIDatePickerCell(150, NSDatePickerElementFlags.YearMonthDate);
			// 2592000 seconds is 30 days, so the picker starts 30 days before now.
			Date = NSDate.Now.AddSeconds(-2592000);
			dateToolCell.NativePicker.Bind("value", this, "self.date", null);

			box.CreateStandardRow(new UILabelCell(UIResources.lblDeleteEverythingPriorToThisDate, 200, true), dateToolCell);

			// The scope pop-up appears only when repositories are supported, at least one scope is
			// available and legacy delete methods are off. Its items come from the scope array,
			// its labels from each item's text, and its selection goes to "scope".
			if (ConnectionManager.DataSource.Security.IsRepositorySupported &&
				AvailableScopes.Count > 0 && ! dataSource.Log.UseLegacyDeleteHistoryMethods)
			{
				var popUpVaultCell = new UIPopUpButtonCell(150);
				popUpVaultCell.NativeButton.Bind("content", this, "self.availableScopes", null);
				popUpVaultCell.NativeButton.Bind("contentValues", this, "self.availableScopes.text", null);
				popUpVaultCell.NativeButton.Bind("selectedObject", this, "self.scope", null);

				box.CreateStandardRow(new UILabelCell(UIResources.lblVault, 200, true), popUpVaultCell);
			}

			// These rows exist only if the dialog was opened with backup. Unchecking backup later
			// leaves the rows in place but disables the browse button through its binding.
			if (backup)
			{
				if (ConnectionManager.DataSource.Log.IsAdministrationLogSupported && dataSource.Context.IsAdministrator)
				{
					var adminLogValueCell = new UICheckBoxCell(UIResources.lblInlucdeAdministrationLogs);
					adminLogValueCell.NativeButton.Bind("value", this, "self.includeAdministrationLogs", null);
					box.CreateCheckboxRow(new UISpaceCell(200), adminLogValueCell);
				}

				box.CreateStandardRow(new UISpaceCell(200));

				var overwriteValueCell = new UICheckBoxCell(UIResources.lblBackupDeletedLog);
				overwriteValueCell.NativeButton.Bind("value", this, "self.backup", null);
				box.CreateCheckboxRow(new UISpaceCell(200), overwriteValueCell);

				var filenameToolCell = new UITextFieldCell(200);
				// The field is disabled, so the path changes only through the save panel callback
				// in BrowseBackupFile.
				filenameToolCell.Enabled = false;
				filenameToolCell.RightPadding = 1;
				filenameToolCell.NativeControl.Bind("value", this, "self.filename",
					new BindingOptions { ContinuouslyUpdatesValue = true });

				var browseBtn = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder));
				browseBtn.NativeButton.Bind("enabled", this, "self.backup", null);
				EventSubscriptionHandler.RegisterEventHandler(BrowseBackupFile,
					eventHandler => browseBtn.Activated += eventHandler,
					eventHandler => browseBtn.Activated -= eventHandler);

				box.CreateStandardRow(new UILabelCell(UIResources.lblBackupFile, 200, true), filenameToolCell, browseBtn);
			}
				
			var size = grid.GetMinimumSize(false, false);
			size.Height += 75;

			// The width is clamped to at least 600 points, so a narrow grid still gives a 600-wide
			// dialog.
			if (size.Width < 600) {
				size.Width = 600;
			}

			View.PreferredSize = size;
			grid.EmbedUnder(View, header);
		}


        public override bool OnBeforeOKClick() {
            
			// With backup on, an empty file name keeps the dialog open, and an existing file needs
			// an explicit Yes to overwrite. Without backup, only Yes to the backup advice
			// continues; No and Cancel both keep the dialog open.
			if (backup) {
				if (String.IsNullOrEmpty (FileName)) {
					UIManager.ShowErrorMessage (MsgResources.TheFilenameIsRequired, null, null);
					return false;
				}

				if (File.Exists (FileName)) {
					if (UIManager.ShowYesNoQuestionMessage (MsgResources.ThisFileAlreadyExistsDoYouWantToOverwriteIt) != DialogResult.Yes)
						return false;
				}
			} else {
                if (UIManager.ShowYesNoCancelMessage(MsgResources.ItIsRecommendedToBackupYourFilesBeforeACleanUp) != DialogResult.Yes)
                    return false;
            }
			
			// Adds 86399 seconds (23:59:59) to the date. For example, a date at 00:00:00 becomes
			// 23:59:59 the same day.
			Date = date.AddSeconds(86399);
			return  base.OnBeforeOKClick();
		}

		private void BrowseBackupFile(object sender, EventArgs eventArgs) {
			// The suggested name is "Backup_" plus the data source's string form with spaces
			// turned into hyphens, then "_Logs". For example, "My Source" gives
			// "Backup_My-Source_Logs". The picked path is stored in FileName, which updates the
			// bound field.
			DialogHelper.ShowSavePanel(FilterConsts.LOG_FILTER, $"Backup_{ConnectionManager.DataSource}".Replace(" ", "-") + "_Logs", true, true, fileName => {
				FileName = fileName;
			}, true);
		}
		/// <summary>
		/// True when the model's integer value equals the current Scope cast to int.
		/// </summary>
		private bool gnm(Client.Scaffolds.EnumValueModel val) => val.Value == ((int)this.Scope);
	}
}
