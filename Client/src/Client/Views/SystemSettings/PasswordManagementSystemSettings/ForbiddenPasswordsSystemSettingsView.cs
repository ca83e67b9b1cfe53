/*
 * Edits a data source's forbidden-password list, its case-sensitivity flag and its verification
 * mode. The constructor builds the widgets, loads the editable settings into them, and Save copies
 * the widget state back into a DataSourceSettings. Between those two points the list exists only
 * as the text view's buffer, one password per line. GetForbiddenPasswords parses that buffer for
 * both Save and export, while import replaces the whole buffer with a file's lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Helpers;
using Client.Utils;
using System.IO;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    public class ForbiddenPasswordsSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// The combo box model keeps the selectable enum value in column 1, which is the column
        /// CurrentVerificationMode reads.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly CheckButton chkCaseSensitive;
        [Builder.Object]
        private readonly ComboBox cbVerificationMode;
        [Builder.Object]
        private readonly TextView txtForbiddenPasswords;
        [Builder.Object]
        private readonly Button butImport;
        [Builder.Object]
        private readonly Button butExport;

        public ForbiddenPasswordsSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect binds the [Builder.Object] fields and the signal handlers, so it has to run
        /// before LoadSettings touches any widget.
        /// </summary>
        private ForbiddenPasswordsSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(ForbiddenPasswordsSystemSettingsView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            LoadSettings(Engine.DataSource);
        }

        /// <summary>
        /// When no row is active, for example when the combo box is empty, this falls back to
        /// AlreadyUsed.
        /// </summary>
        private ForbiddenPasswordVerificationMode CurrentVerificationMode =>
            this.cbVerificationMode.GetActiveIter(out TreeIter selectedIter) ? (ForbiddenPasswordVerificationMode)this.cbVerificationMode.Model.GetValue(selectedIter, COMBOBOX_COLUMN_VALUE) : ForbiddenPasswordVerificationMode.AlreadyUsed;

        /// <summary>
        /// Nothing is validated here, and the result is always true.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForbiddenPasswords = GetForbiddenPasswords();
            dataSourceSettings.ForbiddenPasswordsCaseSensitive = this.chkCaseSensitive.Active;
            dataSourceSettings.ForbiddenPasswordsVerificationMode = CurrentVerificationMode;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            DataSourceSettings dataSourceSettings = dataSource.GetEditDataSourceSettings();
            this.LoadForbiddenPassword(dataSourceSettings);
            this.chkCaseSensitive.Active = dataSourceSettings.ForbiddenPasswordsCaseSensitive;
            // The predicate matches the stored mode, so that entry is the one selected among the
            // localized enum values.
            WidgetUtils.PopulateLocalized<ForbiddenPasswordVerificationMode>(this.cbVerificationMode, value => value == dataSourceSettings.ForbiddenPasswordsVerificationMode);
        }

        /// <summary>
        /// Line i runs from the start of line i to the start of line i + 1, and on the last line
        /// GTK clamps that second iterator to the buffer end. Newlines are stripped and empty lines
        /// are dropped, so "abc\n\nxyz" (LineCount 3) yields ["abc", "xyz"].
        /// </summary>
        private string[] GetForbiddenPasswords()
        {
            List<string> forbiddenPasswords = new List<string>();

            for (int i = 0; i < this.txtForbiddenPasswords.Buffer.LineCount; i++)
            {
                var start = this.txtForbiddenPasswords.Buffer.GetIterAtLine(i);
                var end = this.txtForbiddenPasswords.Buffer.GetIterAtLine(i + 1);
                var line = this.txtForbiddenPasswords.Buffer.GetText(start, end, false).Replace("\n", string.Empty);

                if (!string.IsNullOrEmpty(line))
                    forbiddenPasswords.Add(line);
            }

            return forbiddenPasswords.ToArray();
        }

        /// <summary>
        /// Joins the entries with Environment.NewLine separators. Only the first entry is assigned
        /// directly, so the text has no leading separator, and this relies on the buffer being
        /// empty when the constructor calls it.
        /// </summary>
        private void LoadForbiddenPassword(DataSourceSettings myDataSourceSettings)
        {
            foreach (string forbiddenPassword in myDataSourceSettings.ForbiddenPasswords)
            {
                if (string.IsNullOrEmpty(this.txtForbiddenPasswords.Buffer.Text))
                    this.txtForbiddenPasswords.Buffer.Text = forbiddenPassword;
                else
                    this.txtForbiddenPasswords.Buffer.Text += Environment.NewLine + forbiddenPassword;
            }
        }

        /// <summary>
        /// Replaces the list with the lines of the first chosen file. This change only reaches the
        /// settings on a later Save.
        /// </summary>
        private void OnImport(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false, filenames =>
            {
                // A cancelled dialog gives no file names and leaves the buffer untouched.
                if (ArrayUtils.IsNullOrEmpty(filenames))
                    return;

                try
                {
                    // The buffer is cleared first so that import replaces the list instead of
                    // merging into it. ReadAllLines throws before the loop starts, so a read
                    // failure leaves the buffer empty.
                    this.txtForbiddenPasswords.Buffer.Text = string.Empty;

                    foreach (string line in File.ReadAllLines(filenames[0]))
                        this.txtForbiddenPasswords.Buffer.Text += line + Environment.NewLine;

                    // Trim removes the separator appended after the last line, along with any
                    // whitespace around the whole text.
                    this.txtForbiddenPasswords.Buffer.Text = this.txtForbiddenPasswords.Buffer.Text.Trim();
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + Environment.NewLine + ex.Message);
                }
            });
        }

        private void OnExport(object sender, EventArgs args)
        {
            // Exports the parsed form of the buffer, so blank lines are not written.
            UIManager.ShowSavePanel(FilterConsts.PASSWORD_FILTER, null, selectedFile =>
            {
                if (string.IsNullOrEmpty(selectedFile))
                    return;

                try
                {
                    // WriteAllLines creates the chosen file or overwrites it.
                    File.WriteAllLines(selectedFile, this.GetForbiddenPasswords());
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(ex.Message);
                }
            });
        }
    }
}
