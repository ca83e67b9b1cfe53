/*
 * Lets the user maintain the data source's custom variables in a GTK list store and writes the
 * whole list back into the settings on Save. Each row holds the name, value and description as
 * display columns, plus the DataSourceVariable object itself in column 3, which is the only column
 * ever read back. Add, edit and delete change the store directly through the edit window and
 * selection. SetControlStates enables Edit and Delete only while a row is selected.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class CustomVariablesSystemSettingsView : BaseSystemSettingsView
    {
        /// <summary>
        /// AppendValues places name, value and description in columns 0 to 2, so the object lands
        /// at index 3.
        /// </summary>
        private const int MODEL_VALUE_COLUMN_ID = 3;

#pragma warning disable 649
        
        [Builder.Object]
        private readonly Gtk.TreeView tvCustomVariables;
        
        [Builder.Object]
        private readonly Gtk.ListStore storeCustomVariables;
        
        [Builder.Object]
        private readonly Gtk.Button butAdd;
        
        [Builder.Object]
        private readonly Gtk.Button butEdit;
        
        [Builder.Object]
        private readonly Gtk.Button butDelete;
#pragma warning restore 649
        
        public CustomVariablesSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }
        
        private CustomVariablesSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(CustomVariablesSystemSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.LoadSettings(Engine.DataSource);
            this.SetControlStates();
        }

        /// <summary>
        /// Builds a new list on every get by walking the store in row order. Returning false from
        /// the Foreach callback keeps the walk going over all rows.
        /// </summary>
        private List<DataSourceVariable> CustomVariablesList
        {
            get
			{
	            var list = new List<DataSourceVariable>();
    	        this.storeCustomVariables.Foreach((model, path, iter) =>
    	        {
					list.Add((DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID));
                    return false;
                });
	            return list;
    	    }
        }

        public override bool Save(DataSourceSettings dataSourceSettings)
		{
			// Replaces the entire variable array with the store contents in row order, so rows
			// removed from the view are dropped from the settings.
			dataSourceSettings.DataSourceVariables = this.CustomVariablesList.ToArray();
			return true;
        }

        /// <summary>
        /// Returns null when no row is selected, which callers use to disable or skip edit and
        /// delete.
        /// </summary>
        private DataSourceVariable GetCurrentCustomVariable()
        {
            Gtk.ITreeModel model;
            if (!this.tvCustomVariables.Selection.GetSelected(out model, out var iter))
            {
                return null;
            }

            return (DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID);
        }
		
		private void LoadSettings(BaseConnectionDataSource dataSource)
		{
			DataSourceVariable[] dataSourceVariables = dataSource.GetEditDataSourceSettings().DataSourceVariables;
			// When the settings have no array, the method returns before Clear, leaving the store
			// as the builder created it.
			if (dataSourceVariables == null)
			{
				return;
			}

			this.storeCustomVariables.Clear();

			foreach (DataSourceVariable value in dataSourceVariables)
			{
				this.storeCustomVariables.AppendValues(value.Name, value.Value, value.Description, value);
			}
		}

		private void SetControlStates()
		{
            this.butEdit.Sensitive = this.butDelete.Sensitive = this.GetCurrentCustomVariable() != null;
		}
		
        private void OnSelectionChanged(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
		
        private void OnAdd(object sender, EventArgs args)
        {
	        // The window receives the current variables and null to signal a new entry. The using
	        // statement disposes the window after Run returns.
	        using var window = new EditDataSourceVariablesWindow(CustomVariablesList.ToArray(), null);
		    var rep = window.Run();
		    // A cancelled dialog, or an OK with no variable, leaves the store unchanged.
		    if (rep != (int)Gtk.ResponseType.Ok || window.DataSourceVariable == null)
		    {
			    return;
		    }

		    this.storeCustomVariables.AppendValues(window.DataSourceVariable.Name, window.DataSourceVariable.Value,	window.DataSourceVariable.Description, window.DataSourceVariable);
		    this.SetControlStates();
        }
        
        private void OnEdit(object sender, EventArgs args)
        {
            var dataSourceVariable = this.GetCurrentCustomVariable();
            if (dataSourceVariable == null)
            {
                return;
            }

            using var window = new EditDataSourceVariablesWindow(CustomVariablesList.ToArray(), dataSourceVariable);
            var rep = window.Run();
            if (rep != (int)Gtk.ResponseType.Ok)
            {
                return;
            }

            // Rows whose name and value match the edited variable are collected during the walk
            // and removed afterwards, so the store is not modified while Foreach iterates it.
            // Every matching row is removed, so duplicates of the same name and value disappear
            // together.
            var rowsToRemove = new List<Gtk.TreeIter>();
            this.storeCustomVariables.Foreach((model, path, iter) =>
            {
                var dsVar = ((DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID));
                if (dsVar.Name == dataSourceVariable.Name && dsVar.Value == dataSourceVariable.Value)
                {
                    rowsToRemove.Add(iter);
                }
                return false;
            });
            foreach (var rowToRemove in rowsToRemove)
            {
                var removeIter = rowToRemove;
                this.storeCustomVariables.Remove(ref removeIter);
            }
			// The edited variable is appended at the end rather than put back in place. For
			// example, editing the first of three rows moves it to third.
			this.storeCustomVariables.AppendValues(window.DataSourceVariable.Name, window.DataSourceVariable.Value,	window.DataSourceVariable.Description, window.DataSourceVariable);
			this.SetControlStates();
        }
        
        private void OnDelete(object sender, EventArgs args)
        {
            // Nothing is removed unless the user confirms.
            if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedCustomVariables))
            {
                return;
            }

            // Only the single selected row is removed; if the selection was lost before
            // confirming, nothing changes.
            if (this.tvCustomVariables.Selection.GetSelected(out var iter))
            {
                this.storeCustomVariables.Remove(ref iter);
            }
            
            this.SetControlStates();
        }
    }
}
