/*
 * Edits a command line session tool: the executable, its arguments, an optional working directory
 * and five parameters, each with a data type, a label and a default value. The constructor
 * collects the parameter widgets and the connection's stored values into parallel lists in
 * parameter order, so index 0 means parameter 1 and index 4 means parameter 5. LoadDataInControls
 * then copies the values into the widgets, and SetControlState adapts visibility and sensitivity.
 * SaveInConnection rejects an empty command line; otherwise it writes every field back, mapping
 * each list index to its numbered property. Changing a type or the checkbox reruns
 * SetControlState.
 */
using System;
using System.Collections.Generic;

using Gtk;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Client.Utils;

namespace Client.Views.Connections.SessionToolSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.CommandLineSessionToolConnectionTypeDescriptor))]
    public class CommandLineSessionToolSettingsView : BaseConnectionSettingsView
    {
        
        #region Fields
        [Builder.Object] readonly Entry txtParamName1 = null;
        [Builder.Object] readonly Entry txtParamName2 = null;
        [Builder.Object] readonly Entry txtParamName3 = null;
        [Builder.Object] readonly Entry txtParamName4 = null;
        [Builder.Object] readonly Entry txtParamName5 = null;
        [Builder.Object] readonly ComboBox cbParamType1 = null;
        [Builder.Object] readonly ComboBox cbParamType2 = null;
        [Builder.Object] readonly ComboBox cbParamType3 = null;
        [Builder.Object] readonly ComboBox cbParamType4 = null;
        [Builder.Object] readonly ComboBox cbParamType5 = null;
        [Builder.Object] readonly Button butRevealParamValue1 = null;
        [Builder.Object] readonly Button butRevealParamValue2 = null;
        [Builder.Object] readonly Button butRevealParamValue3 = null;
        [Builder.Object] readonly Button butRevealParamValue4 = null;
        [Builder.Object] readonly Button butRevealParamValue5 = null;
        [Builder.Object] readonly ListStore storeParamType = null;

        /// <summary>
        /// The parameter value fields are wrapped in PasswordEntry in the constructor rather than
        /// bound by the builder, so that an EncryptedText value can stay hidden behind its reveal
        /// button.
        /// </summary>
        readonly PasswordEntry txtParam1Value = null;
        readonly PasswordEntry txtParam2Value = null;
        readonly PasswordEntry txtParam3Value = null;
        readonly PasswordEntry txtParam4Value = null;
        readonly PasswordEntry txtParam5Value = null;

        [Builder.Object] readonly Entry txtCommandLine = null;
        [Builder.Object] readonly Entry txtArgs = null;
        [Builder.Object] readonly Entry txtWorkingDirectory = null;
        [Builder.Object] readonly Label lblWorkingDirectory = null;
        [Builder.Object] readonly CheckButton chkChangeDefaultWorkingDirectory = null;
        [Builder.Object] readonly Button butBrowseWorkingDirectory = null;

        string workingDirectory = null;

        /// <summary>
        /// The lists below are filled once in the constructor, five items each, in parameter order,
        /// and the loops pair them by index. Adding a sixth parameter therefore needs an entry in
        /// every list and a case in every switch of SaveInConnection.
        /// </summary>
        readonly List<ComboBox> parameterComboBoxes = new List<ComboBox>();
        readonly List<Daldevel.RemoteDesktopManager.CmdParamDataType> parametersDataType = new List<Daldevel.RemoteDesktopManager.CmdParamDataType>();

        readonly List<string> parameterNames = new List<string>();
        readonly List<Entry> parameterNameEntries = new List<Entry>();

        readonly List<PasswordEntry> parameterValueEntries = new List<PasswordEntry>();
        readonly List<string> parameterValues = new List<string>();

        readonly Dictionary<PasswordEntry, string> valuesDictionary = new Dictionary<PasswordEntry, string>();

        #endregion


        #region Constructors

        public CommandLineSessionToolSettingsView(
            Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, 
            Daldevel.RemoteDesktopManager.Business.Connection connection, 
            Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : 
            base(engine, connection, connectionEditMode)
        {
            // Each reveal button is wrapped in a PasswordVisibilityButton, and the wrapper objects
            // are not kept. The PasswordEntry instances below receive the same buttons from the
            // builder.
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue1"));
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue2"));
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue3"));
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue4"));
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue5"));

            //only store the object as a Password entry and touch connection (save and view history)
            txtParam1Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam1Value"), Builder.GetObject("butRevealParamValue1") as Button) { TouchConnection = Connection };
            txtParam2Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam2Value"), Builder.GetObject("butRevealParamValue2") as Button) { TouchConnection = Connection };
            txtParam3Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam3Value"), Builder.GetObject("butRevealParamValue3") as Button) { TouchConnection = Connection };
            txtParam4Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam4Value"), Builder.GetObject("butRevealParamValue4") as Button) { TouchConnection = Connection };
            txtParam5Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam5Value"), Builder.GetObject("butRevealParamValue5") as Button) { TouchConnection = Connection };

            //initializing the parameters
            parameterComboBoxes.AddRange(new ComboBox[] { cbParamType1, cbParamType2, cbParamType3, cbParamType4, cbParamType5 });
            // Read from Connection.Cmd at construction in the same 1-to-5 order as the combo
            // boxes, so parametersDataType[i] is the stored type for parameterComboBoxes[i].
            parametersDataType.AddRange(new Daldevel.RemoteDesktopManager.CmdParamDataType [] {
			    Connection.Cmd.Parameter1DataType,
                Connection.Cmd.Parameter2DataType,
                Connection.Cmd.Parameter3DataType,
                Connection.Cmd.Parameter4DataType,
                Connection.Cmd.Parameter5DataType
            });

            parameterNameEntries.AddRange(new Entry[] { txtParamName1, txtParamName2, txtParamName3, txtParamName4, txtParamName5 });
            parameterNames.AddRange(new string[] {
                Connection.Cmd.Parameter1Label,
                Connection.Cmd.Parameter2Label,
                Connection.Cmd.Parameter3Label,
                Connection.Cmd.Parameter4Label,
                Connection.Cmd.Parameter5Label
            });

            parameterValueEntries.AddRange(new PasswordEntry[] { txtParam1Value, txtParam2Value, txtParam3Value, txtParam4Value, txtParam5Value });
            parameterValues.AddRange(new string[] {
                Connection.Cmd.Parameter1DefaultValue,
                Connection.Cmd.Parameter2DefaultValue,
                Connection.Cmd.Parameter3DefaultValue,
                Connection.Cmd.Parameter4DefaultValue,
                Connection.Cmd.Parameter5DefaultValue
            });

            // Loading must come before SetControlState, which reads the type selected in each
            // combo box and the checkbox state to decide what is shown. Run before loading, it
            // would act on whatever the widgets held from the builder rather than on the stored
            // settings.
            LoadDataInControls();
            SetControlState();
        }

        #endregion


        #region Control Properties

        private string CommandLine
        {
            get { return txtCommandLine.Text; }
            set { txtCommandLine.Text = value; }
        }

        /// <summary>
        /// The getter returns the current txtWorkingDirectory.Text, whether typed or assigned
        /// through this property, which the folder picker also uses.
        /// </summary>
        private string WorkingDirectory
        {
            get { return txtWorkingDirectory.Text; }
            set { txtWorkingDirectory.Text = value; workingDirectory = value; }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Copies the stored settings into the widgets. The checkbox is the inverse of
        /// UseDefaultWorkingDirectory, so a connection using the default directory leaves it
        /// unchecked. The working directory goes through the property, so the text field is set.
        /// </summary>
        private void LoadDataInControls()
        {
            CommandLine = Connection.CommandLine;
            txtArgs.Text = Connection.Cmd.Arguments;

            chkChangeDefaultWorkingDirectory.Active = !Connection.Cmd.UseDefaultWorkingDirectory;
            WorkingDirectory = Connection.CommandLineWorkingDirectory;

            // The type store must be filled before any combo selection, because SelectValue can
            // only pick a row that already exists.
            WidgetUtils.PopulateLocalized<Daldevel.RemoteDesktopManager.CmdParamDataType>(storeParamType);
            for (int i = 0; i < parameterComboBoxes.Count; i++)
            {
                WidgetUtils.SelectValue<Daldevel.RemoteDesktopManager.CmdParamDataType>(parameterComboBoxes[i], parametersDataType[i]);
            }

            for (int i = 0; i < parameterValueEntries.Count; i++)
            {
                parameterValueEntries[i].Password = parameterValues[i];
            }

            for (int i = 0; i < parameterNameEntries.Count; i++)
            {
                parameterNameEntries[i].Text = parameterNames[i];
            }
        }

        /// <summary>
        /// The working directory label, field and browse button are visible only while the checkbox
        /// is active. For each parameter, a None type disables the value field. EncryptedText shows
        /// the reveal button and keeps the value hidden, and any other type forces the value
        /// visible without the security check. Example: choosing None for parameter 3 disables its
        /// value field but keeps its text, which SaveInConnection still writes.
        /// </summary>
        private void SetControlState()
        {
            butBrowseWorkingDirectory.Visible = lblWorkingDirectory.Visible = txtWorkingDirectory.Visible = chkChangeDefaultWorkingDirectory.Active;

            //Set the state of the parameters controls
            for (int i = 0; i < parameterValueEntries.Count; i++)
            {
                Daldevel.RemoteDesktopManager.CmdParamDataType type = GetParameterDataTypeComboValue(parameterComboBoxes[i]);
                PasswordEntry e = parameterValueEntries[i];

                e.Sensitive = type != Daldevel.RemoteDesktopManager.CmdParamDataType.None;
                e.ShowVisibilityWidget(type == Daldevel.RemoteDesktopManager.CmdParamDataType.EncryptedText);
                e.ForceRevealWithoutSecurityCheck(type != Daldevel.RemoteDesktopManager.CmdParamDataType.EncryptedText);
            }
        }
        
        /// <summary>
        /// Walks the combo's model, where column 1 holds the CmdParamDataType, and activates the
        /// first row whose value matches. Returning true stops Foreach at that row; when no row
        /// matches, the selection is left unchanged.
        /// </summary>
        private void SetParameterDataTypeComboValue(ComboBox comboBox, Daldevel.RemoteDesktopManager.CmdParamDataType paramDataType)
        {
            comboBox.Model.Foreach((model, path, iter) =>
            {
                if ((Daldevel.RemoteDesktopManager.CmdParamDataType)comboBox.Model.GetValue(iter, 1) != paramDataType)
                    return false;

                comboBox.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Reads column 1 of the active row. With no active row, the parameter counts as None,
        /// which SetControlState treats as disabled.
        /// </summary>
        private Daldevel.RemoteDesktopManager.CmdParamDataType GetParameterDataTypeComboValue(ComboBox comboBox)
        {
            TreeIter iter;
            if (comboBox.GetActiveIter(out iter))
            { return (Daldevel.RemoteDesktopManager.CmdParamDataType)comboBox.Model.GetValue(iter, 1); }
            return Daldevel.RemoteDesktopManager.CmdParamDataType.None;
        }

        #endregion


        #region Base Overrides

        /// <summary>
        /// Validation happens before any write, so a rejected save leaves connectionToSave
        /// untouched. Only the command line must be non-empty; the arguments, working directory and
        /// parameters may be empty.
        /// </summary>
        public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
        {
            if (string.IsNullOrEmpty(CommandLine))
            {
                UIManager.ShowValidationErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheCommandLineValueIsEmpty, txtCommandLine);
                return false;
            }

            connectionToSave.CommandLine = CommandLine;
            connectionToSave.Cmd.Arguments = txtArgs.Text;

            //save the path in the connection
            connectionToSave.Cmd.UseDefaultWorkingDirectory = !chkChangeDefaultWorkingDirectory.Active;
            // With the checkbox unchecked, UseDefaultWorkingDirectory becomes true and the stored
            // directory is cleared to an empty string, discarding whatever the field still holds.
            // With it checked, the field's text is stored even if it is empty.
            connectionToSave.CommandLineWorkingDirectory = connectionToSave.Cmd.UseDefaultWorkingDirectory ? string.Empty : WorkingDirectory;

            //save parametrer type
            for (int i = 0; i < parameterComboBoxes.Count; i++)
            {
                Daldevel.RemoteDesktopManager.CmdParamDataType paramDataType = GetParameterDataTypeComboValue(parameterComboBoxes[i]);

                // Index i maps to the property numbered i + 1; for example, i = 2 writes
                // Parameter3DataType.
                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1DataType = paramDataType;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2DataType = paramDataType;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3DataType = paramDataType;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4DataType = paramDataType;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5DataType = paramDataType;
                        break;
                }
            }

            //save the parameter name
            for (int i = 0; i < parameterNameEntries.Count; i++)
            {
                // Labels are saved exactly as typed, so an empty entry stores an empty label.
                string paramLabel = parameterNameEntries[i].Text;
                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1Label = paramLabel;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2Label = paramLabel;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3Label = paramLabel;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4Label = paramLabel;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5Label = paramLabel;
                        break;
                }
            }

            //save the parameters
            for (int i = 0; i < parameterValueEntries.Count; i++)
            {
                // The value is saved even when the parameter's type is None and its field is
                // disabled.
                string parameter = parameterValueEntries[i].Password;
                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1DefaultValue = parameter;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2DefaultValue = parameter;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3DefaultValue = parameter;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4DefaultValue = parameter;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5DefaultValue = parameter;
                        break;
                }
            }

            return true;
        }

        #endregion


        #region Events

        /// <summary>
        /// Changing a parameter type re-evaluates which value fields are enabled and which are
        /// revealed.
        /// </summary>
        private void OnParamTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// Builds the command from the command line and arguments joined by one space, plus the
        /// five current parameter values handed to CommandLineConnector. Nothing is shown when the
        /// result is null or empty. Example: the command "tool" with empty arguments passes "tool "
        /// with a trailing space.
        /// </summary>
        private void OnButViewCommandClicked(object sender, EventArgs args)
        {
            string change = CommandLineConnector.GetNewCommandLineWithCustomParameters(
                CommandLine + " " + txtArgs.Text,
                txtParam1Value.Password,
                txtParam2Value.Password,
                txtParam3Value.Password,
                txtParam4Value.Password,
                txtParam5Value.Password);

            if (!string.IsNullOrEmpty(change))
                UIManager.ShowMessage(change);
        }

        /// <summary>
        /// Opens the file picker with a single "*" pattern, starting in the working directory when
        /// one is set and passing null otherwise. The first chosen file replaces the command line.
        /// </summary>
        private void OnBrowseFile(object sender, EventArgs args)
        {
            string [] types = { "*" };
            UIManager.ShowOpenPanel(types,false,files => CommandLine = files[0],string.IsNullOrEmpty(WorkingDirectory) ? null : WorkingDirectory);
        }

        private void OnChangeDefaultWorkingDirectoryToggled(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// The chosen folder is assigned through WorkingDirectory, so the text field shows it and
        /// the next picker starts there.
        /// </summary>
        private void OnBrowseWorkingDirectory(object sender, EventArgs args)
        {
            UIManager.ShowSelectFolder(folder => WorkingDirectory = folder,string.IsNullOrEmpty(WorkingDirectory) ? null : WorkingDirectory);
        }
        #endregion
    }
}
