/*
 * Lists variables in a sorted tree so the user can pick one, and offers search and selection
 * helpers to other views. The public constructor fills the store from sources chosen by the
 * variable mode, while the protected constructor only builds the widgets so subclasses can add
 * their own rows through AddVariable. Rows hold name, description, supported flag and an icon in
 * the store; the tree shows them through a sort model, so store iterators must be converted before
 * use on the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views
{
	public class SelectVariableView : Box
	{
		protected const int TREE_COLUMN_VARIABLE = 0;
		protected const int TREE_COLUMN_DESCRIPTION = 1;
		protected const int TREE_COLUMN_SUPPORTED = 2;

		[Builder.Object] private readonly TreeView tvVariables;
		[Builder.Object] private readonly ListStore storeVariables;
		[Builder.Object] private readonly TreeModelSort sortVariables;

		public SelectVariableView(Daldevel.RemoteDesktopManager.VariableMode variableMode, bool includeSession) : this()
		{
			foreach (VariableDefinition variable in VariableManager.Variables)
			{
				// A supported variable is added when session variables are included, and otherwise
				// only when its group is Global.
				if(variable.IsSupportedMode(variableMode))
					if(includeSession || variable.GroupName == "Global")
						AddVariable(variable.GetFormatedName(variableMode), variable.Description, variable.SupportAddhoc);
			}

			if (variableMode == Daldevel.RemoteDesktopManager.VariableMode.Session)
			{
				if (includeSession)
				{
					foreach (var variable in VariableManager.GetDefaultVariables())
					{
						AddVariable(variable.Key, variable.Value, false);
					}
				}
			}

			if (variableMode == Daldevel.RemoteDesktopManager.VariableMode.ParentSessionOnly)
			{
				foreach (var variable in VariableManager.GetParentVariables())
				{
					AddVariable(variable.Key, variable.Value, false);
				}
			}

			if (variableMode == Daldevel.RemoteDesktopManager.VariableMode.LinkedOwner)
			{
				foreach (var variable in VariableManager.GetLinkedOwnerVariables())
				{
					AddVariable(variable.Key, variable.Value, false);
				}
			}

			// Matches only the exact combined Session and Macro value; any other bit set skips the
			// vault, data-source and option variables.
			if (variableMode == (Daldevel.RemoteDesktopManager.VariableMode.Session | Daldevel.RemoteDesktopManager.VariableMode.Macro))
			{
				if (VariableManager.HasPrivateVaultVariables)
				{
					foreach (VaultVariable variable in PrivateConnectionManager.Engine.RootConnection.Root.Variables)
					{
						// These sources pass checkIfExists, so a name already listed is skipped
						// and the first source to add it keeps its description.
						AddVariable(variable.Name, variable.Description, false, true);
					}
				}
				
				if (RootConnectionManager.HasRootConnection)
				{
					foreach (VaultVariable variable in RootConnectionManager.RootConnection.Root.Variables)
					{
						AddVariable(variable.Name, variable.Description, false, true);
					}
				}

				foreach (DataSourceVariable variable in ConnectionManager.DataSourceSettings.DataSourceVariables)
				{
					AddVariable(variable.Name, variable.Description, false, true);
				}

				foreach (var variable in OptionManager.Options.VariablesArray)
				{
					AddVariable(variable.Name, variable.Value, false, true);
				}

				// In this mode the view hides itself when the store ends up empty.
				var visible = storeVariables.GetIterFirst(out _);
				this.Visible = visible;
			}
		}

		protected SelectVariableView() : this(BuilderHelper.CreateBuilder()) { }
		
		SelectVariableView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SelectVariableView"))
		{
			builder.Autoconnect(this);
			this.Translate();
			// Rows are sorted by name, column 0, ascending.
			sortVariables.SetSortColumnId(0, SortType.Ascending);
		}

		public Action<object, EventArgs> VariableSelected { get; set; }

		public string SelectedVariable
		{
			get
			{
				// Returns null when no row is selected.
				if (!tvVariables.Selection.GetSelected(out var model, out var iter))
				{
					return null;
				}

				var value = model.GetValue(iter, 0) as string;
				return value;
			}
		}

		protected TreeView TvVariables => tvVariables;

		
		/// <summary>
		/// Case-insensitive substring match on name or description under the current culture; rows
		/// whose name or description is not a string are skipped.
		/// </summary>
		public IEnumerable<(string name, string description)> SearchVariables(string filter)
		{
			var result = new List<(string, string)>();
			
			// Returning false from the callback keeps the walk going, so every row is tested.
			storeVariables.Foreach((model, _, iter) =>
			{
				var foundName = model.GetValue(iter, 0) as string;
				if (foundName == null)
					return false;
				
				var foundDescription = model.GetValue(iter, 1) as string;
				if (foundDescription == null)
					return false;

				// A filter of "user" matches a row named "UserName" or one whose description
				// contains "User".
				var containsNameFilter = foundName.Contains(filter, StringComparison.CurrentCultureIgnoreCase);
				var containsDescriptionFilter = foundDescription.Contains(filter, StringComparison.CurrentCultureIgnoreCase);

				if (containsNameFilter || containsDescriptionFilter)
					result.Add((foundName, foundDescription));
				
				return false;
			});
			
			return result;
		}
		
		public bool FocusSearchResultIfFound(string variable)
		{
			if (!CheckIfExists(variable, out var iter))
				return false;

			// The iterator found belongs to the store and must be mapped to the sort model before
			// the tree's selection accepts it.
			tvVariables.Selection.SelectIter(sortVariables.ConvertChildIterToIter(iter));
			return true;
		}

		protected void AddVariable(string name, string description, bool supportTitle, bool checkIfExists = false)
		{
			if (checkIfExists && CheckIfExists(name, out _))
				return;

			// The same checked icon is stored for every row; only the supported flag in column 2
			// differs.
			storeVariables.AppendValues(name, description, supportTitle, ImageResources.GetSvgSmallImage(SvgNames.Checked).ToPixbuf());
		}

		bool CheckIfExists(string variable, out TreeIter iter)
		{
			var found = false;
			// Stays TreeIter.Zero when no row matches.
			var foundIter = TreeIter.Zero;
			storeVariables.Foreach((model, _, treeIter) =>
			{
				var value = model.GetValue(treeIter, 0) as string;
				if (value == null)
					return false;
					
				// Returning true ends the walk at the first match, so found stays true and
				// foundIter holds that row; otherwise found is reset on each row and ends false.
				found = variable == value;
				if (found)
					foundIter = treeIter;
				return found;
			});

			iter = foundIter;
			return found;
		}

		private void OnActivated(object sender, RowActivatedArgs args)
		{
			// Forwards row activation to the VariableSelected callback with the tree's own sender
			// and arguments.
			VariableSelected(sender, args);
		}
	}
}
