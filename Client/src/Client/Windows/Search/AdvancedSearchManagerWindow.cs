/*
 * Lists the saved advanced searches and lets the user pick one to load, edit, delete, export to
 * XML or import from XML. Rows come from OptionManager.Options into storeSessions, which the tree
 * view shows through sortedModel, sorted by name. Every change rebuilds the whole store and
 * reselects the first sorted row, because clearing the store drops the selection. Button
 * sensitivity follows the selection. Load, or a row activation while Load is enabled, stores the
 * chosen entry in SelectedSearchItemParameters and closes the dialog with an Ok response.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Search
{
    public class AdvancedSearchManagerWindow : BaseModalDialog
    {
        private const string DEFAULT_FILE_NAME = "AdvancedSearchParameters.xml";
        /// <summary>
        /// Store layout: column 0 holds the name, 1 the description and 2 the SearchItemParameters
        /// object itself, matching the AppendValues order in LoadListView.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 0;
        private const int MODEL_VALUE_COLUMN_ID = 2;

        #region Widgets
        [Builder.Object] private readonly Button butLoad;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butExport;
        [Builder.Object] private readonly Button butImport;
        [Builder.Object] private readonly TreeView tvSessions;
        [Builder.Object] private readonly TreeModelSort sortedModel;
        [Builder.Object] private readonly TreeStore storeSessions;
        #endregion

        public AdvancedSearchManagerWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedSearchManagerWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(AdvancedSearchManagerWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // Sorts the view ascending by name while the store keeps insertion order, so iterators
            // taken from the view must be converted before reading storeSessions.
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            LoadListView();
            SelectFirstItem();
        }

        /// <summary>
        /// Set only by LoadSearchItem; it stays null unless a row was selected when Load ran.
        /// </summary>
        public SearchItemParameters SelectedSearchItemParameters
        {
            get;
            private set;
        }

        private SearchItemParameters CurrentSearchItemParameters
        {
            get
            {
                // The selection iterator belongs to sortedModel, and ConvertIterToChildIter maps
                // it to the matching storeSessions row; for example, the first visible row may be
                // the third one appended.
                if (tvSessions.Selection.GetSelected(out TreeIter iter))
                {
                    return storeSessions.GetValue(sortedModel.ConvertIterToChildIter(iter), MODEL_VALUE_COLUMN_ID) as SearchItemParameters;
                }

                return null;
            }
        }

        private void LoadListView()
        {
            storeSessions.Clear();

            foreach (SearchItemParameters searchItem in OptionManager.Options.SavedSearchItemParametersArray)
            {
                storeSessions.AppendValues(searchItem.Name,
                    searchItem.Description,
                    searchItem);
            }

            // Clearing the store removed any selection, so this leaves the selection-dependent
            // buttons disabled until a row is selected again.
            SetControlStates();
        }

        private void LoadSearchItem()
        {
            SearchItemParameters searchItemParameters = CurrentSearchItemParameters;

            if (searchItemParameters == null)
            {
                return;
            }

            SelectedSearchItemParameters = searchItemParameters;
        }

        private void SelectFirstItem()
        {
            // Reads the view's sorted model, so the first row is the alphabetically first name; an
            // empty list selects nothing.
            if (tvSessions.Model.GetIterFirst(out TreeIter iter))
            {
                tvSessions.Selection.SelectIter(iter);
            }
        }

        private void SetControlStates()
        {
            // Edit, Delete, Export and Load all need a selected row, while Import is left enabled
            // because it works without one.
            butEdit.Sensitive = butDelete.Sensitive = butExport.Sensitive = tvSessions.Selection.CountSelectedRows() > 0;
            butLoad.Sensitive = butEdit.Sensitive;
        }

        private void OnEdit(object sender, EventArgs args)
        {
            // Acts only when exactly one row is selected, the case CurrentSearchItemParameters
            // resolves.
            if (tvSessions.Selection.CountSelectedRows() != 1)
            {
                return;
            }

            SearchItemParameters searchParameters = CurrentSearchItemParameters;

            if (searchParameters == null)
            {
                return;
            }

            // Runs the editor modally in edit mode and disposes it before reloading, so a new name
            // or description shows up. The reload also moves the selection back to the first row.
            AdvancedSearchEditorWindow window = new AdvancedSearchEditorWindow(searchParameters, true);
            window.Run();
            window.Dispose();

            LoadListView();
            SelectFirstItem();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (tvSessions.Selection.CountSelectedRows() != 1)
            {
                return;
            }

            // Confirmation comes before the selection is read; declining leaves the list
            // untouched.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems)))
            {
                return;
            }

            SearchItemParameters searchParameters = CurrentSearchItemParameters;

            if (searchParameters == null)
            {
                return;
            }

            // Removes the entry from the saved options list, then rebuilds the view from the
            // options.
            OptionManager.Options.SavedSearchItemParametersList.Remove(searchParameters);
            LoadListView();
            SelectFirstItem();
        }

        private void OnExport(object sender, EventArgs args)
        {
            if (tvSessions.Selection.CountSelectedRows() != 1)
            {
                return;
            }

            SearchItemParameters exportedSearchItem = CurrentSearchItemParameters;

            if (exportedSearchItem == null)
            {
                return;
            }
            
            // The selected item is captured before the panel opens and reported through the
            // callback; an empty path exports nothing, otherwise exactly that one item is written.
            UIManager.ShowSavePanel(FilterConsts.XML_FILTER, DEFAULT_FILE_NAME, filePath =>
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                AdvancedSearchManager.ExportSearchParameters(filePath, new[] { exportedSearchItem });
            });
        }

        private void OnImport(object sender, EventArgs args)
        {
            // Single-file open panel: only the first returned path is imported, and the list is
            // rebuilt afterwards so imported entries appear.
            UIManager.ShowOpenPanel(FilterConsts.XML_FILTER, false, fileNames =>
            {
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    return;
                }

                string filePath = fileNames[0];

                if (string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                AdvancedSearchManager.ImportSearchParameters(filePath);
                LoadListView();
                SelectFirstItem();
            });
        }

        private void OnLoad(object sender, EventArgs args)
        {
            LoadSearchItem();

            // Load is enabled only with a selection, so LoadSearchItem normally finds one before
            // the dialog ends the caller's Run with Ok.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Row activation reuses the Load button's click, so both paths go through OnLoad and
            // respect the same enabled state.
            if (butLoad.Sensitive)
            {
                butLoad.Click();
            }
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
