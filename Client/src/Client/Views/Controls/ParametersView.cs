/*
 * Edits five command parameters of a connection, each made of a label, a data type and a default
 * value. LoadConnection must run first. It wraps the builder's value entries in PasswordEntry
 * objects, fills parallel lists in which index i belongs to parameter i+1, and puts the stored
 * values into the widgets. SetControlState adapts each value entry to its selected type. Save
 * copies the widgets back into the connection slot by slot, and the view-command button previews
 * the command line with the current values.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls;

public class ParametersView : BaseView
{
    [UI] private readonly Entry txtParamName1, txtParamName2, txtParamName3, txtParamName4, txtParamName5;
    [UI] private readonly ComboBox cbParamType1, cbParamType2, cbParamType3, cbParamType4, cbParamType5;
    [UI] private readonly Button butRevealParamValue1, butRevealParamValue2, butRevealParamValue3, butRevealParamValue4, butRevealParamValue5;
    [UI] private readonly ListStore storeParamType;

    /// <summary>
    /// Null until LoadConnection creates them, each paired with its reveal button; the view-command
    /// handler reads them directly rather than through the lists.
    /// </summary>
    private PasswordEntry txtParam1Value, txtParam2Value, txtParam3Value, txtParam4Value, txtParam5Value;

    private readonly List<ComboBox> parameterComboBoxes = [];
    private readonly List<CmdParamDataType> parametersDataType = [];
    private readonly List<string> parameterNames = [];
    private readonly List<Entry> parameterNameEntries = [];
    private readonly List<PasswordEntry> parameterValueEntries = [];
    private readonly List<string> parameterValues = [];
    private readonly Dictionary<PasswordEntry, string> valuesDictionary = [];

    public ParametersView()
    {
        // LoadConnection later passes these same buttons to PasswordEntry, which uses them as its
        // visibility widgets.
        PasswordVisibilityButton.InitButton(butRevealParamValue1);
        PasswordVisibilityButton.InitButton(butRevealParamValue2);
        PasswordVisibilityButton.InitButton(butRevealParamValue3);
        PasswordVisibilityButton.InitButton(butRevealParamValue4);
        PasswordVisibilityButton.InitButton(butRevealParamValue5);
    }

    /// <summary>
    /// Read only by the view-command handler, which joins them with a single space.
    /// </summary>
    public string CommandLine { get; set; }
    public string Args { get; set; }

    public void LoadConnection(Connection connection)
    {
        // TouchConnection is set after the button is attached because its setter shows or hides
        // that button according to whether the user may reveal passwords for this connection.
        txtParam1Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam1Value"), butRevealParamValue1) { TouchConnection = connection};
        txtParam2Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam2Value"), butRevealParamValue2) { TouchConnection = connection};
        txtParam3Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam3Value"), butRevealParamValue3) { TouchConnection = connection};
        txtParam4Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam4Value"), butRevealParamValue4) { TouchConnection = connection};
        txtParam5Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam5Value"), butRevealParamValue5) { TouchConnection = connection};

        parameterComboBoxes.AddRange([cbParamType1, cbParamType2, cbParamType3, cbParamType4, cbParamType5]);
        parametersDataType.AddRange([connection.Cmd.Parameter1DataType, connection.Cmd.Parameter2DataType, connection.Cmd.Parameter3DataType, connection.Cmd.Parameter4DataType, connection.Cmd.Parameter5DataType]);
        parameterNameEntries.AddRange([txtParamName1, txtParamName2, txtParamName3, txtParamName4, txtParamName5]);
        parameterNames.AddRange([connection.Cmd.Parameter1Label, connection.Cmd.Parameter2Label, connection.Cmd.Parameter3Label, connection.Cmd.Parameter4Label, connection.Cmd.Parameter5Label]);
        parameterValueEntries.AddRange([txtParam1Value, txtParam2Value, txtParam3Value, txtParam4Value, txtParam5Value]);
        parameterValues.AddRange([connection.Cmd.Parameter1DefaultValue, connection.Cmd.Parameter2DefaultValue, connection.Cmd.Parameter3DefaultValue, connection.Cmd.Parameter4DefaultValue, connection.Cmd.Parameter5DefaultValue]);

        //Populate localized
        WidgetUtils.PopulateLocalized<CmdParamDataType>(storeParamType, null);

        for (var i = 0; i < parameterComboBoxes.Count; i++)
        {
            WidgetUtils.SelectValue(parameterComboBoxes[i], parametersDataType[i]);
        }

        for (var i = 0; i < parameterValueEntries.Count; i++)
        {
            // The Password setter keeps the value in a SecureString and, since the entry starts
            // hidden, displays the fixed mask; an empty default leaves the entry empty.
            parameterValueEntries[i].Password = parameterValues[i];
        }

        for (var i = 0; i < parameterNameEntries.Count; i++)
        {
            parameterNameEntries[i].Text = parameterNames[i];
        }
    }

    /// <summary>
    /// For each slot, Null disables the value entry and, through PasswordEntry.Sensitive, its
    /// reveal button as well. Hidden shows the button and masks the value again. Any other type
    /// hides the button and reveals the value with no permission check or reveal prompt.
    /// </summary>
    public void SetControlState()
    {
        for (var i = 0; i < parameterValueEntries.Count; i++)
        {
            var selectedType = WidgetUtils.GetSelectedValue<CmdParamDataType>(parameterComboBoxes[i]);
            var passwordEntry = parameterValueEntries[i];
            passwordEntry.Sensitive = selectedType != CmdParamDataType.Null;
            passwordEntry.ShowVisibilityWidget(selectedType == CmdParamDataType.Hidden);
            passwordEntry.ForceRevealWithoutSecurityCheck(selectedType != CmdParamDataType.Hidden);
        }
    }

    /// <summary>
    /// Each slot is written through a switch because the connection keeps five separate properties.
    /// A masked entry the user has not edited returns its stored value from Password, so untouched
    /// hidden defaults are saved as they were, not as the mask text.
    /// </summary>
    public void Save(Connection connectionToSave)
    {
        for (var i = 0; i < parameterComboBoxes.Count; i++)
        {
            var val = WidgetUtils.GetSelectedValue<CmdParamDataType>(parameterComboBoxes[i]);
            switch (i)
            {
                case 0:
                    connectionToSave.Cmd.Parameter1DataType = val;
                    break;
                case 1:
                    connectionToSave.Cmd.Parameter2DataType = val;
                    break;
                case 2:
                    connectionToSave.Cmd.Parameter3DataType = val;
                    break;
                case 3:
                    connectionToSave.Cmd.Parameter4DataType = val;
                    break;
                case 4:
                    connectionToSave.Cmd.Parameter5DataType = val;
                    break;
            }
        }

        for (var i = 0; i < parameterNameEntries.Count; i++)
        {
            var val = parameterNameEntries[i].Text;
            switch (i)
            {
                case 0:
                    connectionToSave.Cmd.Parameter1Label = val;
                    break;
                case 1:
                    connectionToSave.Cmd.Parameter2Label = val;
                    break;
                case 2:
                    connectionToSave.Cmd.Parameter3Label = val;
                    break;
                case 3:
                    connectionToSave.Cmd.Parameter4Label = val;
                    break;
                case 4:
                    connectionToSave.Cmd.Parameter5Label = val;
                    break;
            }
        }

        for (var i = 0; i < parameterValueEntries.Count; i++)
        {
            var val = parameterValueEntries[i].Password;
            switch (i)
            {
                case 0:
                    connectionToSave.Cmd.Parameter1DefaultValue = val;
                    break;
                case 1:
                    connectionToSave.Cmd.Parameter2DefaultValue = val;
                    break;
                case 2:
                    connectionToSave.Cmd.Parameter3DefaultValue = val;
                    break;
                case 3:
                    connectionToSave.Cmd.Parameter4DefaultValue = val;
                    break;
                case 4:
                    connectionToSave.Cmd.Parameter5DefaultValue = val;
                    break;
            }
        }
    }

    /// <summary>
    /// Re-applies SetControlState to all five slots, not only the combo that changed.
    /// </summary>
    private void OnParamTypeChanged(object sender, EventArgs args)
    {
        SetControlState();
    }

    private void OnButViewCommandClicked(object sender, EventArgs args)
    {
        // For example, CommandLine "tool" and Args "-v" give "tool -v". Password returns the real
        // values even for masked entries, and a null or empty result shows no message.
        var replaceData = CommandLineConnector.GetNewCommandLineWithCustomParameters(CommandLine + " " + Args, txtParam1Value.Password, txtParam2Value.Password, txtParam3Value.Password, txtParam4Value.Password, txtParam5Value.Password);
        if (!string.IsNullOrEmpty(replaceData))
        {
            UIManager.ShowMessage(replaceData);
        }
    }
}
