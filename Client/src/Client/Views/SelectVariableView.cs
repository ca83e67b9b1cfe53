/*
 * A box holding a sortable list of variables. Each row holds a name, a description, a supported
 * flag and a shared check icon. The public constructor adds the variables that match a mode, then
 * appends extra sets for some modes. Rows are stored in storeVariables and shown through the
 * sortVariables sort model, so store iterators must be converted before they are selected in the
 * view. Search and lookup walk the store in insertion order. Activating a row forwards the event
 * to VariableSelected.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views
{
    public class SelectVariableView : Box
    {
        /// <summary>
        /// Store column indices; AppendValues in AddVariable must pass values in this order.
        /// </summary>
        protected const int TREE_COLUMN_VARIABLE = 0;
        protected const int TREE_COLUMN_DESCRIPTION = 1;
        protected const int TREE_COLUMN_SUPPORTED = 2;

        [Builder.Object] private readonly TreeView tvVariables;
        [Builder.Object] private readonly ListStore storeVariables;
        [Builder.Object] private readonly TreeModelSort sortVariables;

        /// <summary>
        /// The chained parameterless constructor runs first, so the store and sort model exist
        /// before any row is added.
        /// </summary>
        public SelectVariableView(VariableMode variableMode, bool includeSession) : this()
        {
            foreach (var variable in VariableManager.Variables)
            {
                if (!variable.IsSupportedMode(variableMode))
                {
                    continue;
                }

                // Without session variables, only those in the "Global" group are kept.
                if (!includeSession && variable.GroupName != "Global")
                {
                    continue;
                }

                this.AddVariable(variable.GetFormatedName(variableMode), variable.Description, variable.SupportAddhoc);
            }

            if (variableMode == VariableMode.Document)
            {
                if (includeSession)
                {
                    foreach (var variable in VariableManager.GetDefaultVariables())
                    {
                        this.AddVariable(variable.Key, variable.Value, false);
                    }
                }
            }
            
            if (variableMode == VariableMode.Group)
            {
                foreach (var variable in VariableManager.GetParentVariables())
                {
                    this.AddVariable(variable.Key, variable.Value, false);
                }
            }

            if (variableMode == VariableMode.LinkedOwner)
            {
                foreach (var variable in VariableManager.GetLinkedOwnerVariables())
                {
                    this.AddVariable(variable.Key, variable.Value, false);
                }
            }
            
            if (variableMode == VariableMode.EmbeddedPlaceholder)
            {
                // Duplicates are dropped in this order: private vault, data source root, data
                // source settings, options. The earliest name wins, including names already added
                // from VariableManager.Variables.
                if (VariableManager.HasPrivateVaultVariables(EngineCurrencyManager.PrivateVaultEngine))
                {
                    foreach (var variable in PrivateConnectionManager.Engine.RootConnection.Root.Variables)
                    {
                        this.AddVariable(variable.Name, variable.Description, false, true);
                    }
                }

                if (EngineCurrencyManager.DataSourceEngine.HasRootConnection)
                {
                    foreach (var variable in EngineCurrencyManager.DataSourceEngine.RootConnection.Root.Variables)
                    {
                        this.AddVariable(variable.Name, variable.Description, false, true);
                    }
                }

                foreach (var variable in ConnectionManager.DataSourceSettings.DataSourceVariables)
                {
                    this.AddVariable(variable.Name, variable.Description, false, true);
                }

                foreach (var variable in OptionManager.Options.VariablesArray)
                {
                    this.AddVariable(variable.Name, variable.Value, false, true);
                }

                // The picker hides itself when the store ends up with no rows.
                this.Visible = this.storeVariables.GetIterFirst(out TreeIter _);
            }
        }

        protected SelectVariableView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectVariableView(Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectVariableView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Rows are shown sorted by variable name in ascending order.
            this.sortVariables.SetSortColumnId(TREE_COLUMN_VARIABLE, SortType.Ascending);
        }

        public Action<object, EventArgs> VariableSelected { get; set; }

        public string SelectedVariable
        {
            get
            {
                // Returns null when no row is selected; model is the sort model, so the iterator
                // is read through it.
                if (!this.tvVariables.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, TREE_COLUMN_VARIABLE) as string;
            }
        }

        /// <summary>
        /// Gets the inner TreeView control. Do not remove it from its parent as this will prevent this control from operating properly.
        /// </summary>
        protected TreeView TvVariables => this.tvVariables;

        /// <summary>
        /// Matches a case-insensitive substring of the name or description in the current culture;
        /// an empty filter matches every row. Results come back in insertion order, not display
        /// order.
        /// </summary>
        public IEnumerable<(string Variable, string Description)> SearchVariables(string filter)
        {
            var result = new List<(string, string)>();

            this.storeVariables.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, TREE_COLUMN_VARIABLE) is not string variable ||
                    model.GetValue(iter, TREE_COLUMN_DESCRIPTION) is not string description)
                {
                    // Rows with a non-string name or description are skipped; returning false
                    // keeps Foreach going.
                    return false;
                }

                if (variable.Contains(filter, StringComparison.CurrentCultureIgnoreCase) ||
                    description.Contains(filter, StringComparison.CurrentCultureIgnoreCase))
                {
                    result.Add((variable, description));
                }

                return false;
            });

            return result;
        }

        public bool FocusSearchResultIfFound(string variable)
        {
            if (!this.CheckIfExists(variable, out TreeIter foundIter))
            {
                return false;
            }

            // The store iterator must be converted to the sort model's iterator before the view
            // can select it; if nothing matches, the current selection is left unchanged.
            this.tvVariables.Selection.SelectIter(this.sortVariables.ConvertChildIterToIter(foundIter));
            return true;
        }

        protected void AddVariable(string name, string description, bool supportTitle, bool checkIfExists = false)
        {
            // Only the embedded placeholder sources ask for this check, because only they may
            // repeat names.
            if (checkIfExists && this.CheckIfExists(name, out _))
            {
                return;
            }

            this.storeVariables.AppendValues(name, description, supportTitle,
                ImageResources.GetSvgSmallImage(SvgNames.Checked, ImagePaletteType.ToolbarIconColor).ToPixbuf());
        }

        /// <summary>
        /// Exact, case-sensitive name match. Returning true stops Foreach at the first hit. When
        /// nothing matches, iter is TreeIter.Zero.
        /// </summary>
        private bool CheckIfExists(string variable, out TreeIter iter)
        {
            bool found = false;
            TreeIter foundIter = TreeIter.Zero;
            this.storeVariables.Foreach((model, _, treeIter) =>
            {
                if (model.GetValue(treeIter, TREE_COLUMN_VARIABLE) is not string name)
                {
                    return false;
                }

                found = variable == name;
                if (found)
                {
                    foundIter = treeIter;
                }

                return found;
            });
            iter = foundIter;
            return found;
        }

        private void OnActivated(object sender, RowActivatedArgs args)
        {
            // VariableSelected must be assigned before any row can be activated; the sender and
            // row arguments are passed on unchanged.
            this.VariableSelected(sender, args);
        }
    }
}
