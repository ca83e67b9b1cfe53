/*
 * Runs the manager sheet for saved advanced searches. It lists every saved search parameter set,
 * lets the user delete, edit, export and import them, and reports the chosen set back to the
 * dialog host. LoadList rebuilds the model array from the options. Each action that changes the
 * saved list calls LoadList again, so anything bound to that array sees the new content. The
 * Activated handler turns the acList selection into the hasSelection and EnableLoadEdit flags and
 * the OK button state. OnBeforeOKClick or a row double-click stores the pick in
 * SelectedSearchItemParameters, which can be read after the dialog closes.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using AppKit;
    using Foundation;
    using Client;
    using Client.ManagersUI;
    using Core;
    using Core.Graphics;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using System.Windows.Forms;
    using ObjCRuntime;
    using Utils;
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so nibs and AppKit can
    /// refer to it.
    /// </summary>
    [Register("AdvancedSearchManagerViewController")]
    public class AdvancedSearchManagerViewController : BaseViewController
    {
        #region Variables

        /// <summary>
        /// Backs hasSelection; it is true when at least one row is selected in acList.
        /// </summary>
        private bool _hasSelection;
        /// <summary>
        /// Backs EnableLoadEdit; it is true only when exactly one row is selected.
        /// </summary>
        private bool _enableLoadEdit;
        /// <summary>
        /// Backs SearchItemListModel. LoadList replaces this array as a whole and never edits it in
        /// place.
        /// </summary>
        private SearchItemParametersModel[] _searchItemListModel;
        private NSIndexSet _searchItemSelectedIndexes;

        #endregion

        #region Constructors

        #region Designer Constructors

        public AdvancedSearchManagerViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public AdvancedSearchManagerViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Loads the AdvancedSearchManagerView nib from the main bundle, which connects the outlets
        /// below.
        /// </summary>
        public AdvancedSearchManagerViewController() : base("AdvancedSearchManagerView", NSBundle.MainBundle)
        {

        }

        #endregion

        #endregion

        #region Outlets

        #region CocoaOutlets

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }

        #endregion

        #region CocoaActions

        [Action("butDelete_Click:")]
        private void button_Delete(NSObject sender)
        {
            // Copies the array controller's current selection into managed models. Nothing happens
            // if the selection is empty or the user declines the confirmation.
            SearchItemParametersModel[] selectedItems = Foundation.NSArray.FromNSObjects(this.acList.SelectedObjects).ToManagedArray<SearchItemParametersModel>();
            if (selectedItems.Length == 0) return;
            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) == false)
            {
                return;
            }

            foreach (SearchItemParametersModel model in selectedItems)
            {
                // Each model wraps a saved SearchItemParameters, so removing that wrapped object
                // takes the entry out of the saved options list.
                bool removed = OptionManager.Options.SavedSearchItemParametersList.Remove(model.SearchParameters);
            }

            // Rebuilds the model array from the options so the deleted entries drop out of the
            // list.
            LoadList();
        }

        [Action("butEdit_Click:")]
        private void button_Edit(NSObject sender)
        {
            SearchItemParametersModel[] items = Foundation.NSArray.FromNSObjects(this.acList.SelectedObjects).ToManagedArray<SearchItemParametersModel>();

            // Editing needs exactly one selected row; with none or several the action does
            // nothing.
            if (items.Length == 1)
            {
                // Opens the editor as a sheet on the selected item's own parameters. The list is
                // reloaded whatever the dialog result is.
                DialogResult result = DialogHelper.RunSheetForController(new AdvancedSearchEditorViewController(items[0].SearchParameters, true));
                LoadList();
            }
        }

        [Action("butExport_Click:")]
        private void button_Export(NSObject sender)
        {
            // The selection is captured before the save panel opens, and the callback exports
            // those captured models.
            SearchItemParametersModel[] selectedItems = Foundation.NSArray.FromNSObjects(acList.SelectedObjects).ToManagedArray<SearchItemParametersModel>();
            if (selectedItems.Length == 0) return;

            DialogHelper.ShowSavePanel(FilterConsts.XML_FILTER, string.Empty, true, true, delegate (string filename)
            {
                // A null filename means no file was chosen, and nothing is written.
                if (filename == null) return;

                List<SearchItemParameters> parameters = new List<SearchItemParameters>();
                foreach (SearchItemParametersModel model in selectedItems)
                {
                    parameters.Add(model.SearchParameters);
                }

                // Only the selected parameter sets are written, in the order acList returned them.
                Kernel.AdvancedSearchService.ExportSearchParameters(filename, parameters.ToArray());
            });
        }

        [Action("butImport_Click:")]
        private void button_Import(NSObject sender)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.XML_FILTER, false, delegate (string[] files)
            {
                // Null means nothing was picked. Otherwise only the first file is imported, and
                // the list is then reloaded to show the new entries.
                if (files == null) return;
                Kernel.AdvancedSearchService.ImportSearchParameters(files[0]);
                LoadList();

            });
        }

        #endregion

        /// <summary>
        /// Frees all unmanaged outlets.
        /// </summary>
        private void DisposeOutlets()
        {
            // Each outlet is disposed and set to null, so a second call finds nothing to free.
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.acList != null)
            {
                this.acList.Dispose();
                this.acList = null;
            }

            if (this.tvList != null)
            {
                this.tvList.Dispose();
                this.tvList = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exported for key-value observing: the setter wraps the change in WillChangeValue and
        /// DidChangeValue, so observers of enableLoadEdit are notified.
        /// </summary>
        [Export("enableLoadEdit")]
        public bool EnableLoadEdit
        {
            get { return _enableLoadEdit; }
            set
            {
                this.WillChangeValue("enableLoadEdit");
                _enableLoadEdit = value;
                this.DidChangeValue("enableLoadEdit");
            }
        }

        /// <summary>
        /// Assigning through this property notifies observers of searchItemListModel, which lets
        /// bindings to that key pick up a new list.
        /// </summary>
        [Export("searchItemListModel")]
        public SearchItemParametersModel[] SearchItemListModel
        {
            get { return _searchItemListModel; }
            set
            {
                this.WillChangeValue("searchItemListModel");
                _searchItemListModel = value;
                this.DidChangeValue("searchItemListModel");
            }
        }

        [Export("searchItemSelectedIndexes")]
        public NSIndexSet SearchItemSelectedIndexes
        {
            get { return _searchItemSelectedIndexes; }
            set
            {
                this.WillChangeValue("searchItemSelectedIndexes");
                _searchItemSelectedIndexes = value;
                this.DidChangeValue("searchItemSelectedIndexes");
            }
        }

        /// <summary>
        /// Holds the parameters picked by OnBeforeOKClick or a double-click. It is never cleared
        /// here, so it keeps its last value.
        /// </summary>
        public SearchItemParameters SelectedSearchItemParameters { get; set; }

        #endregion

        #region AwakeFromNib

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The flags are set through their fields, so no change notifications fire for these
            // initial false values.
            this._hasSelection = false;
            this._enableLoadEdit = false;
            this.headerView.Title = UIResources.FrmAdvancedSearchManager_WizardTitle;
            this.headerView.Image = ImageResources.RibbonAdvancedSearchLarge;
            // DialogHost is null when the view is not hosted in a dialog; the Activated handler
            // below checks for that too.
            if (this.DialogHost != null)
            {
                // Relabels the host dialog's OK button as the load action.
                this.DialogHost.OKButton.Title = UIResources.butLoad;
            }
            // Fills the list before the table's handlers are attached.
            LoadList();

            tvList.DoubleClick += Tv_List_DoubleClick;
            this.tvList.Activated += (sender, e) =>
                {
                    // Recomputes the flags from the controller's selection each time the table's
                    // Activated event fires. For example, 1 selected row gives true and true, 2
                    // rows give true and false, and 0 rows give false for both.
                    this.hasSelection = this.acList.SelectedObjects.Length > 0;
                    this.EnableLoadEdit = this._hasSelection && this.acList.SelectedObjects.Length < 2;
                    if (this.DialogHost != null)
                    {
                        // The OK (load) button is enabled only for a single selection.
                        this.DialogHost.OKButton.Enabled = _enableLoadEdit;
                    }
                };
            
        }


        

        /// <summary>
        /// Gives typed access to the controller's view; the cast throws if the view is of another
        /// type.
        /// </summary>
        public AdvancedSearchManagerView View
        {

            get { return (AdvancedSearchManagerView)base.View; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Private flag that sends change notifications, exported as hasSelection. After
        /// AwakeFromNib, the Activated handler is its only writer.
        /// </summary>
        [Export("hasSelection")]
        private bool hasSelection
        {
            get { return _hasSelection; }
            set
            {
                this.WillChangeValue("hasSelection");
                _hasSelection = value;
                this.DidChangeValue("hasSelection");
            }
        }

        /// <summary>
        /// Wraps each saved parameter set in a new model, in the order of
        /// SavedSearchItemParametersArray, and publishes them in one assignment. With no saved
        /// searches, the list becomes an empty array.
        /// </summary>
        public void LoadList()
        {
            List<SearchItemParametersModel> models = new List<SearchItemParametersModel>();
            foreach (SearchItemParameters param in OptionManager.Options.SavedSearchItemParametersArray)
            {
                models.Add(new SearchItemParametersModel(param));
            }

            SearchItemListModel = models.ToArray();
        }

        public override bool OnBeforeOKClick()
        {
            // Copies the first selected item's parameters before the base check runs. With no
            // selection, the previous value is kept.
            var selectedItems = Foundation.NSArray.FromNSObjects(this.acList.SelectedObjects).ToManagedArray<SearchItemParametersModel>();
            if (selectedItems.Length > 0)
            {
                this.SelectedSearchItemParameters = selectedItems[0].SearchParameters;
            }

            return base.OnBeforeOKClick();
        }

        void Tv_List_DoubleClick(object sender, EventArgs e)
        {
            // ClickedRow is -1 when the double-click did not land on a row, and then nothing
            // happens.
            nint row = tvList.ClickedRow;
            if (row == -1) return;
            // Indexes the controller's arranged objects by the clicked row, so the current sort
            // order of the table is respected.
            var items = Foundation.NSArray.FromNSObjects(this.acList.ArrangedObjects()).ToManagedArray<SearchItemParametersModel>();
            SearchItemParametersModel model = items[(long)row];
            // Stores the clicked item's parameters and closes the dialog with OK, the same result
            // as pressing the load button.
            SelectedSearchItemParameters = model.SearchParameters;
            this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        



        #endregion
    }


}
