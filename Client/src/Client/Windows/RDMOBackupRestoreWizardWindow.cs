/*
 * Shows the details of one online backup and restores it to the current data source, to a new data
 * source, or to an encrypted file. The constructor fills read-only labels from the history object,
 * and OnDataChange enables Ok only when the chosen target has the input it needs. OnOk runs the
 * restore under a wait indicator and sets the dialog response from the outcome. OnSelect closes
 * this dialog and opens the history list in restore mode instead.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Globalization;
using UI = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Windows
{
    public class RDMOBackupRestoreWizardWindow : BaseModalDialog
    {
        #pragma warning disable CS0169
        #pragma warning disable CS0649
        #pragma warning disable IDE0044

        [Builder.Object] private readonly Image imgFavorite;
        [Builder.Object] private readonly Label lblId;
        [Builder.Object] private readonly Label lblDate;
        [Builder.Object] private readonly Label lblUsername;
        [Builder.Object] private readonly Label lblMachineName;
        [Builder.Object] private readonly Label lblEntryCount;
        [Builder.Object] private readonly Label lblItemCount;
        [Builder.Object] private readonly Label lblMode;
        [Builder.Object] private readonly Label lblNote;
        [Builder.Object] private readonly Button butSelect;
        [Builder.Object] private readonly RadioButton radCurrentDataSource;
        [Builder.Object] private readonly RadioButton radAddNewDataSource;
        [Builder.Object] private readonly RadioButton radFileWithEncryption;
        [Builder.Object] private readonly CheckButton chkBackupBeforeRestore;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly SizeGroup sgMasterKey;
        [Builder.Object] private readonly Button butOk;

        /// <summary>
        /// Not a builder field: it is created in the constructor from the raw txtMasterKey object
        /// and shares its visibility toggle with butPasswordVisibility.
        /// </summary>
        private readonly PasswordEntry txtMasterKey;

        public RDMOBackupRestoreWizardWindow(RDMOBackupHistory history) : base()
        {
            // The visibility button wrapper is created for its effect on the builder widget, and
            // the instance itself is discarded.
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtMasterKey = new PasswordEntry(Builder.GetRawOwnedObject("txtMasterKey"), Builder.GetObject("butPasswordVisibility") as Button);

            History = history;

            // Without a history every label is blanked and the star hidden; OnDataChange then
            // keeps Ok disabled because History is null.
            if (History == null)
            {
                lblId.Text = string.Empty;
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

            // Uses the same five-digit ID padding and local date-and-time text as the history
            // list.
            lblId.Text = History.ID.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0');
            lblDate.Text = $@"{History.UtcDate.ToLocalTime().ToString(FormatManager.GetDateFormat())} {History.UtcDate.ToLocalTime().ToShortTimeString()}";
            lblUsername.Text = History.UserName;
            lblMachineName.Text = History.MachineName;
            lblEntryCount.Text = History.EntryCount.ToString(CultureInfo.InvariantCulture);
            lblItemCount.Text = History.ItemCount.ToString(CultureInfo.InvariantCulture);
            lblMode.Text = History.ManualBackup ? UI.lblManual : UI.lblAutomatic;
            lblNote.Text = History.Note;
            imgFavorite.Visible = History.Star;
        }

        #pragma warning restore CS0169
        #pragma warning restore CS0649
        #pragma warning restore IDE0044

        private RDMOBackupHistory History { get; }

        /// <summary>
        /// Cancels and hides this dialog first, then opens the backup history for the current data
        /// source in Restore mode so another backup can be picked.
        /// </summary>
        private void OnSelect(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
            ActionManager.ShowBackupHistory(ConnectionManager.DataSource, BackupHistoryWindow.BackupHistoryMode.Restore);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The wait indicator is hidden in the finally block, so it also closes on the early
            // returns and when a restore call throws.
            UIManager.ShowWaitProgress(MsgResources.RestoringBackup);
            try
            {
                if (radCurrentDataSource.Active)
                {
                    // Restore for same datasource
                    if (chkBackupBeforeRestore.Active && !BackupManager.BackupForce(ConnectionManager.DataSource, true) && UIManager.ShowYesNoWarningMessage($"{MsgResources.BackupFailed}\n{MsgResources.DoYouWantToContinue}") != System.Windows.Forms.DialogResult.Yes)
                        return;

                    BackupManager.Restore(History);
                    Respond(ResponseType.Ok);
                    Hide();
                    return;
                }

                if (radAddNewDataSource.Active)
                {
                    // The new data source is named from txtName, which OnDataChange requires to be
                    // non-empty.
                    BackupManager.RestoreToNewDatasource(History, txtName.Text);
                    Respond(ResponseType.Ok);
                    Hide();
                    return;
                }

                if (radFileWithEncryption.Active)
                {
                    // The master key is converted to a SecureString before being handed to the
                    // restore.
                    bool success = BackupManager.RestoreToSecureRdmFile(History, Daldevel.Utils.StringUtils.ToSecureString(txtMasterKey.Password));

                    // A successful file restore answers None, while a failed one answers Ok, so
                    // the caller can tell the two outcomes apart.
                    if (success)
                    {
                        Respond(ResponseType.None);
                        Hide();
                        return;
                    }

                    Respond(ResponseType.Ok);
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
            // An empty or null result, for example from a cancelled generator, leaves the current
            // key unchanged.
            string password = UIManager.ShowPasswordGenerator(true, null);

            if (!string.IsNullOrEmpty(password))
                txtMasterKey.Password = password;
        }

        private void OnDataChange(object sender, EventArgs args)
        {
            // Ok needs a history and a complete choice; for example, "add new data source" with an
            // empty name keeps it disabled, while "current data source" needs nothing more.
            butOk.Sensitive = History != null &&
                              (radCurrentDataSource.Active ||
                              (radAddNewDataSource.Active && !string.IsNullOrEmpty(txtName.Text)) ||
                              (radFileWithEncryption.Active && !string.IsNullOrEmpty(txtMasterKey.Password)));
        }

        private void SetSensitiveWhenFileWithEncryption(Widget widget)
        {
            // Enables the widget only while the encrypted-file option is selected.
            widget.Sensitive = radFileWithEncryption.Active;
        }
    }
}
