/*
 * Keeps the data source's custom variables in a ListStore. Each row holds copies of the name,
 * value and description for display, plus the DataSourceVariable itself in column
 * MODEL_VALUE_COLUMN_ID. Add and Edit open an EditDataSourceVariablesWindow and pass it the
 * current variables. Delete removes the selected row after a confirmation prompt. Save rebuilds
 * the variable array from the store's row order, and the edit and delete buttons are enabled only
 * while a row is selected.
 */
#nullable disable
namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

public class CustomVariablesDataSourceSettingsView : BgalvoTecSourceSettingsView
{
	/// <summary>
	/// This is the store column that holds the DataSourceVariable object. Columns 0 to 2 are
	/// display copies of its fields.
	/// </summary>
	private const int MODEL_VALUE_COLUMN_ID = 3;

	[Builder.Object]
	private readonly Gtk.TreeView tvCustomVariables;
	[Builder.Object]
	private readonly ListStore storeCustomVariables;
	[Builder.Object]
	private readonly Gtk.Button butAdd;
	[Builder.Object]
	private readonly Gtk.Button butEdit;
	[Builder.Object]
	private readonly Gtk.Button butDelete;

	public CustomVariablesDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
	{
	}

	private CustomVariablesDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		this.LoadSettings(dataSource);
		this.SetControlStates();
	}

	/// <summary>
	/// Builds a new list on every read by walking the store in row order. Returning false from the
	/// Foreach callback keeps the walk going through every row.
	/// </summary>
	private List<DataSourceVariable> CustomVariablesList
	{
		get
		{
			var listVariables = new List<DataSourceVariable>();

			this.storeCustomVariables.Foreach((model, path, iter) =>
			{
				listVariables.Add((DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID));
				return false;
			});

			return listVariables;
		}
	}

	#region method override

	public override bool Save(DataSourceSettings dataSourceSettings)
	{
		// The saved array follows the store's row order. A variable that has been edited therefore
		// ends up last.
		dataSourceSettings.DataSourceVariables = this.CustomVariablesList.ToArray();
		return true;
	}

	private DataSourceVariable GetCurrentCustomVariable()
	{
		// Returns null when no row is selected. The button states and OnEdit depend on this.
		if (!this.tvCustomVariables.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
		{
			return null;
		}

		return (DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID);
	}

	private void LoadSettings(BaseConnectionDataSource dataSource)
	{
		var dataSourceSettings = dataSource.GetEditDataSourceSettings();

		var dataSourceVariables = dataSourceSettings.DataSourceVariables;

		// When there are no stored variables, the method returns without clearing. The store keeps
		// whatever rows the builder defined.
		if (dataSourceVariables == null)
		{
			return;
		}

		this.storeCustomVariables.Clear();

		foreach (var dataSourceVariable in dataSourceVariables)
		{
			this.storeCustomVariables.AppendValues(dataSourceVariable.Name, dataSourceVariable.Value, dataSourceVariable.Description, dataSourceVariable);
		}
	}

	private void SetControlStates()
	{
		this.butEdit.Sensitive = this.butDelete.Sensitive = this.GetCurrentCustomVariable() != null;
	}

	#endregion

	#region events

	private void OnSelectionChanged(object sender, EventArgs args)
	{
		this.SetControlStates();
	}

	private void OnAdd(object sender, EventArgs args)
	{
		// No variable is passed in, which opens the window for adding. The current list is passed
		// alongside.
		var addDSVWindows = new EditDataSourceVariablesWindow(this.CustomVariablesList.ToArray(), null);

		try
		{
			// A cancelled dialog or a null result adds nothing. The finally block still destroys
			// the window.
			if (addDSVWindows.Run() != (int)ResponseType.Ok ||
			    addDSVWindows.DataSourceVariable == null)
			{
				return;
			}

			this.storeCustomVariables.AppendValues(addDSVWindows.DataSourceVariable.Name, addDSVWindows.DataSourceVariable.Value, 
				addDSVWindows.DataSourceVariable.Description, addDSVWindows.DataSourceVariable);

			this.SetControlStates();
		}
		finally
		{
			addDSVWindows.Destroy();
		}
	}

	private void OnEdit(object sender, EventArgs args)
	{
		DataSourceVariable customVariable = this.GetCurrentCustomVariable();

		if (customVariable == null)
		{
			return;
		}

		// Each run of the window is destroyed in the finally block, including on cancel.
		var editDSVWindows = new EditDataSourceVariablesWindow(this.CustomVariablesList.ToArray(), customVariable);

		try
		{
			if (editDSVWindows.Run() != (int)ResponseType.Ok)
			{
				return;
			}

			// Rows are matched on the Name and Value of the selected variable, so every row with
			// the same pair is removed, not just the selected one. The iterators are collected
			// first so the store is not changed while Foreach is walking it.
			var matchingIters = new List<TreeIter>();
			this.storeCustomVariables.Foreach((model, path, iter) => 
			{
				if (((DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID)).Name == customVariable.Name &&
				    ((DataSourceVariable)model.GetValue(iter, MODEL_VALUE_COLUMN_ID)).Value == customVariable.Value)
				{
					matchingIters.Add(iter);
				}

			return false;
			});

			foreach (var matchingIter in matchingIters)
			{
				var rowIter = matchingIter;
				this.storeCustomVariables.Remove(ref rowIter);
			}

			// The edited variable is appended as a new row at the end instead of replacing the old
			// row in place.
			this.storeCustomVariables.AppendValues(editDSVWindows.DataSourceVariable.Name, editDSVWindows.DataSourceVariable.Value, editDSVWindows.DataSourceVariable.Description, editDSVWindows.DataSourceVariable);
			
			this.SetControlStates();
		}
		finally
		{
			editDSVWindows.Destroy();
		}
	}

	private void OnDelete(object sender, EventArgs args)
	{
		// The user is asked to confirm before anything is removed. Answering no leaves the store
		// untouched.
		if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedCustomVariables))
		{
			return;
		}

		// Only the single selected row is removed. If nothing is selected, the confirmation still
		// appears but nothing is deleted.
		if (this.tvCustomVariables.Selection.GetSelected(out TreeIter treeIter))
		{
			this.storeCustomVariables.Remove(ref treeIter);
		}

		this.SetControlStates();
	}

	#endregion
}
