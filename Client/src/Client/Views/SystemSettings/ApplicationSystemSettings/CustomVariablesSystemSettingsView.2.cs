/*
 * A GTK settings page that lists the data source's custom variables and lets the user add, edit
 * and delete them. Each ListStore row holds the name, value and description for display, plus the
 * DataSourceVariable object itself in column 3, which is what the rest of the code reads back.
 * LoadSettings fills the store from the edit settings. OnAdd and OnEdit open
 * EditDataSourceVariablesWindow with the current list and append its result, and OnDelete removes
 * the selected row after a confirmation. Save rebuilds the variable array from the store in row
 * order. SetControlStates enables Edit and Delete only while a row is selected.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Client.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    using DataSourceSettings = Daldevel.RemoteDesktopManager.Business.DataSourceSettings;

    public class CustomVariablesSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// Index of the column holding the DataSourceVariable object, after the name, value and
        /// description display columns filled by AppendValues.
        /// </summary>
        private const int MODEL_VALUE_COLUMN_ID = 3;
        
        [UI] private readonly TreeView tvCustomVariables;
        [UI] private readonly ListStore storeCustomVariables;
        [UI] private readonly Button butAdd;
        [UI] private readonly Button butEdit;
        [UI] private readonly Button butDelete;

        public CustomVariablesSystemSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        CustomVariablesSystemSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("CustomVariablesSystemSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.LoadSettings(dataSource);
            this.SetControlStates();
        }

        /// <summary>
        /// The variable object of the selected row, or null when nothing is selected.
        /// </summary>
        DataSourceVariable CurrentCustomVariable
        {
            get
            {
                if (!tvCustomVariables.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return (DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID);
            }
        }
        
        /// <summary>
        /// Builds a new list on each call by walking every row in store order. Returning false from
        /// the Foreach callback tells GTK to keep iterating.
        /// </summary>
        List<DataSourceVariable> CustomVariablesList
        {
            get
            {
                var dataSourceVariables = new List<DataSourceVariable>();
                this.storeCustomVariables.Foreach((model, path, iter) =>
                {
                    dataSourceVariables.Add((DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID));
                    return false;
                });
                return dataSourceVariables;
            }
        }
        
        /// <summary>
        /// Always succeeds. Because edits are appended at the end of the store, edited variables
        /// are saved after the untouched ones.
        /// </summary>
        public override bool Save(DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.DataSourceVariables = this.CustomVariablesList.ToArray();
            return true;
        }

        void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var variables = dataSource.GetEditDataSourceSettings().DataSourceVariables;

            // When the settings hold no array, the store is left as built and is not cleared.
            if (variables == null)
            {
                return;
            }

            this.storeCustomVariables.Clear();

            foreach (var variable in variables)
            {
                this.storeCustomVariables.AppendValues(variable.Name, variable.Value, variable.Description, variable);
            }
        }

        void SetControlStates()
        {
            this.butEdit.Sensitive = this.butDelete.Sensitive = this.CurrentCustomVariable != null;
        }

        void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        void OnAdd(object sender, EventArgs args)
        {
            // The current variables go to the window, and the window is disposed when the method
            // returns.
            using var editWindow = new EditDataSourceVariablesWindow(this.CustomVariablesList.ToArray());
            var response = (ResponseType)editWindow.Run();
            
            // A cancelled dialog, or one that produced no variable, leaves the store unchanged.
            if (response != ResponseType.Ok ||
                editWindow.DataSourceVariable == null)
            {
                return;
            }
            
            this.storeCustomVariables.AppendValues(editWindow.DataSourceVariable.Name, editWindow.DataSourceVariable.Value, 
                editWindow.DataSourceVariable.Description, editWindow.DataSourceVariable);
            
            this.SetControlStates();
        }

        void OnEdit(object sender, EventArgs args)
        {
            if (this.CurrentCustomVariable is not {} cv)
            {
                return;
            }
            
            using var editWindow = new EditDataSourceVariablesWindow(this.CustomVariablesList.ToArray(), cv);
            var response = (ResponseType)editWindow.Run();
            
            if (response != ResponseType.Ok)
            {
                return;
            }
            
            // Matching rows are collected first and removed after the walk, so the store is not
            // modified while Foreach is iterating it.
            var rowsToRemove = new List<TreeIter>();
            
            // Rows are matched by Name and Value, not by object identity. Every row equal to the
            // edited variable on both fields is removed. For example, two rows with Host = a are
            // both dropped and replaced by the single edited row.
            bool RemoveSelectedVariable(ITreeModel model, TreePath path, TreeIter iter)
            {
                var item = (DataSourceVariable)model.GetValue(iter, 3);
                
                if (item.Name != cv.Name || item.Value != cv.Value)
                {
                    return false;
                }
                
                rowsToRemove.Add(iter);
                return false;
            }
            
            this.storeCustomVariables.Foreach(RemoveSelectedVariable);
            foreach (var row in rowsToRemove)
            {
                var rowIter = row;
                this.storeCustomVariables.Remove(ref rowIter);
            }
            // The edited variable is appended as a new last row, so it moves to the bottom of the
            // list and the previous selection is lost.
            this.storeCustomVariables.AppendValues(editWindow.DataSourceVariable.Name, editWindow.DataSourceVariable.Value, 
                editWindow.DataSourceVariable.Description, editWindow.DataSourceVariable);
            
            this.SetControlStates();
        }

        void OnDelete(object sender, EventArgs args)
        {
            // Nothing is removed unless the user confirms.
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedCustomVariables))
            {
                return;
            }

            // Removes only the currently selected row, if there still is one.
            if (this.tvCustomVariables.Selection.GetSelected(out var iter))
            {
                this.storeCustomVariables.Remove(ref iter);
            }

            // The selection changes after removal, so the Edit and Delete buttons are
            // re-evaluated.
            this.SetControlStates();
        }
    }
}
