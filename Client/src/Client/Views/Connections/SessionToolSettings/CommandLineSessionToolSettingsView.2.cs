/*
 * Edits the settings of a command-line session tool: the command to run, its arguments, an
 * optional working directory, and up to five named parameters, each with a data type and a default
 * value. The constructor wraps the five value entries and fills parallel lists. At index i, those
 * lists hold the combo, data type, name entry, name, value entry and value of parameter i+1. It
 * then loads the connection into the widgets and sets their state. Type changes and the
 * working-directory check box re-run SetControlState. SaveInConnection checks the command line,
 * then copies every widget back into the connection in the same index order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using static Daldevel.RemoteDesktopManager.Business.SessionTool;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Views.Controls;
using Client.Views.Controls.HtmlEditor;
using Client.Utils;

using Builder = Gtk.Builder;

namespace Client.Views.Connections.SessionToolSettings
{
    [EditorForTypeDescriptor(typeof(CommandLineSessionToolConnectionTypeDescriptor))]
    public class CommandLineSessionToolSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// The six lists below run in parallel, five items each, indexed by parameter number minus
        /// one; loading and saving depend on that order staying aligned.
        /// </summary>
        private readonly List<ComboBox> parameterComboBoxes = new List<ComboBox>();
        private readonly List<CmdParamDataType> parametersDataType = new List<CmdParamDataType>();
        private readonly List<String> parameterNames = new List<String>();
        private readonly List<Entry> parameterNameEntries = new List<Entry>();
        private readonly List<PasswordEntry> parameterValueEntries = new List<PasswordEntry>();
        private readonly List<String> parameterValues = new List<string>();
        private readonly Dictionary<PasswordEntry, string> valuesDictionary = new Dictionary<PasswordEntry, string>();

        public CommandLineSessionToolSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(
            engine, connection, connectionEditMode)
        {
            // Each reveal button is wrapped before the matching PasswordEntry is built on the same
            // builder button; the wrapper objects themselves are not kept.
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue1"));

            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue2"));

            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue3"));

            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue4"));

            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealParamValue5"));

            // The value entries are created here rather than bound by the builder, each tied to
            // its reveal button and to the edited connection through TouchConnection. They must
            // exist before the lists below are filled, or those lists would hold nulls.
            this.txtParam1Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam1Value"),
                this.Builder.GetObject("butRevealParamValue1") as Button) { TouchConnection = Connection };
            this.txtParam2Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam2Value"),
                this.Builder.GetObject("butRevealParamValue2") as Button) { TouchConnection = Connection };
            this.txtParam3Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam3Value"),
                this.Builder.GetObject("butRevealParamValue3") as Button) { TouchConnection = Connection };
            this.txtParam4Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam4Value"),
                this.Builder.GetObject("butRevealParamValue4") as Button) { TouchConnection = Connection };
            this.txtParam5Value = new PasswordEntry(Builder.GetRawOwnedObject("txtParam5Value"),
                this.Builder.GetObject("butRevealParamValue5") as Button) { TouchConnection = Connection };

            // Setup Parameters lists
            this.parameterComboBoxes.AddRange(
                new[] { this.cbParamType1, this.cbParamType2, this.cbParamType3, this.cbParamType4, this.cbParamType5 });
            // Data types, labels and default values are read from the connection once, here.
            // LoadDataInControls pushes them into the widgets, and save reads only the widgets,
            // never these lists.
            this.parametersDataType.AddRange(new[]
            {
                Connection.Cmd.Parameter1DataType, Connection.Cmd.Parameter2DataType,
                Connection.Cmd.Parameter3DataType, Connection.Cmd.Parameter4DataType,
                Connection.Cmd.Parameter5DataType
            });
            this.parameterNameEntries.AddRange(new[]
                { this.txtParamName1, this.txtParamName2, this.txtParamName3, this.txtParamName4, this.txtParamName5 });
            this.parameterNames.AddRange(new[]
            {
                Connection.Cmd.Parameter1Label, Connection.Cmd.Parameter2Label,
                Connection.Cmd.Parameter3Label, Connection.Cmd.Parameter4Label, Connection.Cmd.Parameter5Label
            });
            this.parameterValueEntries.AddRange(new[]
            {
                this.txtParam1Value, this.txtParam2Value, this.txtParam3Value, this.txtParam4Value,
                this.txtParam5Value
            });
            this.parameterValues.AddRange(new[]
            {
                Connection.Cmd.Parameter1DefaultValue, Connection.Cmd.Parameter2DefaultValue,
                Connection.Cmd.Parameter3DefaultValue, Connection.Cmd.Parameter4DefaultValue,
                Connection.Cmd.Parameter5DefaultValue
            });

            // Loading must come before SetControlState, which reads the combo rows just selected
            // to decide which value entries are enabled and masked.
            this.LoadDataInControls();
            this.SetControlState();
        }

        /// <summary>
        /// Reads and writes the command text box directly, so the file picker, the preview and save
        /// all see what is currently typed.
        /// </summary>
        private string CommandLine
        {
            get { return this.txtCommandLine.Text; }
            set { this.txtCommandLine.Text = value; }
        }

        /// <summary>
        /// The text box is the source of truth for the working directory. Edits typed directly into
        /// txtWorkingDirectory are read back by this getter, as are values set by the folder picker
        /// or by loading.
        /// </summary>
        private string WorkingDirectory
        {
            get { return this.txtWorkingDirectory.Text; }
            set
            {
                this.txtWorkingDirectory.Text = value;
                this.workingDirectory = value;
            }
        }

        #region Methods

        /// <summary>
        /// Copies the connection into the widgets. The check box is the inverse of
        /// UseDefaultWorkingDirectory, and the stored working directory is put in its box even when
        /// the check box leaves it hidden.
        /// </summary>
        private void LoadDataInControls()
        {
            CommandLine = Connection.CommandLine;

            this.txtArgs.Text = Connection.Cmd.Arguments;

            chkChangeDefaultWorkingDirectory.Active = !Connection.Cmd.UseDefaultWorkingDirectory;
            WorkingDirectory = Connection.CommandLineWorkingDirectory;

            // The type combos below are set to values from this store, so it is filled before
            // them.
            storeParamType.PopulateLocalized<CmdParamDataType>(null);

            for (int i = 0; i < this.parameterComboBoxes.Count; i++)
            {
                this.parameterComboBoxes[i].SetValue(this.parametersDataType[i]);
            }

            for (int i = 0; i < this.parameterValueEntries.Count; i++)
            {
                // Defaults go into the Password property whatever the parameter's type;
                // SetControlState later decides whether they show masked.
                this.parameterValueEntries[i].Password = this.parameterValues[i];
            }

            // Zip pairs each name entry with the label at the same index; both lists hold five
            // items, so none is dropped.
            foreach (var (entry, name) in this.parameterNameEntries.Zip(this.parameterNames))
            {
                entry.Text = name;
            }
        }

        /// <summary>
        /// Recomputes every visible, enabled and masked state from the current widgets alone, so it
        /// can be called after any change.
        /// </summary>
        private void SetControlState()
        {
            bool isVisible;
            // The chained assignment makes the label, the text box and, through isVisible, the
            // browse button all follow the check box: unchecked means the default directory is
            // used and the fields are hidden.
            lblWorkingDirectory.Visible = isVisible = txtWorkingDirectory.Visible = chkChangeDefaultWorkingDirectory.Active;
            this.butBrowseWorkingDirectory.Visible = isVisible;

            foreach (var (comboBox, textEntry) in this.parameterComboBoxes.Zip(this.parameterValueEntries))
            {
                CmdParamDataType type = this.GetParameterDataTypeComboValue(comboBox);
                // Per parameter: None disables the value entry. Password enables it, shows the
                // reveal button and keeps the text masked. Any other type enables it and forces
                // the text shown without the reveal button. For example, switching a combo from
                // Password to None greys out the entry but keeps its value.
                textEntry.Sensitive = type != CmdParamDataType.None;
                textEntry.ShowVisibilityWidget(type == CmdParamDataType.Password);
                textEntry.ForceRevealWithoutSecurityCheck(type != CmdParamDataType.Password);
            }
        }

        /// <summary>
        /// Walks the combo's model and selects the first row whose column 1 holds paramDataType.
        /// Returning true stops Foreach after that match; with no match the active row stays as it
        /// was.
        /// </summary>
        private void SetParameterDataTypeComboValue(ComboBox comboBox, CmdParamDataType paramDataType)
        {
            comboBox.Model.Foreach((model, path, iter) =>
            {
                if (((CmdParamDataType)comboBox.Model.GetValue(iter, 1)) != paramDataType) return false;

                comboBox.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Returns the CmdParamDataType in column 1 of the active row, or None when no row is
        /// active. SetControlState then disables that entry, and save stores None.
        /// </summary>
        private CmdParamDataType GetParameterDataTypeComboValue(ComboBox comboBox)
        {
            if (comboBox.GetActiveIter(out var iter))
            {
                return (CmdParamDataType)comboBox.Model.GetValue(iter, 1);
            }

            return CmdParamDataType.None;
        }
       
        /// <summary>
        /// Refuses to save when the command line is null or empty, pointing the error at the
        /// command box; in that case nothing is written to connectionToSave. Otherwise every field
        /// is copied and the method returns true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (string.IsNullOrEmpty(this.CommandLine))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheCommandLineValueIsEmpty, this.txtCommandLine);
                return false;
            }

            // Command Line
            connectionToSave.CommandLine = CommandLine;

            // Arguments
            connectionToSave.Cmd.Arguments = this.txtArgs.Text;

            // Working directory
            connectionToSave.Cmd.UseDefaultWorkingDirectory = !this.chkChangeDefaultWorkingDirectory.Active;
            // The directory text is saved only when the check box is active. Otherwise an empty
            // string replaces any earlier value, while the text box keeps what was typed.
            connectionToSave.CommandLineWorkingDirectory =
                !connectionToSave.Cmd.UseDefaultWorkingDirectory ? this.WorkingDirectory : string.Empty;

            // Save parameters data
            for (int i = 0; i < this.parameterComboBoxes.Count; i++)
            {
                CmdParamDataType comboValue = this.GetParameterDataTypeComboValue(this.parameterComboBoxes[i]);

                // The connection has one property per parameter, so the index picks the property:
                // 0 is Parameter1, 4 is Parameter5, and any other index would match no case.
                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1DataType = comboValue;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2DataType = comboValue;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3DataType = comboValue;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4DataType = comboValue;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5DataType = comboValue;
                        break;
                }
            }

            // Save parameters names
            for (int i = 0; i < this.parameterNameEntries.Count; i++)
            {
                string text = this.parameterNameEntries[i].Text;

                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1Label = text;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2Label = text;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3Label = text;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4Label = text;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5Label = text;
                        break;
                }
            }

            // Save parameters default values
            for (int i = 0; i < this.parameterValueEntries.Count; i++)
            {
                // Values are read from Password for every parameter, including those typed None,
                // so a disabled entry still saves its text.
                string password = this.parameterValueEntries[i].Password;

                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1DefaultValue = password;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2DefaultValue = password;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3DefaultValue = password;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4DefaultValue = password;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5DefaultValue = password;
                        break;
                }
            }

            return true;
        }

        #endregion
        
        #region Event raised

        [Gtk.Builder.Object] private readonly Gtk.Entry txtParamName1 = null;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtParamName2 = null;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtParamName3 = null;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtParamName4 = null;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtParamName5 = null;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbParamType1 = null;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbParamType2 = null;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbParamType3 = null;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbParamType4 = null;

        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbParamType5 = null;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealParamValue1 = null;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealParamValue2 = null;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealParamValue3 = null;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealParamValue4 = null;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealParamValue5 = null;

        [Gtk.Builder.Object] private readonly Gtk.ListStore storeParamType = null;
        
        [Gtk.Builder.Object] private readonly Gtk.Entry txtCommandLine = null;
        
        [Gtk.Builder.Object] private readonly Gtk.Entry txtArgs = null;
        
        [Gtk.Builder.Object] private readonly Gtk.Entry txtWorkingDirectory = null;

        [Gtk.Builder.Object] private readonly Gtk.Label lblWorkingDirectory = null;

        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkChangeDefaultWorkingDirectory = null;

        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseWorkingDirectory = null;
        
        /// <summary>
        /// Any type combo change re-runs the full state pass, so the matching value entry is
        /// enabled, masked or revealed at once.
        /// </summary>
        private void OnParamTypeChanged(object sender, EventArgs args)
        {
            this.SetControlState();
        }

        private void OnButViewCommandClicked(object sender, EventArgs args)
        {
            // Builds a preview from the command and arguments joined by one space, even when the
            // arguments are empty. The five current parameter values are passed in order, and only
            // strings are handed over, so the connection is left untouched.
            string commandLine = CommandLineConnector.GetNewCommandLineWithCustomParameters(
                this.CommandLine + " " + this.txtArgs.Text, this.txtParam1Value.Password, this.txtParam2Value.Password,
                this.txtParam3Value.Password, this.txtParam4Value.Password, this.txtParam5Value.Password);

            // A null or empty result shows no message.
            if (!string.IsNullOrEmpty(commandLine))
            {
                UIManager.ShowMessage(commandLine);
            }
        }

        private void OnBrowseFile(object sender, EventArgs args)
        {
            // Takes files[0] as the new command line, so the callback relies on at least one path
            // being passed.
            void OnSelected(string[] files)
            {
                this.CommandLine = files[0];
            }

            // The working directory text is passed when it is non-empty, and null otherwise.
            UIManager.ShowOpenPanel(new[] {"*"}, false, OnSelected,string.IsNullOrEmpty(WorkingDirectory) ? null : WorkingDirectory);
        }

        private void OnChangeDefaultWorkingDirectoryToggled(object sender, EventArgs args)
        {
            this.SetControlState();
        }

        private void OnBrowseWorkingDirectory(object sender, EventArgs args)
        {
            void OnFolderSelected(string folder)
            {
                // Setting through the property updates the text box, which save later reads.
                this.WorkingDirectory = folder;
            }
            UIManager.ShowSelectFolder(OnFolderSelected, string.IsNullOrEmpty(WorkingDirectory) ? null : WorkingDirectory);
        }

        private readonly PasswordEntry txtParam1Value;
        private readonly PasswordEntry txtParam2Value;
        private readonly PasswordEntry txtParam3Value;
        private readonly PasswordEntry txtParam4Value;
        private readonly PasswordEntry txtParam5Value;
        private string workingDirectory;

        #endregion
    }
}
