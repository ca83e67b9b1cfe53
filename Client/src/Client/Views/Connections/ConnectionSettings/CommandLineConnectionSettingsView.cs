/*
 * Edits the settings of a command-line connection in a Gtk form. The constructor wraps the
 * password-style entries, wires the five custom-parameter rows and then copies the connection's
 * values into the controls. SaveInConnection copies the controls back into a Connection and
 * rejects an empty command line in Add mode. Each parameter row's type combo goes through
 * ChangeParamType, which decides whether that row's default-value entry is editable, masked or
 * cleared. DefaultName derives a name from the command line's file name and fills the process name
 * on request, while the remaining handlers browse for paths, generate values and preview the final
 * command.
 */
using System;
using System.IO;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings editor chosen for CommandLineConnectionTypeDescriptor; every control except the
/// PasswordEntry wrappers is bound from the builder by field name.
/// </summary>
[EditorForTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor))]
public class CommandLineConnectionSettingsView : BaseConnectionSettingsView
{
    /// <summary>
    /// Column of each parameter-type store that holds the CmdParamDataType; SaveInConnection and
    /// ChangeParamType both cast this column, so it must match the store layout.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtCommandLine;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtArguments;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtProcessName;
    [Gtk.Builder.Object]
    private readonly Gtk.SpinButton sbEmbeddedWaitTime;
    [Gtk.Builder.Object]
    private readonly Gtk.CheckButton chkChangeDefaultWorkingDirectory;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtWorkingDirectory;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butInitialDirectory;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtHost;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtDomain;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtUserName;
    /// <summary>
    /// Not builder-bound: the constructor builds it from the raw "txtPassword" object and its
    /// visibility button.
    /// </summary>
    private readonly PasswordEntry txtPassword;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butViewCommand;
    [Gtk.Builder.Object]
    private readonly Gtk.CheckButton chkPromptForParametersOnOpen;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtCustomParamTitle1;
    [Gtk.Builder.Object]
    private readonly Gtk.ComboBox cbParamType1;
    [Gtk.Builder.Object]
    private readonly Gtk.ListStore storeParamType1;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butViewParameter1;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butGenerateSensitiveParameter1;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtCustomParamTitle2;
    [Gtk.Builder.Object]
    private readonly Gtk.ComboBox cbParamType2;
    [Gtk.Builder.Object]
    private readonly Gtk.ListStore storeParamType2;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butViewParameter2;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butGenerateSensitiveParameter2;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtCustomParamTitle3;
    [Gtk.Builder.Object]
    private readonly Gtk.ComboBox cbParamType3;
    [Gtk.Builder.Object]
    private readonly Gtk.ListStore storeParamType3;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butViewParameter3;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butGenerateSensitiveParameter3;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtCustomParamTitle4;
    [Gtk.Builder.Object]
    private readonly Gtk.ComboBox cbParamType4;
    [Gtk.Builder.Object]
    private readonly Gtk.ListStore storeParamType4;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butViewParameter4;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butGenerateSensitiveParameter4;
    [Gtk.Builder.Object]
    private readonly Gtk.Entry txtCustomParamTitle5;
    [Gtk.Builder.Object]
    private readonly Gtk.ComboBox cbParamType5;
    [Gtk.Builder.Object]
    private readonly Gtk.ListStore storeParamType5;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butViewParameter5;
    [Gtk.Builder.Object]
    private readonly Gtk.Button butGenerateSensitiveParameter5;
    [Gtk.Builder.Object]
    private readonly PasswordStrength txtPasswordQuality;
    /// <summary>
    /// The five default-value entries are PasswordEntry wrappers so a Sensitive parameter can be
    /// masked and revealed like a password.
    /// </summary>
    private readonly PasswordEntry txtDefaultValueParam1;
    private readonly PasswordEntry txtDefaultValueParam2;
    private readonly PasswordEntry txtDefaultValueParam3;
    private readonly PasswordEntry txtDefaultValueParam4;
    private readonly PasswordEntry txtDefaultValueParam5;

    public CommandLineConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        // TouchConnection is set on every wrapper created here, tying each entry to the connection
        // being edited.
        this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"))) { TouchConnection = this.Connection };
        // The strength indicator follows this entry, so it must be assigned after txtPassword
        // exists.
        this.txtPasswordQuality.PasswordEntry = this.txtPassword;

        // Each row pairs its sensitive-value entry with that row's own view button; these must
        // exist before the handlers below and LoadInControls use them.
        this.txtDefaultValueParam1 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter1"), new PasswordVisibilityButton(this.butViewParameter1.OwnedHandle)) { TouchConnection = this.Connection };
        this.txtDefaultValueParam2 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter2"), new PasswordVisibilityButton(this.butViewParameter2.OwnedHandle)) { TouchConnection = this.Connection };
        this.txtDefaultValueParam3 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter3"), new PasswordVisibilityButton(this.butViewParameter3.OwnedHandle)) { TouchConnection = this.Connection };
        this.txtDefaultValueParam4 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter4"), new PasswordVisibilityButton(this.butViewParameter4.OwnedHandle)) { TouchConnection = this.Connection };
        this.txtDefaultValueParam5 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtSensitiveParameter5"), new PasswordVisibilityButton(this.butViewParameter5.OwnedHandle)) { TouchConnection = this.Connection };

        // One static handler serves all five combos; each lambda passes only its own row's entry
        // and buttons, so rows never affect each other.
        this.cbParamType1.Changed += (sender, _) => ChangeParamType(sender, this.txtDefaultValueParam1, this.butViewParameter1, this.butGenerateSensitiveParameter1);
        this.cbParamType2.Changed += (sender, _) => ChangeParamType(sender, this.txtDefaultValueParam2, this.butViewParameter2, this.butGenerateSensitiveParameter2);
        this.cbParamType3.Changed += (sender, _) => ChangeParamType(sender, this.txtDefaultValueParam3, this.butViewParameter3, this.butGenerateSensitiveParameter3);
        this.cbParamType4.Changed += (sender, _) => ChangeParamType(sender, this.txtDefaultValueParam4, this.butViewParameter4, this.butGenerateSensitiveParameter4);
        this.cbParamType5.Changed += (sender, _) => ChangeParamType(sender, this.txtDefaultValueParam5, this.butViewParameter5, this.butGenerateSensitiveParameter5);

        // Generated values go straight into the row's entry and replace what was there.
        this.butGenerateSensitiveParameter1.Clicked += (_, _) => this.GenerateParameterValue(this.txtDefaultValueParam1);
        this.butGenerateSensitiveParameter2.Clicked += (_, _) => this.GenerateParameterValue(this.txtDefaultValueParam2);
        this.butGenerateSensitiveParameter3.Clicked += (_, _) => this.GenerateParameterValue(this.txtDefaultValueParam3);
        this.butGenerateSensitiveParameter4.Clicked += (_, _) => this.GenerateParameterValue(this.txtDefaultValueParam4);
        this.butGenerateSensitiveParameter5.Clicked += (_, _) => this.GenerateParameterValue(this.txtDefaultValueParam5);

        // Runs last because it writes into the wrapped entries created above.
        this.LoadInControls();
    }

    /// <summary>
    /// Returns false only when adding a connection whose command line is empty; every other path
    /// returns true.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        // A connection of another type only has CommandLine cleared; its Cmd settings are left
        // untouched.
        if (connectionToSave.ConnectionType != ConnectionType.CommandLine)
        {
            connectionToSave.CommandLine = string.Empty;

            return true;
        }

        // The emptiness check applies only in Add mode, so while editing, an empty command line is
        // saved as is.
        if (this.ConnectionEditMode == ConnectionEditMode.Add && string.IsNullOrEmpty(this.txtCommandLine.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty, null, null, false);
            return false;
        }

        connectionToSave.CommandLine = this.txtCommandLine.Text;
        connectionToSave.Cmd.Arguments = this.txtArguments.Text;
        connectionToSave.Cmd.ProcessName = this.txtProcessName.Text;

        // The checkbox means "change the default", so the stored flag is its inverse;
        // LoadInControls applies the same inversion.
        connectionToSave.Cmd.UseDefaultWorkingDirectory = !this.chkChangeDefaultWorkingDirectory.Active;

        // The typed directory is kept only while the checkbox is on, so text left in the hidden
        // field is not saved.
        if (!this.chkChangeDefaultWorkingDirectory.Active)
        {
            connectionToSave.CommandLineWorkingDirectory = string.Empty;
        }
        else
        {
            connectionToSave.CommandLineWorkingDirectory = this.txtWorkingDirectory.Text;
        }

        // The spin button's value is stored as an int.
        connectionToSave.Cmd.EmbeddedWaitTime = this.sbEmbeddedWaitTime.ValueAsInt;
        connectionToSave.Cmd.Host = this.txtHost.Text;

        connectionToSave.Cmd.UserName = this.txtUserName.Text;
        connectionToSave.Cmd.Domain = this.txtDomain.Text;
        connectionToSave.Cmd.Password = this.txtPassword.Password;
        connectionToSave.Cmd.PromptForParametersOnOpen = chkPromptForParametersOnOpen.Active;
        connectionToSave.Cmd.Parameter1Label = txtCustomParamTitle1.Text;
        connectionToSave.Cmd.Parameter1DefaultValue = this.txtDefaultValueParam1.Password;

        //Custom Parameter #1
        if (this.cbParamType1.GetActiveIter(out Gtk.TreeIter iter1))
        {
            // When no row is active, the previously stored data type on connectionToSave stays
            // unchanged; the same holds for parameters 2 to 5.
            connectionToSave.Cmd.Parameter1DataType = (CmdParamDataType)this.storeParamType1.GetValue(iter1, COMBOBOX_COLUMN_VALUE);
        }

        //Custom Parameter #2
        connectionToSave.Cmd.Parameter2Label = txtCustomParamTitle2.Text;
        connectionToSave.Cmd.Parameter2DefaultValue = this.txtDefaultValueParam2.Password;
        if (this.cbParamType2.GetActiveIter(out Gtk.TreeIter iter2))
        {
            connectionToSave.Cmd.Parameter2DataType = (CmdParamDataType)this.storeParamType2.GetValue(iter2, COMBOBOX_COLUMN_VALUE);
        }

        //Custom Parameter #3
        connectionToSave.Cmd.Parameter3Label = txtCustomParamTitle3.Text;
        connectionToSave.Cmd.Parameter3DefaultValue = this.txtDefaultValueParam3.Password;
        if (this.cbParamType3.GetActiveIter(out Gtk.TreeIter iter3))
        {
            connectionToSave.Cmd.Parameter3DataType = (CmdParamDataType)this.storeParamType3.GetValue(iter3, COMBOBOX_COLUMN_VALUE);
        }

        //Custom Parameter #4
        connectionToSave.Cmd.Parameter4Label = txtCustomParamTitle4.Text;
        connectionToSave.Cmd.Parameter4DefaultValue = this.txtDefaultValueParam4.Password;
        if (this.cbParamType4.GetActiveIter(out Gtk.TreeIter iter4))
        {
            connectionToSave.Cmd.Parameter4DataType = (CmdParamDataType)this.storeParamType4.GetValue(iter4, COMBOBOX_COLUMN_VALUE);
        }

        //Custom Parameter #5
        connectionToSave.Cmd.Parameter5Label = txtCustomParamTitle5.Text;
        connectionToSave.Cmd.Parameter5DefaultValue = this.txtDefaultValueParam5.Password;
        if (this.cbParamType5.GetActiveIter(out Gtk.TreeIter iter5))
        {
            connectionToSave.Cmd.Parameter5DataType = (CmdParamDataType)this.storeParamType5.GetValue(iter5, COMBOBOX_COLUMN_VALUE);
        }

        return true;
    }

    /// <summary>
    /// Derived from the command line, for example "/usr/bin/ssh" gives "ssh" and "tool.sh" gives
    /// "tool"; it is null when the field is empty.
    /// </summary>
    public override string DefaultName
    {
        get
        {
            string filename = this.GetFilename();

            // Null rather than an empty string lets callers such as OnSetDefaultProcessName supply
            // their own fallback.
            return string.IsNullOrEmpty(filename) ? null : System.IO.Path.GetFileNameWithoutExtension(filename);
        }
    }

    /// <summary>
    /// Inverse of SaveInConnection: reads from this.Connection, while saving writes to whatever
    /// connection it is given.
    /// </summary>
    private void LoadInControls()
    {
        txtCommandLine.Text = Connection.CommandLine;
        txtArguments.Text = Connection.Cmd.Arguments;
        txtProcessName.Text = Connection.Cmd.ProcessName;
        chkChangeDefaultWorkingDirectory.Active = !Connection.Cmd.UseDefaultWorkingDirectory;
        txtWorkingDirectory.Text = Connection.CommandLineWorkingDirectory;
        sbEmbeddedWaitTime.Value = Connection.Cmd.EmbeddedWaitTime;
        txtHost.Text = Connection.Cmd.Host;
        txtUserName.Text = Connection.Cmd.UserName;
        txtDomain.Text = Connection.Cmd.Domain;
        txtPassword.Password = Connection.Cmd.Password;

        chkPromptForParametersOnOpen.Active = Connection.Cmd.PromptForParametersOnOpen;
        CmdParamDataType[] allowedValues;

        // The same allowedValues array is passed to all five combos: a single Text entry when the
        // data source sets ForceSecureFieldsWhenAvailable, otherwise empty.
        if (DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable)
        {
            allowedValues = [CmdParamDataType.Text];
        }
        else
        {
            allowedValues = [];
        }

        //Custom Parameter #1
        txtCustomParamTitle1.Text = Connection.Cmd.Parameter1Label;
        // The predicate selects the row whose value equals the stored data type.
        cbParamType1.PopulateLocalized<CmdParamDataType>(value => value == Connection.Cmd.Parameter1DataType, allowedValues, null);
        txtDefaultValueParam1.Password = Connection.Cmd.Parameter1DefaultValue;

        //Custom Parameter #2
        txtCustomParamTitle2.Text = Connection.Cmd.Parameter2Label;
        cbParamType2.PopulateLocalized<CmdParamDataType>(value => value == Connection.Cmd.Parameter2DataType, allowedValues, null);
        txtDefaultValueParam2.Password = Connection.Cmd.Parameter2DefaultValue;
        //Custom Parameter #3
        txtCustomParamTitle3.Text = Connection.Cmd.Parameter3Label;
        cbParamType3.PopulateLocalized<CmdParamDataType>(value => value == Connection.Cmd.Parameter3DataType, allowedValues, null);
        txtDefaultValueParam3.Password = Connection.Cmd.Parameter3DefaultValue;
        //Custom Parameter #4
        txtCustomParamTitle4.Text = Connection.Cmd.Parameter4Label;
        cbParamType4.PopulateLocalized<CmdParamDataType>(value => value == Connection.Cmd.Parameter4DataType, allowedValues, null);
        txtDefaultValueParam4.Password = Connection.Cmd.Parameter4DefaultValue;
        //Custom Parameter #5
        txtCustomParamTitle5.Text = Connection.Cmd.Parameter5Label;
        cbParamType5.PopulateLocalized<CmdParamDataType>(value => value == Connection.Cmd.Parameter5DataType, allowedValues, null);
        txtDefaultValueParam5.Password = Connection.Cmd.Parameter5DefaultValue;
    }

    /// <summary>
    /// Relative text is resolved against the process's current directory by GetFullPath; text it
    /// cannot parse as a path makes it throw, and the exception reaches the caller.
    /// </summary>
    private string GetFilename()
    {
        if (string.IsNullOrEmpty(this.txtCommandLine.Text))
        {
            return string.Empty;
        }

        string result = System.IO.Path.GetFullPath(this.txtCommandLine.Text);

        // Both empty-result paths return string.Empty, which DefaultName turns into null.
        if (String.IsNullOrWhiteSpace(result))
        {
            return string.Empty;
        }

        return result;
    }

    /// <summary>
    /// Uses the generator without a complexity rule; a cancelled or empty result leaves the current
    /// value in place.
    /// </summary>
    private void GenerateParameterValue(PasswordEntry input)
    {
        string password = UIManager.ShowPasswordGenerator(this.Engine, true, null);
        if (String.IsNullOrEmpty(password))
        {
            return;
        }

        input.Password = password;
    }

    /// <summary>
    /// Outcomes by type: Prompt disables the entry, reveals it, hides both buttons and clears the
    /// value; Sensitive enables it, masks it and shows the buttons; any other type enables it,
    /// reveals it and hides the buttons.
    /// </summary>
    private static void ChangeParamType(object sender, PasswordEntry txtDefaultValueParam, Gtk.Button butViewParameter, Gtk.Button butGenerateSensitiveParameter)
    {
        // Ignores senders that are not combos and combos with no active row.
        if (sender is not Gtk.ComboBox cb)
        {
            return;
        }

        if (!cb.GetActiveIter(out Gtk.TreeIter iter))
        {
            return;
        }

        // Reads from cb.Model rather than a named store, so one method works for every row.
        var type = (CmdParamDataType)cb.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

        txtDefaultValueParam.Sensitive = type != CmdParamDataType.Prompt;
        txtDefaultValueParam.ForceReveal(type != CmdParamDataType.Sensitive);

        butViewParameter.Visible = butGenerateSensitiveParameter.Visible = type == CmdParamDataType.Sensitive;

        if (type == CmdParamDataType.Prompt)
        {
            // Clearing means a Prompt parameter never keeps a default value, which
            // SaveInConnection would otherwise store.
            txtDefaultValueParam.Password = string.Empty;
        }
    }

    /// <summary>
    /// The folder dialog starts in the directory part of the current text, and an empty selection
    /// keeps the field as is.
    /// </summary>
    private void OnBrowseDefaultWorkingDirectory(object sender, EventArgs args)
    {
        UIManager.ShowSelectFolder(filename =>
        {
            if (String.IsNullOrEmpty(filename))
            {
                return;
            }

            this.txtWorkingDirectory.Text = filename;
        }, FileUtils.GetDirectoryName(this.txtWorkingDirectory.Text));
    }

    /// <summary>
    /// Only the first selected file is used, and an empty or null selection changes nothing.
    /// </summary>
    private void OnBrowseCommandLine(object sender, EventArgs args)
    {
        UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
        {
            if (ArrayUtils.IsNullOrEmpty(filenames))
            {
                return;
            }

            this.txtCommandLine.Text = filenames[0];
        }, FileUtils.GetDirectoryName(this.txtCommandLine.Text));
    }

    /// <summary>
    /// Falls back to an empty string when DefaultName is null, for example when the command line is
    /// empty.
    /// </summary>
    private void OnSetDefaultProcessName(object sender, EventArgs args)
    {
        this.txtProcessName.Text = this.DefaultName ?? string.Empty;
    }

    /// <summary>
    /// Previews the command from the connection's saved CommandLine and Arguments, not the text
    /// boxes, combined with the current parameter entries; CommandLine "app" with Arguments "-x"
    /// becomes "app -x", while blank Arguments add no trailing space.
    /// </summary>
    private void OnViewCommand(object sender, EventArgs args)
    {
        string result = CommandLineConnector.GetNewCommandLineWithCustomParameters(string.IsNullOrWhiteSpace(this.Connection.Cmd.Arguments) ? Connection.CommandLine : Connection.CommandLine + " " + Connection.Cmd.Arguments,
            txtDefaultValueParam1.Password, txtDefaultValueParam2.Password, txtDefaultValueParam3.Password, txtDefaultValueParam4.Password, txtDefaultValueParam5.Password);

        // An empty expansion shows no message.
        if (!string.IsNullOrEmpty(result))
        {
            UIManager.ShowMessage(result);
        }
    }

    /// <summary>
    /// Restores a default title when a title entry loses focus empty; the last character of the
    /// widget name is the number, so a widget named "txtCustomParamTitle3" gets "Parameter #3".
    /// </summary>
    private void OnParamTitleEditingDone(object sender, Gtk.FocusOutEventArgs args)
    {
        if (sender is not Gtk.Entry txtBox)
        {
            return;
        }

        if (!string.IsNullOrEmpty(txtBox.Text))
        {
            return;
        }

        txtBox.Text = "Parameter #" + txtBox.Name.Substring(txtBox.Name.Length - 1);
    }


    /// <summary>
    /// The directory entry and its browse button are shown only while the checkbox is on.
    /// </summary>
    private void OnChangeDefaultWorkingDirectoryToggle(object sender, EventArgs args)
    {
        bool enabled = this.chkChangeDefaultWorkingDirectory.Active;

        this.txtWorkingDirectory.Visible = this.butInitialDirectory.Visible = enabled;
    }

    /// <summary>
    /// Unlike GenerateParameterValue, this passes the complexity rule set by the connection's
    /// PasswordComplexityId, and an empty result keeps the current password.
    /// </summary>
    private void OnPasswordGenerator(object sender, EventArgs args)
    {
        var password = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.Connection.Security.PasswordComplexityId));
        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        this.txtPassword.Password = password;
    }
}
