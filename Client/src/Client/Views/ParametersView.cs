/*
 * Edits a connection's custom parameters as a vertical list of editor rows, one row per parameter,
 * whose columns are lined up with a title row. LoadParameters builds the rows from the given
 * parameters and keeps that object, OnAdd appends rows, and OnDelete removes the last row while
 * the first five loaded rows stay. SaveParameters reads the rows back into a new CustomParameters:
 * default values are encrypted with the loaded object and the key is carried over, so
 * LoadParameters must run first. The first five rows fill fixed slots and any further rows become
 * ExtraParametersData.
 */
using Avalonia.Controls;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;
using Business = Daldevel.RemoteDesktopManager.Business;
using Button = Gtk.Button;

namespace Client.Views
{
    public class ParametersView : BaseView
    {
        [UI] private readonly Box boxTitles = null;
        [UI] private readonly ListStore storeParamType = null;
        [UI] private readonly Box listParams = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly CheckButton chkPromptForParametersOnOpen = null;

        /// <summary>
        /// Passed to Engine.Role.CanViewSensitiveInformation for every editor row, so each row
        /// knows whether it may show sensitive values.
        /// </summary>
        private readonly Business.Connection connection;

        public event Action<string[]> ViewCommandClicked;

        /// <summary>
        /// Set by LoadParameters; SaveParameters calls its Encrypt and Key, so it is null until a
        /// load has happened.
        /// </summary>
        private CustomParameters customParameters;

        public ParametersView(Business.Connection connection) : base()
        {
            this.connection = connection;
            // Fills the parameter type store with localized entries of the CmdParamDataType enum,
            // so editor rows can offer the data types.
            WidgetUtils.PopulateLocalized<CmdParamDataType>(storeParamType, null, null);
            // Column alignment needs realized children, so it is deferred to the Realized event;
            // the handler unsubscribes itself after one run.
            Realized += OnDraw;
        }
        
        void OnDraw(object sender, EventArgs args)
        {

            // Every title except the last shares a horizontal SizeGroup with the child at the same
            // position in the first editor row, so they get equal widths. This needs at least one
            // loaded row, with its children in the same order as the titles.
            for (int i = 0; i < boxTitles.Children.Length-1; i++)
            {
                SizeGroup grp = new SizeGroup(SizeGroupMode.Horizontal);
                grp.AddWidget(boxTitles.Children[i]);
                grp.AddWidget((listParams.Children[0] as ConnectionParameterEditorView).Children[i]);
            }

            Realized -= OnDraw;
        }

        public void LoadParameters(CustomParameters parameters)
        {
            this.customParameters = parameters;
            var paramData = parameters.ParametersData;
            var paramValues = this.customParameters.ParametersValues;
            for (int i = 0; i < paramData.Length; i++)
            {
                // Each row gets a zero-based IndexValue and a one-based tag: i = 0 gives
                // IndexValue 0 and Tag "{1}", because the tripled braces produce literal braces
                // around i + 1. ParametersValues must be at least as long as ParametersData.
                listParams.Add(new ConnectionParameterEditorView(Engine.Role.CanViewSensitiveInformation(connection)) {
                    IndexValue = i,
                    Tag = $"{{{i + 1}}}",
                    Label = paramData[i].Label,
                    DefaultValue = paramValues[i],
                    Type = paramData[i].Type
                });
            }
            chkPromptForParametersOnOpen.Active = parameters.PromptForParametersOnOpen;

            this.SetControlState();
        }

        public void SetControlState()
        {
            // Delete is enabled only when the last row's IndexValue is 5 or more, so rows loaded
            // at indexes 0–4 can't be removed. Last() needs at least one row.
            butDelete.Sensitive = (this.listParams.Children.Last() as ConnectionParameterEditorView).IndexValue >= 5;
        }

        public CustomParameters SaveParameters()
        {
            // One slot per child of the list; a child that is not an editor row leaves its slot
            // null.
            ParameterData[] parametersData = new ParameterData[listParams.Children.Length];
            for (int i = 0; i < parametersData.Length; i++)
            {
                if (listParams.Children[i] is ConnectionParameterEditorView widget)
                {
                    // The default value is encrypted through the loaded CustomParameters before it
                    // is stored.
                    parametersData[i] = new ParameterData
                    {
                        DefaultValue = customParameters.Encrypt(widget.DefaultValue),
                        Label = widget.Label,
                        Type = widget.Type
                    };
                }
            }

            var res = new CustomParameters
            {
                PromptForParametersOnOpen = chkPromptForParametersOnOpen.Active
            };
            
            // Rows past the fifth become extra parameters: with 7 rows, elements 5 and 6 are kept,
            // and with 5 rows or fewer the array is empty.
            res.ExtraParametersData = parametersData.Length > 5
                ? parametersData[5..]
                : Array.Empty<ParameterData>();
            
            // Copies the key from the loaded parameters, so values encrypted at 86 can be read
            // back with the new object.
            res.SetKey(this.customParameters.Key());

            // The first five rows map to the fixed Parameter1–5 fields, so at least five rows are
            // needed here.
            res.Parameter1Label = parametersData[0].Label;
            res.Parameter1DataType = parametersData[0].Type;
            res.SafeParam1Default = parametersData[0].DefaultValue;
            res.Parameter2Label = parametersData[1].Label;
            res.Parameter2DataType = parametersData[1].Type;
            res.SafeParam2Default = parametersData[1].DefaultValue;
            res.Parameter3Label = parametersData[2].Label;
            res.Parameter3DataType = parametersData[2].Type;
            res.SafeParam3Default = parametersData[2].DefaultValue;
            res.Parameter4Label = parametersData[3].Label;
            res.Parameter4DataType = parametersData[3].Type;
            res.SafeParam4Default = parametersData[3].DefaultValue;
            res.Parameter5Label = parametersData[4].Label;
            res.Parameter5DataType = parametersData[4].Type;
            res.SafeParam5Default = parametersData[4].DefaultValue;

            return res;
        }

        private void OnAdd(object sender, EventArgs args)
        {
            // IndexValue and tag number are both the row count plus one: with 5 rows the new row
            // gets IndexValue 6, Tag "{6}" and a label ending in "#6".
            int idx = listParams.Children.Length + 1;
            listParams.Add(new ConnectionParameterEditorView(Engine.Role.CanViewSensitiveInformation(connection)) { 
                IndexValue = idx,
                Tag = $"{{{idx}}}",
                Label = $"{UIResources.lblParameter} #{idx}"
            });
            
            SetControlState();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            // Same limit as SetControlState, so the first five loaded rows are kept even if the
            // handler runs while the button is disabled.
            if ((listParams.Children.Last() as ConnectionParameterEditorView).IndexValue < 5)
                return;

            listParams.Remove(listParams.Children.Last()); 

            SetControlState();
        }

        private void OnButViewCommandClicked(object sender, EventArgs args)
        {
            // Raises ViewCommandClicked with every row's current default value, in row order,
            // which matches the tag numbering.
            ViewCommandClicked?.Invoke(listParams.Children.Select(x => (x as ConnectionParameterEditorView).DefaultValue).ToArray());
        }
    }
}
