/*
 * Shows the details of one backup record and restores it to the current data source, to a new data
 * source named by the user, or to an encrypted file protected by a master key. The record can be
 * replaced in two ways: by going back to the backup history list in Restore mode, or, for
 * file-based backups, by choosing another file that matches a record known to BackupManager.
 * OnDataChange keeps OK enabled only when a record exists and the chosen target has its required
 * input. OnOk shows the wait indicator for the whole restore and hides it in a finally block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Client.Helpers.BuilderHelper;

namespace Client.Windows
{
    public class BackupRestoreWizardWindow : BaseModalDialog
    {
        /// <summary>
        /// May be null. LoadHistory then blanks all the labels, and OnDataChange keeps OK disabled.
        /// </summary>
        private BackupHistory History { get; set; }

#pragma warning disable 649
        [Builder.Object] private readonly Image imgFavorite;
        [Builder.Object] private readonly Label lblId;
        [Builder.Object] private readonly Label lblIdValue;
        [Builder.Object] private readonly Label lblPath;
        [Builder.Object] private readonly Label lblDate;
        [Builder.Object] private readonly Label lblUsername;
        [Builder.Object] private readonly Label lblMachineName;
        [Builder.Object] private readonly Label lblEntryCount;
        [Builder.Object] private readonly Label lblItemCount;
        [Builder.Object] private readonly Label lblMode;
        [Builder.Object] private readonly Label lblNote;
        [Builder.Object] private readonly Label lnkPath;
        [Builder.Object] private readonly Button butSelect;
        [Builder.Object] private readonly RadioButton radCurrentDataSource;
        [Builder.Object] private readonly RadioButton radAddNewDataSource;
        [Builder.Object] private readonly RadioButton radFileWithEncryption;
        [Builder.Object] private readonly CheckButton chkBackupBeforeRestore;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly SizeGroup sgMasterKey;
        [Builder.Object] private readonly Button butOk;

#pragma warning restore 649

        private readonly PasswordEntry txtMasterKey;
        /// <summary>
        /// The visibility button is attached to the raw widget first, and the same button is then
        /// handed to the PasswordEntry that wraps the master key field.
        /// </summary>
        public BackupRestoreWizardWindow(BackupHistory history) : base()
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtMasterKey = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKey"),
                Builder.GetObject("butPasswordVisibility") as Button);

            History = history;
            LoadHistory();
        }

        private void LoadHistory()
        {
            if (History is null)
            {
                lblIdValue.Text = string.Empty;
                lblDate.Text = string.Empty;
                lblUsername.Text = string.Empty;
                lblMachineName.Text = string.Empty;
                lblEntryCount.Text = string.Empty;
                lblItemCount.Text = string.Empty;
                lblMode.Text = string.Empty;
                lblNote.Text = string.Empty;
                imgFavorite.Visible = false;
                return;
            }

            // For file-based backups, the ID caption is relabelled as a path and the clickable
            // path is shown instead of an ID; for other backups, the path link is hidden.
            if (History is FileBackupHistory fileBackupHistory)
            {
                lblId.Text = UIResources.lblPath;
                lnkPath.Text = fileBackupHistory.Path;
                lblIdValue.Visible = false;
            }
            else
            {
                lblIdValue.Text = History.IDString;
                lnkPath.Visible = false;
            }

            // Uses the same local date plus short time format as the backup history list.
            lblDate.Text = History.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat(false)) + " " +
                           History.UtcDate.ToLocalTime().ToShortTimeString();

            lblUsername.Text = History.UserName;
            lblMachineName.Text = History.MachineName;
            lblEntryCount.Text = History.EntryCount.ToString(CultureInfo.InvariantCulture);
            lblItemCount.Text = History.ItemCount.ToString(CultureInfo.InvariantCulture);
            lblMode.Text = History.ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic;
            lblNote.Text = History.Note;

            imgFavorite.Visible = History.Star;
        }

        /// <summary>
        /// Closes with Cancel and reopens the backup history list in Restore mode so the user can
        /// pick a different backup.
        /// </summary>
        private void OnSelect(object sender, EventArgs args)
        {
	        Respond(ResponseType.Cancel);

            // It seems that hiding the dialog triggers and a Response of type DeleteEvent.
            // When the dialog is re-shown, the final response is stuck at "Deleted"
            // In order to get around this, we Hide and Re-Show the BackupHistoryWindow instead.
            Hide();

            ActionManager.ShowBackupHistory(Engine.DataSource, BackupHistoryWindow.BackupHistoryMode.Restore);
        }

        private void OnOk(object sender, EventArgs args)
        {
	        UIManager.ShowWaitProgress(MsgResources.RestoringBackup);

	        try
	        {
		        if (radCurrentDataSource.Active)
		        {
			        // The user is asked only when the pre-restore backup was requested and failed.
			        // Any answer other than Yes stops the restore, and the finally block still
			        // hides the wait indicator.
			        if (chkBackupBeforeRestore.Active && !BackupManager.BackupForce(Engine) &&
			            UIManager.ShowYesNoWarningMessage(
				                MsgResources.BackupFailed + "\n" + MsgResources.DoYouWantToContinue) != System.Windows.Forms.DialogResult.Yes)
				        return;

			        BackupManager.Restore(History);
			        Respond(ResponseType.Ok);
			        Hide();
			        return;
		        }

		        if (radAddNewDataSource.Active)
		        {
			        BackupManager.RestoreToNewDatasource(History, txtName.Text);
			        Respond(ResponseType.Ok);
			        Hide();
			        return;
		        }

		        if (radFileWithEncryption.Active)
		        {
			        if (!BackupManager.RestoreToSecureRdmFile(History, StringUtils.ToSecureString(txtMasterKey.Password)))
			        {
				        Respond(ResponseType.Ok);
				        Hide();
				        return;
			        }

			        Respond(ResponseType.None);
			        Hide();
		        }
	        }
	        finally
	        {
		        UIManager.HideWaitProgress();
	        }
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(Engine, true);
			if (!string.IsNullOrEmpty(password))
			{
				txtMasterKey.Password = password;
			}
		}

        private void OnDataChange(object sender, EventArgs args)
        {
	        // Because && binds tighter than ||, OK is enabled when a record exists and one of
	        // three holds: the current data source is chosen, a new data source is chosen with a
	        // name, or an encrypted file is chosen with a master key.
	        butOk.Sensitive = History is { } && (radCurrentDataSource.Active ||
	                                             radAddNewDataSource.Active && !string.IsNullOrEmpty(txtName.Text) ||
	                                             radFileWithEncryption.Active &&
	                                             !string.IsNullOrEmpty(txtMasterKey.Password));
        }

        private void OnPathClicked(object sender, EventArgs args)
		{
			if (History is not FileBackupHistory fileBackupHistory)
			{
				return;
			}

			// Opens a single-file picker that starts at the current path; only the first returned
			// file is used.
			UIManager.ShowOpenPanel(FilterConsts.IMPORT_FILTER_RDM_ONLY, false, (files) =>
			{
				var newFilePath = files[0];

				// We check if "new" file path is valid, hasn't already been showed to the user and we verify that the new file path
				// actually contains at least one valid history.
				if (string.IsNullOrEmpty(newFilePath) ||
				    newFilePath == fileBackupHistory.Path)
				{
					return;
				}

				// The chosen file is accepted only if the engine's backup history holds a file
				// record with exactly that path; otherwise an error is shown and the current
				// record is kept.
				if (BackupManager.GetBackupHistory(Engine)
					    .FirstOrDefault(history => history is FileBackupHistory h && h.Path == newFilePath) is not { } newBackupHistory)
				{
					UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredPleaseMakeSureTheSelectedFileIsValid);
					return;
				}

				History = newBackupHistory;
				LoadHistory();
			}, lnkPath.Text);
		}

		/// <summary>
		/// Enables the master key widgets only while the encrypted-file option is selected.
		/// </summary>
		private void ToggleSensitivity(Widget widget)
		{
			widget.Sensitive = radFileWithEncryption.Active;
		}
	}
}
