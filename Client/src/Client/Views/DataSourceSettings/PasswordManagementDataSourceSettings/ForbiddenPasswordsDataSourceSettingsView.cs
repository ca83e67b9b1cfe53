/*
 * Shows the data source's forbidden-password settings in a Gtk form: a multi-line text box with
 * one password per line, a case-sensitivity check box and a verification-mode combo box. The
 * constructor wires the builder widgets and fills them from the settings being edited, and Save
 * copies the form back into a settings object. Import replaces the text box contents with the
 * lines of a chosen file. Export writes the same cleaned list that Save stores, so blank lines are
 * dropped in both.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Utils;
using Builder = Gtk.Builder;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    public class ForbiddenPasswordsDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        /// <summary>
        /// Column of the combo box model that holds the enum value; a different column would not
        /// hold it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Gtk.CheckButton chkCaseSensitive;
        [Builder.Object] private readonly Gtk.ComboBox cbVerificationMode;
        [Builder.Object] private readonly Gtk.TextView txtForbiddenPasswords;
        [Builder.Object] private readonly Gtk.Button butImport;
        [Builder.Object] private readonly Gtk.Button butExport;

        public ForbiddenPasswordsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSourceSettings/PasswordManagementDataSourceSettings/ForbiddenPasswordsDataSourceSettingsView.cs"))
        {

        }

        private ForbiddenPasswordsDataSourceSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect must run before LoadSettings, because it binds the Builder.Object fields
            // that LoadSettings writes to.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            LoadSettings(dataSource);
        }

        private ForbiddenPasswordVerificationMode CurrentVerificationMode
        {
            get
            {
                // When no row is active, the mode falls back to Exact, so Save still stores a
                // defined value.
                if (cbVerificationMode.GetActiveIter(out var iter))
                    return (ForbiddenPasswordVerificationMode)cbVerificationMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return ForbiddenPasswordVerificationMode.Exact;
            }
        }

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.ForbiddenPasswords = GetForbiddenPasswords();
            dataSourceSettings.ForbiddenPasswordsCaseSensitive = chkCaseSensitive.Active;
            dataSourceSettings.ForbiddenPasswordsVerificationMode = CurrentVerificationMode;

            // Every field comes straight from a widget and nothing is checked, so Save never
            // reports failure.
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var dataSourceSettings = dataSource.GetEditDataSourceSettings();
            LoadForbiddenPassword(dataSourceSettings);
            chkCaseSensitive.Active = dataSourceSettings.ForbiddenPasswordsCaseSensitive;

            // The predicate matches the stored mode, so PopulateLocalized can pick the combo row
            // for the saved setting.
            cbVerificationMode.PopulateLocalized<ForbiddenPasswordVerificationMode>(value => value == dataSourceSettings.ForbiddenPasswordsVerificationMode);
        }

        private string[] GetForbiddenPasswords()
        {
            var ForbiddenPasswords = new List<string>();
            // Each line runs from the start of line i to the start of line i + 1, and the newline
            // is then removed. For example, "abc\n\nxyz" gives ["abc", "xyz"]. Lines that hold
            // only spaces are not empty, so they are kept.
            for (int i = 0; i < txtForbiddenPasswords.Buffer.LineCount; i++)
            {
                Gtk.TextIter start = txtForbiddenPasswords.Buffer.GetIterAtLine(i);
                Gtk.TextIter end = txtForbiddenPasswords.Buffer.GetIterAtLine(i + 1);
                string s = txtForbiddenPasswords.Buffer.GetText(start, end, false).Replace("\n", string.Empty);
                if (!string.IsNullOrEmpty(s))
                {
                    ForbiddenPasswords.Add(s);
                }
            }
            return ForbiddenPasswords.ToArray();
        }

        private void LoadForbiddenPassword(Daldevel.RemoteDesktopManager.Business.DataSourceSettings myDataSourceSettings)
        {
            // The first password sets the text and each later one is added after a newline. An
            // empty entry read while the buffer is still empty leaves the buffer empty, so leading
            // empty entries disappear.
            foreach (var pw in myDataSourceSettings.ForbiddenPasswords)
            {
                if (string.IsNullOrEmpty(txtForbiddenPasswords.Buffer.Text))
                {
                    txtForbiddenPasswords.Buffer.Text = pw;
                }
                else
                {
                    txtForbiddenPasswords.Buffer.Text += Environment.NewLine + pw;
                }
            }
        }

        private void OnImport(object sender, EventArgs args)
        {
            // Only files whose extension is in PASSWORD_FILTER are offered. The same patterns are
            // used by export.
            var exts = FilterConsts.PASSWORD_FILTER.ToArray();

            var dialog = new Gtk.FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), Gtk.FileChooserAction.Open,
                UIResources.lblCancel, Gtk.ResponseType.Cancel, UIResources.lblOpen, Gtk.ResponseType.Accept)
            {
                Filter = new Gtk.FileFilter()
            };
            dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            Array.ForEach(exts, ext => dialog.Filter.AddPattern("*." + ext));

            if (dialog.Run() == (int)Gtk.ResponseType.Accept)
            {
                try
                {
                    // The file is read in full before the buffer is cleared, so a read error
                    // leaves the current list unchanged.
                    var lines = File.ReadAllLines(dialog.File.Path).ToList();

                    txtForbiddenPasswords.Buffer.Text = string.Empty;
                    foreach (var pw in lines)
                    {
                        if (string.IsNullOrEmpty(txtForbiddenPasswords.Buffer.Text))
                        {
                            txtForbiddenPasswords.Buffer.Text = pw;
                        }
                        else
                        {
                            txtForbiddenPasswords.Buffer.Text += Environment.NewLine + pw;
                        }
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e);
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + Environment.NewLine + e.Message);
                }
            }
            // The dialog is destroyed on every path: accept, cancel, or after an error has been
            // reported.
            dialog.Destroy();
        }

        private void OnExport(object sender, EventArgs args)
        {
            var exts = FilterConsts.PASSWORD_FILTER.ToArray();

            var dialog = new Gtk.FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), Gtk.FileChooserAction.Save,
                UIResources.lblCancel, Gtk.ResponseType.Cancel, UIResources.lblSave, Gtk.ResponseType.Accept)
            {
                Filter = new Gtk.FileFilter()
            };
            dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            Array.ForEach(exts, ext => dialog.Filter.AddPattern("*." + ext));

            // Accept with no file name does nothing.
            if (dialog.Run() == (int)Gtk.ResponseType.Accept && !string.IsNullOrEmpty(dialog.Filename))
            {
                string path = dialog.File.Path;

                // A path that does not end in .txt or .pwd, in any letter case, gets .pwd added.
                // For example, "list" becomes "list.pwd", while "LIST.TXT" is kept as it is.
                if (!path.EndsWith(".txt", true, null) && !path.EndsWith(".pwd", true, null)) { path += ".pwd"; }

                // As with the import, an I/O error is logged and shown to the user, and the dialog
                // is still destroyed below.
                try
                {
                    File.WriteAllLines(path, GetForbiddenPasswords());
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e);
                    UIManager.ShowErrorMessage(e.Message);
                }
            }

            dialog.Destroy();
        }
    }
}
