/*
 * Dialog that lists saved searches from OptionManager.Options, sorted by name, and lets the user
 * load, edit, delete, export or import them. Rows live in storeSessions as name, description and
 * item, but the view shows them through sortedModel, so selected iterators must be converted
 * before the store is read. Every change rebuilds the whole list, selects the first sorted row
 * again and recomputes which buttons are enabled. Loading copies the selected item into
 * SelectedSearchItemParameters before responding Ok and hiding.
 */
namespace Client.Windows.AdvancedSearch
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.Utils;
    using Gtk;
    using System;

    using Client.Helpers;

    using UI = Gtk.Builder.ObjectAttribute;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public class AdvancedSearchManagerWindow : BaseModalDialog
    {
        /// <summary>
        /// Default file name offered by the export save panel.
        /// </summary>
        private const string DEFAULT_FILE_NAME = "AdvancedSearchParameters.xml";

        private const int MODEL_NAME_COLUMN_ID = 0;
        /// <summary>
        /// Store column that holds the SearchItemParameters object; columns 0 and 1 hold its name
        /// and description.
        /// </summary>
        private const int MODEL_VALUE_COLUMN_ID = 2;

        [UI] private readonly Button butLoad = null;
        [UI] private readonly Button butEdit = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly Button butExport = null;
        [UI] private readonly Button butImport = null;

        [UI] private readonly TreeView tvSessions = null;
        [UI] private readonly TreeModelSort sortedModel = null;
        [UI] private readonly TreeStore storeSessions = null;

        public AdvancedSearchManagerWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AdvancedSearchManagerWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Sorts ascending on the name column, so "first item" below means the alphabetically
            // first name.
            this.sortedModel.SetSortColumnId(0, SortType.Ascending);

            LoadListView();
            SelectFirstItem();
        }

        public SearchItemParameters SelectedSearchItemParameters { get; private set; }

        /// <summary>
        /// Returns the item of the selected row, or null when nothing is selected.
        /// </summary>
        private SearchItemParameters CurrentSearchItemParameters
        {
            get
            {
                if (tvSessions.Selection.GetSelected(out var iter))
                {
                    // The selection yields an iterator into sortedModel, and
                    // ConvertIterToChildIter maps it to the matching storeSessions row; a sorted
                    // iterator read straight from the store could point at a different row.
                    var loadItem = this.storeSessions.GetValue(sortedModel.ConvertIterToChildIter(iter), 2) as SearchItemParameters;
                    return loadItem;
                }

                return null;
            }
        }

        private void LoadListView()
        {
            // Clearing first keeps rows from doubling on each reload; the selection is lost, so
            // callers select a row again afterwards.
            storeSessions.Clear();
            foreach (var item in OptionManager.Options.SavedSearchItemParametersArray)
            {
                this.storeSessions.AppendValues(
                    item.Name,
                    item.Description,
                    item
                );
            }

            // Runs after the rebuild so the buttons match the new list, which may be empty.
            SetControlStates();
        }

        private void LoadSearchItem()
        {
            var loadItem = CurrentSearchItemParameters;
            // Without a selection, SelectedSearchItemParameters keeps its previous value, which is
            // null until something has been loaded.
            if (loadItem == null) return;

            SelectedSearchItemParameters = loadItem;
        }

        private void SelectFirstItem()
        {
            // Uses the view's model, which is the sorted one, so the row selected is the first by
            // name; an empty list selects nothing.
            if (tvSessions.Model.GetIterFirst(out var iter))
            {
                tvSessions.Selection.SelectIter(iter);
            }
        }

        private void SetControlStates()
        {
            // All four row actions need a selected row; import is not touched here.
            butEdit.Sensitive = butDelete.Sensitive = butExport.Sensitive =  butLoad.Sensitive = this.tvSessions.Selection.CountSelectedRows() > 0;
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (tvSessions.Selection.CountSelectedRows() != 1) return;

            var entity = CurrentSearchItemParameters;
            if (entity == null) return;

            var window = new AdvancedSearchEditorWindow(entity, true);
            window.Run();
            window.Destroy();
            LoadListView();
            SelectFirstItem();
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (this.tvSessions.Selection.CountSelectedRows() != 1) return;

            // The confirmation comes before the item is read, so cancelling leaves the options
            // list unchanged.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems))) return;


            var item = CurrentSearchItemParameters;

            if (item == null) return;

            OptionManager.Options.SavedSearchItemParametersList.Remove(item);
            LoadListView();
            SelectFirstItem();
        }

        private void OnExport(object sender, EventArgs args)
        {
            if (this.tvSessions.Selection.CountSelectedRows() != 1) return;

            var saveItem = CurrentSearchItemParameters;

            if (saveItem == null) return;

            UIManager.ShowSavePanel(FilterConsts.XML_FILTER, DEFAULT_FILE_NAME,
                filePath =>
                {
                    // An empty path means the save panel returned no file, and nothing is written.
                    if (string.IsNullOrEmpty(filePath)) return;
                    // Only the selected search is exported, wrapped in a one-element array.
                    AdvancedSearchManager.ExportSearchParameters(filePath, new [] {saveItem});
                });
        }

        private void OnImport(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.XML_FILTER, false, fileNames =>
            {
                if (ArrayUtils.IsNullOrEmpty(fileNames)) return;

                // Only the first chosen file is imported.
                var fileName = fileNames[0];
                if (string.IsNullOrEmpty(fileName)) return;

                AdvancedSearchManager.ImportSearchParameters(fileName);
                LoadListView();
                SelectFirstItem();
            });
        }

        private void OnLoad(object sender, EventArgs args)
        {
            LoadSearchItem();
            // Responds Ok even when LoadSearchItem found no selection; callers read
            // SelectedSearchItemParameters to tell the cases apart.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Row activation reuses the Load button's handler, but only while that button is
            // enabled, meaning a row is selected.
            if (butLoad.Sensitive)
                butLoad.Click();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
