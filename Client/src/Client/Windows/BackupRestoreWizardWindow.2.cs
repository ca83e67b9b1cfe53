/*
 * Shows one backup's details and restores it to a target picked by radio buttons: the current data
 * source, a new data source named in txtName, or an encrypted file protected by a master key.
 * LoadHistory fills the labels from History, and OnPathClicked can swap History for another file
 * backup and reload it. OnDataChange enables OK only when a history is set and the chosen target
 * has its required input. OnOk runs the chosen restore behind a wait indicator and answers the
 * dialog.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using System;
using System.Globalization;
using System.Linq;
using Builder = Gtk.Builder;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Windows
{
    public class BackupRestoreWizardWindow : BaseModalDialog
    {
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

        /// <summary>
        /// Built in the constructor from raw builder objects rather than bound by Builder.Object.
        /// </summary>
        private readonly PasswordEntry txtMasterKey;

        public BackupRestoreWizardWindow(BackupHistory history) : base()  
        {
            // Both wrappers use the "butPasswordVisibility" builder object, so the entry is tied
            // to the same visibility toggle.
            PasswordVisibilityButton butMasterKeyVisibility = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtMasterKey = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKey"), Builder.GetObject("butPasswordVisibility") as Gtk.Button);

            History = history;
            LoadHistory();
        }

        private BackupHistory History { get; set; }

        private void LoadHistory()
        {
            // A null history blanks every label and hides the star; OnDataChange also keeps OK
            // disabled in this state.
            if (History == null)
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

            // File backups show their path in place of an ID: the ID label becomes a path label
            // and the ID value is hidden, while other backups hide the path link instead.
            if (History is FileBackupHistory fileHistory)
            {
                lblId.Text = UIResources.lblPath;
                lnkPath.Text = fileHistory.Path;
                lblIdValue.Visible = false;
            }
            else
            {
                lblIdValue.Text = History.IDString;
                lnkPath.Visible = false;
            }

            // Uses the same local date and short time format as the history list.
            lblDate.Text = History.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat(false)) + " " + History.UtcDate.ToLocalTime().ToShortTimeString();
            lblUsername.Text = History.UserName;
            lblMachineName.Text = History.MachineName;
            // Counts are formatted with the invariant culture.
            lblEntryCount.Text = History.EntryCount.ToString(CultureInfo.InvariantCulture);
            lblItemCount.Text = History.ItemCount.ToString(CultureInfo.InvariantCulture);
            lblMode.Text = History.ManualBackup ? UIResources.lblManual : UIResources.lblAutomatic;
            lblNote.Text = History.Note;
            imgFavorite.Visible = History.Star;
        }

        /// <summary>
        /// Cancels this wizard, then opens the history list in Restore mode for the current data
        /// source so another backup can be chosen.
        /// </summary>
        private void OnSelect(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();

            ActionManager.ShowBackupHistory(ConnectionManager.DataSource, BackupHistoryWindow.BackupHistoryMode.Restore);
        }

        private void OnOk(object sender, EventArgs args)
        {
            UIManager.ShowWaitProgress(MsgResources.RestoringBackup);
            try
            {
                if (radCurrentDataSource.Active)
                {
                    // Optional safety backup first: if BackupForce fails, the user is asked
                    // whether to go on, and any answer but Yes returns before restoring, leaving
                    // the dialog open.
                    if (chkBackupBeforeRestore.Active && !BackupManager.BackupForce(ConnectionManager.DataSource, true) && UIManager.ShowYesNoWarningMessage(MsgResources.BackupFailed + "\n" + MsgResources.DoYouWantToContinue) != DialogResult.Yes)
                    {
                        return;
                    }

                    BackupManager.Restore(History);
                    Respond(ResponseType.Ok);
                    Hide();
                }
                else if (radAddNewDataSource.Active)
                {
                    BackupManager.RestoreToNewDatasource(History, txtName.Text);
                    Respond(ResponseType.Ok);
                    Hide();
                }
                else if (radFileWithEncryption.Active)
                {
                    // The master key is passed to the restore as a SecureString.
                    if (!BackupManager.RestoreToSecureRdmFile(History, txtMasterKey.Password.ToSecureString()))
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
                // Hides the wait indicator on every path, including early returns and exceptions.
                UIManager.HideWaitProgress();
            }
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            // A null or empty generator result leaves the current key unchanged.
            string result = UIManager.ShowPasswordGenerator(true);
            if (!string.IsNullOrEmpty(result))
            {
                txtMasterKey.Password = result;
            }
        }

        private void OnDataChange(object sender, EventArgs args)
        {
            // OK requires a loaded history and, for the new data source or encrypted file targets,
            // a non-empty name or master key.
            butOk.Sensitive = History != null
                              && (radCurrentDataSource.Active
                              || (radAddNewDataSource.Active && !string.IsNullOrEmpty(txtName.Text))
                              || (radFileWithEncryption.Active && !string.IsNullOrEmpty(txtMasterKey.Password)));
        }

        /// <summary>
        /// Only file backups can be swapped. The file picker opens at the current path; picking the
        /// same path or an empty one does nothing. Otherwise the current data source's history is
        /// searched for a file backup with that exact path, and if none is found an error is shown
        /// and History stays as it was.
        /// </summary>
        private void OnPathClicked(object sender, EventArgs args)
        {
            BackupHistory history = History;

            if (history is not FileBackupHistory fileHistory)
            {
                return;
            }

            UIManager.ShowOpenPanel(FilterConsts.IMPORT_FILTER_RDM_ONLY, false, files =>
            {
                string filePath = files[0];

                if (string.IsNullOrEmpty(filePath) || filePath == fileHistory.Path)
                {
                    return;
                }

                BackupHistory newHistory = BackupManager.GetBackupHistory(ConnectionManager.DataSource).FirstOrDefault(h => (h as FileBackupHistory)?.Path == filePath);
                
                if (newHistory == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredPleaseMakeSureTheSelectedFileIsValid);
                    return;
                }

                History = newHistory;
                LoadHistory();
            }, lnkPath.Text);
        }


        /// <summary>
        /// Enables the widget only while the encrypted file target is selected.
        /// </summary>
        private void SetSensitiveWhenFileWithEncryption(Widget widget) => widget.Sensitive = radFileWithEncryption.Active;
    }

    
}
