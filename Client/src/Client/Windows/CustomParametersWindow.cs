/*
 * Turns the five fixed parameter slots of a CustomParameters object into labelled text rows and
 * hands back the values typed for them. LoadParameters builds a row for each slot whose type is
 * not None; a password slot also gets a visibility toggle button. Every slot, shown or not, adds
 * one item to parameterEntries, so ParameterValues always returns five strings in slot order, with
 * "" for unused slots. Pressing Enter answers Ok and hides the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Windows
{
    public class CustomParametersWindow : BaseModalDialog
    {
        /// <summary>
        /// Holds one slot's label, default text and data type so all five slots can go through the
        /// same loop.
        /// </summary>
        private class Parameter
        {
            public Parameter(string label, string defaultValue, CmdParamDataType dataType)
            {
                Label = label;
                DefaultValue = defaultValue;
                Type = dataType;
            }

            public string Label { get; init; }
            public string DefaultValue { get; init; }
            public CmdParamDataType Type { get; init; }
        }

        [UI] private readonly Gtk.Box boxParameters = null;

        /// <summary>
        /// One item per slot in slot order, with null for slots of type None, so index i always
        /// belongs to slot i+1.
        /// </summary>
        private readonly List<Gtk.Entry> parameterEntries = new();

        public CustomParametersWindow(CustomParameters customParameters) : base()
        {
            LoadParameters(customParameters);
            
            // Lets Enter confirm the dialog the same way an Ok response would.
            EnterPressed = _ =>
            {
                Respond(Gtk.ResponseType.Ok);
                Hide();
                return true;
            };
        }

        private void LoadParameters(CustomParameters customParameters)
        {
            List<Parameter> parameters = new List<Parameter>
                 {
                     new Parameter(customParameters.Parameter1Label, customParameters.Parameter1DefaultValue, customParameters.Parameter1DataType),
                     new Parameter(customParameters.Parameter2Label, customParameters.Parameter2DefaultValue, customParameters.Parameter2DataType),
                     new Parameter(customParameters.Parameter3Label, customParameters.Parameter3DefaultValue, customParameters.Parameter3DataType),
                     new Parameter(customParameters.Parameter4Label, customParameters.Parameter4DefaultValue, customParameters.Parameter4DataType),
                     new Parameter(customParameters.Parameter5Label, customParameters.Parameter5DefaultValue, customParameters.Parameter5DataType)
                 };

            foreach (Parameter parameter in parameters)
            {
                // The null placeholder keeps later slots at their index: if slot 2 is None,
                // ParameterValues[1] is "" and slot 3's value still lands at index 2.
                if (parameter.Type is CmdParamDataType.None)
                {
                    parameterEntries.Add(null);
                    
                    continue;
                }
                
                Gtk.Box box = new Gtk.Box(Gtk.Orientation.Horizontal, 2);
                
                Gtk.Label label = new Gtk.Label(parameter.Label);

                Gtk.Entry entry = new Gtk.Entry(parameter.DefaultValue)
                {
                    Hexpand = true
                };
                
                box.Add(label);
                box.Add(entry);
                    
                // The PasswordEntry wraps the same native entry handle, and the local variable is
                // replaced, so the list below stores the PasswordEntry and ParameterValues reads
                // its Password. The default text is copied into Password, and the toggle button is
                // added after the entry so it sits to its right.
                if (parameter.Type is CmdParamDataType.Password)
                {
                    var btnViewPassword = new PasswordVisibilityButton();
                    entry = new PasswordEntry(entry.OwnedHandle, btnViewPassword)
                    {
                        Password = entry.Text
                    };
                    
                    box.Add(btnViewPassword);
                }

                // Widgets created in code start hidden in GTK, so the new row must be shown
                // explicitly.
                box.ShowAll();
                boxParameters.Add(box);
                    
                parameterEntries.Add(entry);
            }
        }

        /// <summary>
        /// Recomputed on every read from the entries' current contents: null gives "", a password
        /// entry gives its Password, and any other entry gives its Text.
        /// </summary>
        public string[] ParameterValues => parameterEntries.Select(entry =>
        {
            if (entry is null)
                return string.Empty;

            if (entry is PasswordEntry pwEntry)
                return pwEntry.Password;

            return entry.Text;
        }).ToArray();
    }
}
