/*
 * Edits the forbidden-password list of a data source's settings, along with its case-sensitivity
 * flag and verification mode. The constructor copies the edit copy of the settings into the
 * widgets, the user edits a text view holding one password per line, and Save later copies the
 * widget state back into a settings object. Import replaces the text with a file's lines and
 * Export writes the current list to a file, both inside file-panel callbacks. Between load and
 * save the list lives only in the text buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
    public class ForbiddenPasswordsSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Index of the combo model column read for the value behind the active row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        // View

        // Password Settings Frame

        // Password Settings Frame - Forbidden Password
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

        public ForbiddenPasswordsSystemSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run first because it fills the readonly [Builder.Object] fields that
        /// Translate and LoadSettings then use.
        /// </summary>
        private ForbiddenPasswordsSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("ForbiddenPasswordsSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
        }

        private ForbiddenPasswordVerificationMode CurrentVerificationMode
        {
            get
            {
                if (this.cbVerificationMode.GetActiveIter(out TreeIter treeIter))
                {
                    return (ForbiddenPasswordVerificationMode)this.cbVerificationMode.Model.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
                }
                // Fallback when no row is active, so Save always gets a defined mode.
                return ForbiddenPasswordVerificationMode.Contains;
            }
        }

        // Interface

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // Forbidden Passoword
            dataSourceSettings.ForbiddenPasswords = GetForbiddenPasswords();
            dataSourceSettings.ForbiddenPasswordsCaseSensitive = this.chkCaseSensitive.Active;
            dataSourceSettings.ForbiddenPasswordsVerificationMode = this.CurrentVerificationMode;

            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var myDataSourceSettings = dataSource.GetEditDataSourceSettings();

            // Forbidden Password
            LoadForbiddenPassword(myDataSourceSettings);
            this.chkCaseSensitive.Active = myDataSourceSettings.ForbiddenPasswordsCaseSensitive;
            this.cbVerificationMode.PopulateLocalized<ForbiddenPasswordVerificationMode>(value => value == myDataSourceSettings.ForbiddenPasswordsVerificationMode);
        }

        /// <summary>
        /// Rebuilds the list one buffer line at a time, cutting from the start of line i to the
        /// start of line i + 1; for the last line i + 1 is past the end, where GTK yields the
        /// buffer's end. Newlines are stripped and empty lines dropped, so "a\n\nb\n" gives ["a",
        /// "b"]. Duplicates and surrounding spaces are kept.
        /// </summary>
        private string[] GetForbiddenPasswords()
        {
            var forbiddenPasswords = new List<string>();

            for (var i = 0; i < this.txtForbiddenPasswords.Buffer.LineCount; i++)
            {
                var start = this.txtForbiddenPasswords.Buffer.GetIterAtLine(i);
                var end = this.txtForbiddenPasswords.Buffer.GetIterAtLine(i + 1);
                var password = this.txtForbiddenPasswords.Buffer.GetText(start, end, false).Replace("\n", string.Empty);

                if (!string.IsNullOrEmpty(password))
                {
                    forbiddenPasswords.Add(password);
                }
            }

            return forbiddenPasswords.ToArray();
        }

        /// <summary>
        /// Joins the stored passwords with Environment.NewLine, and the empty check keeps a
        /// separator out of the front. It appends to whatever the buffer already holds.
        /// </summary>
        private void LoadForbiddenPassword(Daldevel.RemoteDesktopManager.Business.DataSourceSettings myDataSourceSettings)
        {
            foreach (string password in myDataSourceSettings.ForbiddenPasswords)
            {
                if (string.IsNullOrEmpty(this.txtForbiddenPasswords.Buffer.Text))
                {
                    this.txtForbiddenPasswords.Buffer.Text = password;
                }
                else
                {
                    this.txtForbiddenPasswords.Buffer.Text += Environment.NewLine + password;
                }
            }
        }

        // Events

        private void OnImport(object sender, EventArgs args)
        {
            // Reached through Autoconnect. Only the first chosen file is read, and a null or empty
            // selection leaves the text untouched.
            UIManager.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false, delegate (string[] filenames)
            {
                if (filenames.IsNullOrEmpty())
                {
                    return;
                }

                try
                {
                    // ReadAllLines reads the whole file before the loop, so a read failure leaves
                    // the view already cleared.
                    this.txtForbiddenPasswords.Buffer.Text = string.Empty;

                    foreach (var line in File.ReadAllLines(filenames[0]))
                    {
                        this.txtForbiddenPasswords.Buffer.Text += line + Environment.NewLine;
                    }

                    // Each line was appended with a trailing newline, so lines "a" and "b" build
                    // "a\nb\n" and end as "a\nb". The trim also removes whitespace at both ends of
                    // the whole text.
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
            // A null or empty path changes nothing. Export goes through GetForbiddenPasswords, so
            // blank lines are not written, and an existing file is overwritten.
            UIManager.ShowSavePanel(FilterConsts.PASSWORD_FILTER, null, delegate (string selectedFile)
            {
                if (string.IsNullOrEmpty(selectedFile))
                {
                    return;
                }

                try
                {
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
