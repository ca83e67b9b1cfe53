/*
 * Edits the five custom parameters of a connection's command. Each row has a name entry, a
 * data-type combo box, and a value field wrapped as a PasswordEntry with its own reveal button.
 * LoadConnection must run first: it builds the value entries and fills parallel lists, indexed 0
 * to 4, that pair each widget with the matching Cmd property. SetControlState uses those lists to
 * enable, mask or reveal each value according to its selected type. Save writes the widgets back
 * to a connection by the same indexes, and the view-command handler substitutes the current values
 * into CommandLine plus Args and shows the result.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using UI = Client.Utils.UI;

namespace Client.Views.Controls
{
    public class ParametersView : CustomBox
    {
        /// <summary>
        /// Row n of the form uses the fields whose names end in n, and LoadConnection places them
        /// at list index n-1.
        /// </summary>
        [UI] private readonly Entry txtParamName1;
        [UI] private readonly Entry txtParamName2;
        [UI] private readonly Entry txtParamName3;
        [UI] private readonly Entry txtParamName4;
        [UI] private readonly Entry txtParamName5;
        [UI] private readonly ComboBox cbParamType1;
        [UI] private readonly ComboBox cbParamType2;
        [UI] private readonly ComboBox cbParamType3;
        [UI] private readonly ComboBox cbParamType4;
        [UI] private readonly ComboBox cbParamType5;
        [UI] private readonly Button butRevealParamValue1;
        [UI] private readonly Button butRevealParamValue2;
        [UI] private readonly Button butRevealParamValue3;
        [UI] private readonly Button butRevealParamValue4;
        [UI] private readonly Button butRevealParamValue5;
        /// <summary>
        /// Backs the type combo boxes; LoadConnection fills it with the localized CmdParamDataType
        /// values before any combo box is set.
        /// </summary>
        [UI] private readonly ListStore storeParamType;

        /// <summary>
        /// These are created in LoadConnection rather than declared with the attribute, because
        /// each wraps the builder's raw entry together with its reveal button. Until then they are
        /// null, so the view-command handler needs LoadConnection to have run.
        /// </summary>
        private PasswordEntry txtParam1Value;
        private PasswordEntry txtParam2Value;
        private PasswordEntry txtParam3Value;
        private PasswordEntry txtParam4Value;
        private PasswordEntry txtParam5Value;

        /// <summary>
        /// Parallel lists where index i of each refers to parameter i+1. They start empty and are
        /// only filled in LoadConnection, so SetControlState and Save loop zero times before it.
        /// </summary>
        private readonly List<ComboBox> parameterComboBoxes = new List<ComboBox>();
        private readonly List<CmdParamDataType> parametersDataType = new List<CmdParamDataType>();
        private readonly List<string> parameterNames = new List<string>();
        private readonly List<Entry> parameterNameEntries = new List<Entry>();
        private readonly List<PasswordEntry> parameterValueEntries = new List<PasswordEntry>();
        private readonly List<string> parameterValues = new List<string>();
        private readonly Dictionary<PasswordEntry, string> valuesDictionary = new Dictionary<PasswordEntry, string>();

        public ParametersView() : base
                                   (
                                       "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views"
                                       + "/Controls/ParametersView.2.cs"
                                   )
        {
            // Prepares the five reveal buttons up front; LoadConnection later hands each one to
            // its PasswordEntry, which hooks the button's Clicked event to toggle the value.
            PasswordVisibilityButton.InitButton(butRevealParamValue1);
            PasswordVisibilityButton.InitButton(butRevealParamValue2);
            PasswordVisibilityButton.InitButton(butRevealParamValue3);
            PasswordVisibilityButton.InitButton(butRevealParamValue4);
            PasswordVisibilityButton.InitButton(butRevealParamValue5);
        }

        /// <summary>
        /// CommandLine and Args are joined with a single space in the view-command handler; when
        /// both are null the text passed on is just " ".
        /// </summary>
        public string CommandLine { get; set; }

        public string Args { get; set; }

        public void LoadConnection(Connection connection)
        {
            // Each entry is built from the builder object whose id is the field name given by
            // nameof, so field names and builder ids must match. Setting TouchConnection makes the
            // entry check reveal permission against this connection and show or hide the reveal
            // button accordingly.
            txtParam1Value = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtParam1Value)), butRevealParamValue1)
            {
                TouchConnection = connection
            };
            txtParam2Value = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtParam2Value)), butRevealParamValue2)
            {
                TouchConnection = connection
            };
            txtParam3Value = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtParam3Value)), butRevealParamValue3)
            {
                TouchConnection = connection
            };
            txtParam4Value = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtParam4Value)), butRevealParamValue4)
            {
                TouchConnection = connection
            };
            txtParam5Value = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtParam5Value)), butRevealParamValue5)
            {
                TouchConnection = connection
            };

            // Widget lists and Cmd value lists are added in the same order, so widget i lines up
            // with the Parameter(i+1) properties.
            parameterComboBoxes.AddRange(new[] { cbParamType1, cbParamType2, cbParamType3, cbParamType4, cbParamType5 });
            parametersDataType.AddRange(new[]
            {
                connection.Cmd.Parameter1DataType,
                connection.Cmd.Parameter2DataType,
                connection.Cmd.Parameter3DataType,
                connection.Cmd.Parameter4DataType,
                connection.Cmd.Parameter5DataType
            });
            parameterNameEntries.AddRange(new[] { txtParamName1, txtParamName2, txtParamName3, txtParamName4, txtParamName5 });
            parameterNames.AddRange(new[]
            {
                connection.Cmd.Parameter1Label,
                connection.Cmd.Parameter2Label,
                connection.Cmd.Parameter3Label,
                connection.Cmd.Parameter4Label,
                connection.Cmd.Parameter5Label
            });
            parameterValueEntries.AddRange(new[] { txtParam1Value, txtParam2Value, txtParam3Value, txtParam4Value, txtParam5Value });
            parameterValues.AddRange(new[]
            {
                connection.Cmd.Parameter1DefaultValue,
                connection.Cmd.Parameter2DefaultValue,
                connection.Cmd.Parameter3DefaultValue,
                connection.Cmd.Parameter4DefaultValue,
                connection.Cmd.Parameter5DefaultValue
            });

            // The store is filled before the loop so the combo boxes already have their rows when
            // SetValue selects the stored type.
            storeParamType.PopulateLocalized<CmdParamDataType>();
            for (int i = 0; i < parameterComboBoxes.Count; i++)
            {
                parameterComboBoxes[i].SetValue(parametersDataType[i]);
            }

            // Setting Password stores the default value and, since the entry starts hidden, shows
            // the fixed mask instead of the text; an empty default leaves the field blank.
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
        /// Brings each value entry in line with its type: None disables the entry, HiddenValue
        /// keeps it masked with a reveal button, and any other type hides the button and shows
        /// plain text. For example, a row set to HiddenValue ends with Sensitive true, the button
        /// visible and the text masked.
        /// </summary>
        public void SetControlState()
        {
            for (var i = 0; i < parameterValueEntries.Count; i++)
            {
                CmdParamDataType selectedValue = parameterComboBoxes[i].GetSelectedValue<CmdParamDataType>();

                PasswordEntry entry = parameterValueEntries[i];
                entry.Sensitive = selectedValue != CmdParamDataType.None;
                entry.ShowVisibilityWidget(selectedValue == CmdParamDataType.HiddenValue);
                // Goes through ForceRevealWithoutSecurityCheck so non-secret types are shown
                // without the access-denied warning or the audited touch that a user-initiated
                // reveal triggers.
                entry.ForceRevealWithoutSecurityCheck(!(selectedValue == CmdParamDataType.HiddenValue));
            }
        }

        /// <summary>
        /// Copies the edited types, labels and values into connectionToSave.Cmd, one switch per
        /// list mapping index 0 to 4 onto Parameter1 to Parameter5; any other index is ignored.
        /// </summary>
        public void Save(Connection connectionToSave)
        {
            for (var i = 0; i < parameterComboBoxes.Count; i++)
            {
                CmdParamDataType selectedValue = parameterComboBoxes[i].GetSelectedValue<CmdParamDataType>();

                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1DataType = selectedValue;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2DataType = selectedValue;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3DataType = selectedValue;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4DataType = selectedValue;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5DataType = selectedValue;
                        break;
                }
            }

            for (var i = 0; i < parameterNameEntries.Count; i++)
            {
                string selectedValue = parameterNameEntries[i].Text;

                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1Label = selectedValue;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2Label = selectedValue;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3Label = selectedValue;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4Label = selectedValue;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5Label = selectedValue;
                        break;
                }
            }

            // Password returns the real value rather than the mask, combining the stored secret
            // with any text typed after the mask, so hidden values are saved intact.
            for (int i = 0; i < parameterValueEntries.Count; i++)
            {
                string selectedValue = parameterValueEntries[i].Password;
                switch (i)
                {
                    case 0:
                        connectionToSave.Cmd.Parameter1DefaultValue = selectedValue;
                        break;
                    case 1:
                        connectionToSave.Cmd.Parameter2DefaultValue = selectedValue;
                        break;
                    case 2:
                        connectionToSave.Cmd.Parameter3DefaultValue = selectedValue;
                        break;
                    case 3:
                        connectionToSave.Cmd.Parameter4DefaultValue = selectedValue;
                        break;
                    case 4:
                        connectionToSave.Cmd.Parameter5DefaultValue = selectedValue;
                        break;
                }
            }
        }

        /// <summary>
        /// Any type change re-evaluates all five rows, not only the one whose combo box changed.
        /// </summary>
        private void OnParamTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// Builds a preview of the final command by filling in the five current parameter values;
        /// an empty or null result shows no message.
        /// </summary>
        private void OnButViewCommandClicked(object sender, EventArgs args)
        {
            string commandLine =
                CommandLineConnector.GetNewCommandLineWithCustomParameters
                (
                    CommandLine + " " + Args,
                    txtParam1Value.Password,
                    txtParam2Value.Password,
                    txtParam3Value.Password,
                    txtParam4Value.Password,
                    txtParam5Value.Password
                );

            if (!string.IsNullOrEmpty(commandLine))
            {
                UIManager.ShowMessage(commandLine);
            }
        }
    }
}
