/*
 * Lets the user pick a variable from tabbed lists, one SelectVariableView per included variable
 * kind on a Stack. A search box looks across all kinds at once. At construction each view's
 * variables are copied into a flat search store of variable and description pairs, which is
 * filtered live by the search text and shown in a popover. Activating a search hit asks the views
 * to focus it and switches the stack to the matching page. The chosen variable is always the
 * visible view's selection, returned with Ok or copied to the clipboard with Close.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Views;
using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    public partial class SelectVariableWindow : BaseModalDialog
    {
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly Stack stackVariable;
        [Builder.Object] private readonly TreeView tvSearchVariable;
        [Builder.Object] private readonly TreeModelSort sortSearchVariable;
        [Builder.Object] private readonly TreeModelFilter filterSearchVariable;
        [Builder.Object] private readonly ListStore storeSearchVariable;
        [Builder.Object] private readonly Popover popSearch;
        
        private readonly SelectVariableParameter parameter;
        
        public SelectVariableWindow() : this(new SelectVariableParameter(true))
        {
        }

        public SelectVariableWindow(SelectVariableParameter parameter) : this(parameter, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// One variable view a kind the parameter includes, each a page of the stack under the kind's name (the
        /// views keep session variables when the parameter includes them); the search store then holds every
        /// view's variables.
        /// </summary>
        private SelectVariableWindow(SelectVariableParameter parameter, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectVariableWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.parameter = parameter;

            // The array order fixes the order of the stack pages; a kind whose flag is false gets
            // no page.
            var modes = new (bool Include, VariableMode Mode)[]
            {
                (parameter.IncludeSession, VariableMode.Session),
                (parameter.IncludeGlobal, VariableMode.Global),
                (parameter.IncludeEnvironment, VariableMode.Environment),
                (parameter.IncludeCustom, VariableMode.Custom),
                (parameter.IncludeParent, VariableMode.Parent),
                (parameter.IncludeCompany, VariableMode.Company),
                (parameter.IncludeComputer, VariableMode.Computer),
                (parameter.IncludeCustomer, VariableMode.Customer),
                (parameter.IncludeDatabase, VariableMode.Database),
                (parameter.IncludeDomain, VariableMode.Domain),
                (parameter.IncludeIdentity, VariableMode.Identity),
                (parameter.IncludeSite, VariableMode.Site),
                (parameter.IncludeSoftware, VariableMode.Software),
            };

            foreach (var (include, mode) in modes.Where(m => m.Include))
            {
                stackVariable.AddTitled(new SelectVariableView(mode, parameter.IncludeSession), mode.ToString(), mode.ToString());
            }

            // The filter function is in place before the store is filled. Foreach then visits the
            // pages added above, so each view is subscribed and copied once.
            filterSearchVariable.VisibleFunc = searchVariableFilterFunc;
            stackVariable.Foreach(OnAddContainerToSearchStore);
        }

        /// <summary>
        /// Columns of storeSearchVariable: the variable name, then its description.
        /// </summary>
        private const int TREE_SEARCH_COLUMN_VARIABLE = 0;
        private const int TREE_SEARCH_COLUMN_DESCRIPTION = 1;

        public string SelectedVariable
        {
            get
            {
                // Null when the visible page is not a SelectVariableView or when that view's own
                // SelectedVariable is null.
                return (stackVariable.VisibleChild as SelectVariableView)?.SelectedVariable;
            }
        }

        /// <summary>
        /// Also runs for VariableSelected from any view; the sender is ignored and the visible
        /// view's selection is used.
        /// </summary>
        private void OnSelected(object sender, EventArgs args)
        {
            if (SelectedVariable == null)
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        /// <summary>
        /// After copying, ends the dialog with Close rather than Ok; an empty selection leaves the
        /// dialog open.
        /// </summary>
        private void OnCopyToClipboard(object sender, EventArgs args)
        {
            var v = SelectedVariable;
            if (string.IsNullOrEmpty(v))
            {
                return;
            }
            ClipboardManager.Copy(v);
            Respond(ResponseType.Close);
            Hide();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            // Refilter runs first so the popover opens on the current matches; whitespace-only
            // text closes the popover.
            this.filterSearchVariable.Refilter();
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                popSearch.Popdown();
            }
            else
            {
                popSearch.Popup();
            }
        }
        
        private void OnSearchMatchSelected(object sender, RowActivatedArgs args)
        {
            // The path belongs to the tree view's own model, so it is resolved through that model
            // rather than through the underlying store.
            if (!this.tvSearchVariable.Model.GetIter(out var iter, args.Path))
            {
                return;
            }

            if (!(this.tvSearchVariable.Model.GetValue(iter, TREE_SEARCH_COLUMN_VARIABLE) is string variable))
            {
                return;
            }

            // The loop does not stop at the first hit: every view is asked, and if several hold
            // the variable, the last one that finds it ends up visible.
            foreach (var widget in stackVariable.Children)
            {
                if (!(widget is SelectVariableView view))
                {
                    continue;
                }

                if (view.FocusSearchResultIfFound(variable))
                {
                    stackVariable.VisibleChild = view;
                    popSearch.Popdown();
                }
            }
        }

        /// <summary>
        /// Rows missing a string in either column are hidden. Matching is a case-insensitive
        /// substring test on name or description, so empty search text shows every row.
        /// </summary>
        private bool searchVariableFilterFunc(ITreeModel model, TreeIter iter)
        {
            if (!(model.GetValue(iter, TREE_SEARCH_COLUMN_VARIABLE) is string variable && model.GetValue(iter, TREE_SEARCH_COLUMN_DESCRIPTION) is string desc))
            {
                return false;
            }

            return variable.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase) || desc.Contains(this.txtSearch.Text, StringComparison.CurrentCultureIgnoreCase);
        }

        private void OnAddContainerToSearchStore(Widget w)
        {
            if (!(w is SelectVariableView view))
            {
                return;
            }

            view.VariableSelected += OnSelected;

            // Called with an empty query to collect the view's variables; the store is filled once
            // here and is not rebuilt later.
            foreach (var item in view.SearchVariables(string.Empty))
            {
                var variable = item.Item1;
                var description = item.Item2;

                this.storeSearchVariable.AppendValues(variable, description);
            }
        }
    }
}
