/*
 * Lets the user edit a command-line connection in a GTK form. The constructor wraps builder-owned
 * widgets in PasswordEntry objects for the main password and for the five parameter default
 * values. It then hooks each parameter's type combo and generate button, and copies the
 * connection's values into the controls. SaveInConnection reads the controls back onto a
 * connection; for any other connection type it only clears the command line. Each parameter row is
 * driven by its type combo, which enables, masks or clears the row's default-value entry and shows
 * or hides its view and generate buttons. The On* handlers cover browsing, filling the process
 * name, previewing the expanded command and generating passwords.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Wrappers;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// The attribute ties this view to CommandLineConnectionTypeDescriptor. Everything below reads
    /// and writes the Connection passed to the base constructor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor))]
    public class CommandLineConnectionSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the column in each parameter-type model that holds the CmdParamDataType value.
        /// SaveInConnection and ChangeParamType both cast the value read from this column, so every
        /// store must keep the enum value at index 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region UI Controls

        [Builder.Object] private readonly Entry txtCommandLine;

        [Builder.Object] private readonly Entry txtArguments;
        [Builder.Object] private readonly Entry txtProcessName;
        [Builder.Object] private readonly SpinButton sbEmbeddedWaitTime;
        [Builder.Object] private readonly CheckButton chkChangeDefaultWorkingDirectory;
        [Builder.Object] private readonly Entry txtWorkingDirectory;
        [Builder.Object] private readonly Button butInitialDirectory;

        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtUserName;
        /// <summary>
        /// Not bound by the builder: the constructor builds it from the raw "txtPassword" object
        /// and its visibility button.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly Button butViewCommand;

        [Builder.Object] private readonly CheckButton chkPromptForParametersOnOpen;

        [Builder.Object] private readonly Entry txtCustomParamTitle1;
        [Builder.Object] private readonly ComboBox cbParamType1;
        [Builder.Object] private readonly ListStore storeParamType1;
        [Builder.Object] private readonly Button butViewParameter1;
        [Builder.Object] private readonly Button butGenerateSensitiveParameter1;

        [Builder.Object] private readonly Entry txtCustomParamTitle2;
        [Builder.Object] private readonly ComboBox cbParamType2;
        [Builder.Object] private readonly ListStore storeParamType2;
        [Builder.Object] private readonly Button butViewParameter2;
        [Builder.Object] private readonly Button butGenerateSensitiveParameter2;

        [Builder.Object] private readonly Entry txtCustomParamTitle3;
        [Builder.Object] private readonly ComboBox cbParamType3;
        [Builder.Object] private readonly ListStore storeParamType3;
        [Builder.Object] private readonly Button butViewParameter3;
        [Builder.Object] private readonly Button butGenerateSensitiveParameter3;

        [Builder.Object] private readonly Entry txtCustomParamTitle4;
        [Builder.Object] private readonly ComboBox cbParamType4;
        [Builder.Object] private readonly ListStore storeParamType4;
        [Builder.Object] private readonly Button butViewParameter4;
        [Builder.Object] private readonly Button butGenerateSensitiveParameter4;

        [Builder.Object] private readonly Entry txtCustomParamTitle5;
        [Builder.Object] private readonly ComboBox cbParamType5;
        [Builder.Object] private readonly ListStore storeParamType5;
        [Builder.Object] private readonly Button butViewParameter5;
        [Builder.Object] private readonly Button butGenerateSensitiveParameter5;

        /// <summary>
        /// One entry per custom parameter, each built in the constructor over its
        /// txtSensitiveParameterN object. Whether it masks its text depends on the row's selected
        /// data type, not on the field's type.
        /// </summary>
        private readonly PasswordEntry txtDefaultValueParam1;
        private readonly PasswordEntry txtDefaultValueParam2;
        private readonly PasswordEntry txtDefaultValueParam3;
        private readonly PasswordEntry txtDefaultValueParam4;
        private readonly PasswordEntry txtDefaultValueParam5;

        #endregion

        public CommandLineConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // TouchConnection is given the edited connection, as it is for the five parameter
            // entries below.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"))) { TouchConnection = this.Connection };
            // The strength widget is created against txtPassword, and no reference to it is kept.
            new PasswordStrengthEntry(this.Builder.GetRawOwnedObject("txtPasswordQuality"), this.txtPassword);

            // This dereferences butViewParameter1, so the [Builder.Object] fields must already be
            // filled when the constructor body runs.
            this.txtDefaultValueParam1 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter1"), new PasswordVisibilityButton(this.butViewParameter1.OwnedHandle)) { TouchConnection = this.Connection };
            this.txtDefaultValueParam2 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter2"), new PasswordVisibilityButton(this.butViewParameter2.OwnedHandle)) { TouchConnection = this.Connection };
            this.txtDefaultValueParam3 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter3"), new PasswordVisibilityButton(this.butViewParameter3.OwnedHandle)) { TouchConnection = this.Connection };
            this.txtDefaultValueParam4 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter4"), new PasswordVisibilityButton(this.butViewParameter4.OwnedHandle)) { TouchConnection = this.Connection };
            this.txtDefaultValueParam5 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter5"), new PasswordVisibilityButton(this.butViewParameter5.OwnedHandle)) { TouchConnection = this.Connection };

            // The Changed handlers are attached before LoadInControls. If filling a combo sets its
            // active item, the row's entry state and buttons are set up right away.
            this.cbParamType1.Changed += (_, _) => { ChangeParamType(this.cbParamType1, this.txtDefaultValueParam1, this.butViewParameter1, this.butGenerateSensitiveParameter1); };
            this.cbParamType2.Changed += (_, _) => { ChangeParamType(this.cbParamType2, this.txtDefaultValueParam2, this.butViewParameter2, this.butGenerateSensitiveParameter2); };
            this.cbParamType3.Changed += (_, _) => { ChangeParamType(this.cbParamType3, this.txtDefaultValueParam3, this.butViewParameter3, this.butGenerateSensitiveParameter3); };
            this.cbParamType4.Changed += (_, _) => { ChangeParamType(this.cbParamType4, this.txtDefaultValueParam4, this.butViewParameter4, this.butGenerateSensitiveParameter4); };
            this.cbParamType5.Changed += (_, _) => { ChangeParamType(this.cbParamType5, this.txtDefaultValueParam5, this.butViewParameter5, this.butGenerateSensitiveParameter5); };

            // Each generate button writes into its own row's default-value entry only.
            this.butGenerateSensitiveParameter1.Clicked += (_, _) => { GenerateParameterValue(this.txtDefaultValueParam1); };
            this.butGenerateSensitiveParameter2.Clicked += (_, _) => { GenerateParameterValue(this.txtDefaultValueParam2); };
            this.butGenerateSensitiveParameter3.Clicked += (_, _) => { GenerateParameterValue(this.txtDefaultValueParam3); };
            this.butGenerateSensitiveParameter4.Clicked += (_, _) => { GenerateParameterValue(this.txtDefaultValueParam4); };
            this.butGenerateSensitiveParameter5.Clicked += (_, _) => { GenerateParameterValue(this.txtDefaultValueParam5); };

            // Runs last, after every wrapper and handler exists, because it assigns Password on
            // the parameter entries and fills the combos.
            LoadInControls();
        }

        /// <summary>
        /// Uses the command-line file name without folder or extension, or null when the command
        /// line is empty. For example, a command line of "C:\tools\app.exe" gives "app".
        /// </summary>
        public override string DefaultName
        {
            get
            {
                string filename = GetFileName();
                return string.IsNullOrEmpty(filename) ? null : Path.GetFileNameWithoutExtension(filename);
            }
        }

        #region Methods

        /// <summary>
        /// Returns false only when adding a connection with an empty command line, after showing an
        /// error. Every other path returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // For other connection types, only CommandLine is cleared. The Cmd settings are left
            // as they are.
            if (connectionToSave.ConnectionType != ConnectionType.CommandLine)
            {
                connectionToSave.CommandLine = string.Empty;
                return true;
            }

            // This check runs only in Add mode, so an edited connection can be saved with an empty
            // command line.
            if (this.ConnectionEditMode == ConnectionEditMode.Add && string.IsNullOrEmpty(this.txtCommandLine.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty);
                return false;
            }

            connectionToSave.CommandLine = this.txtCommandLine.Text;

            connectionToSave.Cmd.Arguments = this.txtArguments.Text;
            connectionToSave.Cmd.ProcessName = this.txtProcessName.Text;
            // The checkbox means "change the default", so its value is stored inverted.
            // LoadInControls inverts it back.
            connectionToSave.Cmd.UseDefaultWorkingDirectory = !this.chkChangeDefaultWorkingDirectory.Active;
            
            // When the default directory is kept, an empty string is stored even if the hidden
            // text box still holds a path.
            if (!this.chkChangeDefaultWorkingDirectory.Active)
            {
                connectionToSave.CommandLineWorkingDirectory = String.Empty;
            }
            else
            {
                connectionToSave.CommandLineWorkingDirectory = this.txtWorkingDirectory.Text;
            }

            // ValueAsInt stores the spin button's value as an int.
            connectionToSave.Cmd.EmbeddedWaitTime = this.sbEmbeddedWaitTime.ValueAsInt;
            connectionToSave.Cmd.Host = this.txtHost.Text;
            connectionToSave.Cmd.UserName = this.txtUserName.Text;
            connectionToSave.Cmd.Domain = this.txtDomain.Text;
            connectionToSave.Cmd.Password = this.txtPassword.Password;
            connectionToSave.Cmd.PromptForParametersOnOpen = this.chkPromptForParametersOnOpen.Active;

            connectionToSave.Cmd.Parameter1Label = this.txtCustomParamTitle1.Text;
            // The default value is saved whatever the type. A None selection has already emptied
            // the entry in ChangeParamType.
            connectionToSave.Cmd.Parameter1DefaultValue = this.txtDefaultValueParam1.Password;
            // With no active combo item, Parameter1DataType keeps whatever value the connection
            // already had.
            if (this.cbParamType1.GetActiveIter(out TreeIter iter))
            {
                connectionToSave.Cmd.Parameter1DataType = (CmdParamDataType)this.storeParamType1.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            connectionToSave.Cmd.Parameter2Label = this.txtCustomParamTitle2.Text;
            connectionToSave.Cmd.Parameter2DefaultValue = this.txtDefaultValueParam2.Password;
            if (this.cbParamType2.GetActiveIter(out iter))
            {
                connectionToSave.Cmd.Parameter2DataType = (CmdParamDataType)this.storeParamType2.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            connectionToSave.Cmd.Parameter3Label = this.txtCustomParamTitle3.Text;
            connectionToSave.Cmd.Parameter3DefaultValue = this.txtDefaultValueParam3.Password;
            if (this.cbParamType3.GetActiveIter(out iter))
            {
                connectionToSave.Cmd.Parameter3DataType = (CmdParamDataType)this.storeParamType3.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            connectionToSave.Cmd.Parameter4Label = this.txtCustomParamTitle4.Text;
            connectionToSave.Cmd.Parameter4DefaultValue = this.txtDefaultValueParam4.Password;
            if (this.cbParamType4.GetActiveIter(out iter))
            {
                connectionToSave.Cmd.Parameter4DataType = (CmdParamDataType)this.storeParamType4.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            connectionToSave.Cmd.Parameter5Label = this.txtCustomParamTitle5.Text;
            connectionToSave.Cmd.Parameter5DefaultValue = this.txtDefaultValueParam5.Password;
            if (this.cbParamType5.GetActiveIter(out iter))
            {
                connectionToSave.Cmd.Parameter5DataType = (CmdParamDataType)this.storeParamType5.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return true;
        }

        /// <summary>
        /// Fills the controls from this.Connection. The order inside each parameter block matters:
        /// the combo is filled before the default value is assigned.
        /// </summary>
        private void LoadInControls()
        {
            this.txtCommandLine.Text = this.Connection.CommandLine;
            this.txtArguments.Text = this.Connection.Cmd.Arguments;
            this.txtProcessName.Text = this.Connection.Cmd.ProcessName;
            this.chkChangeDefaultWorkingDirectory.Active = !this.Connection.Cmd.UseDefaultWorkingDirectory;
            // The working directory text is loaded even when the checkbox is off. Only its
            // visibility depends on the checkbox.
            this.txtWorkingDirectory.Text = this.Connection.CommandLineWorkingDirectory;
            this.sbEmbeddedWaitTime.Value = this.Connection.Cmd.EmbeddedWaitTime;
            this.txtHost.Text = this.Connection.Cmd.Host;
            this.txtUserName.Text = this.Connection.Cmd.UserName;
            this.txtDomain.Text = this.Connection.Cmd.Domain;
            this.txtPassword.Password = this.Connection.Cmd.Password;
            this.chkPromptForParametersOnOpen.Active = this.Connection.Cmd.PromptForParametersOnOpen;

            // When the data source's ForceSecureFieldsWhenAvailable is set, this holds
            // CmdParamDataType.Text; otherwise it is empty. It is passed unchanged to all five
            // PopulateLocalized calls.
            CmdParamDataType[] forceSecureFields = DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable ? new[] { CmdParamDataType.Text } : Array.Empty<CmdParamDataType>();

            this.txtCustomParamTitle1.Text = this.Connection.Cmd.Parameter1Label;
            // The predicate picks the item whose value equals the saved data type for this
            // parameter.
            WidgetUtils.PopulateLocalized<CmdParamDataType>(cbParamType1, dataType => dataType == this.Connection.Cmd.Parameter1DataType, forceSecureFields);
            // This is assigned after the combo is filled, so a clear triggered by a None selection
            // while filling does not wipe the loaded value.
            this.txtDefaultValueParam1.Password = this.Connection.Cmd.Parameter1DefaultValue;

            this.txtCustomParamTitle2.Text = this.Connection.Cmd.Parameter2Label;
            WidgetUtils.PopulateLocalized<CmdParamDataType>(cbParamType2, dataType => dataType == this.Connection.Cmd.Parameter2DataType, forceSecureFields);
            this.txtDefaultValueParam2.Password = this.Connection.Cmd.Parameter2DefaultValue;

            this.txtCustomParamTitle3.Text = this.Connection.Cmd.Parameter3Label;
            WidgetUtils.PopulateLocalized<CmdParamDataType>(cbParamType3, dataType => dataType == this.Connection.Cmd.Parameter3DataType, forceSecureFields);
            this.txtDefaultValueParam3.Password = this.Connection.Cmd.Parameter3DefaultValue;

            this.txtCustomParamTitle4.Text = this.Connection.Cmd.Parameter4Label;
            WidgetUtils.PopulateLocalized<CmdParamDataType>(cbParamType4, dataType => dataType == this.Connection.Cmd.Parameter4DataType, forceSecureFields);
            this.txtDefaultValueParam4.Password = this.Connection.Cmd.Parameter4DefaultValue;

            this.txtCustomParamTitle5.Text = this.Connection.Cmd.Parameter5Label;
            WidgetUtils.PopulateLocalized<CmdParamDataType>(cbParamType5, dataType => dataType == this.Connection.Cmd.Parameter5DataType, forceSecureFields);
            this.txtDefaultValueParam5.Password = this.Connection.Cmd.Parameter5DefaultValue;
        }
        
        /// <summary>
        /// Returns an empty string when the command line is empty. Otherwise it returns the
        /// absolute path from Path.GetFullPath. A relative entry such as "app.exe" is resolved
        /// against the process's current directory.
        /// </summary>
        private string GetFileName()
        {
            if (string.IsNullOrEmpty(this.txtCommandLine.Text))
            {
                return string.Empty;
            }

            string filename = Path.GetFullPath(this.txtCommandLine.Text);
            // Any result that is whitespace only is also turned into an empty string, so
            // DefaultName maps it to null.
            return string.IsNullOrWhiteSpace(filename)
                ? string.Empty
                : filename;
        }

        /// <summary>
        /// Shows the password generator and copies its result into the given entry. A null or empty
        /// result, such as a cancelled dialog, leaves the entry unchanged.
        /// </summary>
        private static void GenerateParameterValue(PasswordEntry entry)
        {
            string password = UIManager.ShowPasswordGenerator();
            if (string.IsNullOrEmpty(password)) return;

            entry.Password = password;
        }

        /// <summary>
        /// Shared by all five rows. The sender is the row's combo, and the other arguments are that
        /// row's entry and buttons.
        /// </summary>
        private static void ChangeParamType(object sender, PasswordEntry txtDefaultValueParam, Button butViewParameter, Button butGenerateSensitiveParameter)
        {
            if (sender is not ComboBox ctrl) return;
            // If the combo has no active item, nothing in the row changes.
            if (ctrl.GetActiveIter(out TreeIter iter) is false) return;

            // Reads through ctrl.Model rather than a named store, so one method serves every row.
            CmdParamDataType selectedDataType = (CmdParamDataType)ctrl.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            // None disables the default-value entry. Any other type enables it.
            txtDefaultValueParam.Sensitive = selectedDataType != CmdParamDataType.None;
            // Every type except Password shows its text in clear. Password stays masked unless the
            // user reveals it.
            txtDefaultValueParam.ForceReveal(selectedDataType != CmdParamDataType.Password);

            // The view and generate buttons appear only for Password and are hidden for every
            // other type.
            butViewParameter.Visible = butGenerateSensitiveParameter.Visible = selectedDataType == CmdParamDataType.Password;

            // Emptying the entry for None means SaveInConnection stores an empty default value for
            // that parameter.
            if (selectedDataType == CmdParamDataType.None)
            {
                txtDefaultValueParam.Password = string.Empty;
            }
        }

        #region Events

        /// <summary>
        /// Opens a folder picker that starts in the directory of the current text. An empty or null
        /// selection keeps the existing value.
        /// </summary>
        private void OnBrowseDefaultWorkingDirectory(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(filename =>
            {
                if (string.IsNullOrEmpty(filename)) return;

                this.txtWorkingDirectory.Text = filename;
            }, FileUtils.GetDirectoryName(txtWorkingDirectory.Text));
        }

        /// <summary>
        /// Opens a file picker with the all-files filter, starting in the directory of the current
        /// command line. Only the first returned file name is used, and a null or empty result
        /// changes nothing.
        /// </summary>
        private void OnBrowseCommandLine(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames)) return;

                this.txtCommandLine.Text = filenames[0];
            }, FileUtils.GetDirectoryName(txtCommandLine.Text));
        }

        /// <summary>
        /// DefaultName is null for an empty command line, so the process name becomes an empty
        /// string.
        /// </summary>
        private void OnSetDefaultProcessName(object sender, EventArgs args)
        {
            this.txtProcessName.Text = this.DefaultName ?? string.Empty;
        }

        private void OnViewCommand(object sender, EventArgs args)
        {
            // The base command comes from the connection's saved CommandLine and Cmd.Arguments,
            // not from the text boxes, while the five parameter values come from the current
            // entries. Arguments are joined with one space only when they contain non-whitespace:
            // "app.exe" and "-v" give "app.exe -v".
            string commandLine = CommandLineConnector.GetNewCommandLineWithCustomParameters(string.IsNullOrWhiteSpace(this.Connection.Cmd.Arguments) ? this.Connection.CommandLine : this.Connection.CommandLine + " " + this.Connection.Cmd.Arguments, this.txtDefaultValueParam1.Password, this.txtDefaultValueParam2.Password, this.txtDefaultValueParam3.Password, this.txtDefaultValueParam4.Password, this.txtDefaultValueParam5.Password);
            // Nothing is shown when the connector returns null or an empty string.
            if (!string.IsNullOrEmpty(commandLine))
            {
                Daldevel.RemoteDesktopManager.Managers.UIManager.ShowMessage(commandLine);
            }
        }

        /// <summary>
        /// When a parameter title loses focus while empty, it is refilled with a default label.
        /// Non-entry senders and non-empty titles are left alone.
        /// </summary>
        private void OnParamTitleEditingDone(object sender, FocusOutEventArgs args)
        {
            if (sender is not Gtk.Entry entry)
                return;

            if (!string.IsNullOrEmpty(entry.Text))
                return;

            // The suffix is the last character of the entry's Name, so a Name ending in "3" gives
            // "Parameter #3".
            entry.Text = "Parameter #" + entry.Name.Substring(entry.Name.Length - 1);
        }

        /// <summary>
        /// Shows or hides both the working-directory box and its browse button together with the
        /// checkbox. This has no effect on the saved values.
        /// </summary>
        private void OnChangeDefaultWorkingDirectoryToggle(object sender, EventArgs args)
        {
            this.txtWorkingDirectory.Visible = this.butInitialDirectory.Visible = this.chkChangeDefaultWorkingDirectory.Active;
        }

        /// <summary>
        /// Does the same as GenerateParameterValue but for the connection's main password. An empty
        /// result keeps the current password.
        /// </summary>
        private void OnPasswordGenerator(object sender, EventArgs e)
        {
            string password = Daldevel.RemoteDesktopManager.Managers.UIManager.ShowPasswordGenerator();
            if (!string.IsNullOrEmpty(password))
                this.txtPassword.Password = password;
        }
        
        #endregion

        #endregion
    }
}
