/*
 * Lists the saved searches and lets the user import more from an XML file or pick one to load.
 * LoadList wraps each saved search from the options in a model and publishes the array through a
 * key-value-observed property. Table activation recomputes hasSelection and enableLoadEdit from
 * the array controller's selection, and enableLoadEdit gates both the OK button and dismissal by
 * double-click. Import hands the chosen file to the service and then reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views.Wizard;
using Daldevel.Utils.Mac;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdvancedSearchManagerView")]
    public class AdvancedSearchManagerView : Client.BaseView
    {
        public AdvancedSearchManagerView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AdvancedSearchManagerView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("AdvancedSearchManagerViewController")]
    public class AdvancedSearchManagerViewController : Client.BaseViewController
    {
        #region Vars
 
        private bool _enableLoadEdit;
        private bool _hasSelection;
        private Client.SearchItemParametersModel[] _searchItemListModel;
        private NSIndexSet _searchItemSelectedIndexes;
        /// <summary>
        /// Plain property with no change notification, unlike the exported ones.
        /// </summary>
        private SearchItemParameters _selectedSearchItemParameters;

        public AdvancedSearchManagerViewController( IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public AdvancedSearchManagerViewController(NSCoder coder) : base(coder){}

        public AdvancedSearchManagerViewController() : base(nameof(AdvancedSearchManagerViewController), NSBundle.MainBundle)
        {}

        [Export("enableLoadEdit")]
        public bool EnableLoadEdit
        {
            get { return _enableLoadEdit; }
            set
            {
                WillChangeValue("enableLoadEdit");
                _enableLoadEdit = value;
                DidChangeValue("enableLoadEdit");
            }
        }

       
        [Export("searchItemListModel")]
        public Client.SearchItemParametersModel[] SearchItemListModel
        {
            get { return _searchItemListModel; }
            set
            {
                WillChangeValue("searchItemListModel");
                _searchItemListModel = value;
                DidChangeValue("searchItemListModel");
            }
        }

        [Export("searchItemSelectedIndexes")]
        public NSIndexSet SearchItemSelectedIndexes
        {
            get { return _searchItemSelectedIndexes; }
            set
            {
                WillChangeValue("searchItemSelectedIndexes");
                _searchItemSelectedIndexes = value;
                DidChangeValue("searchItemSelectedIndexes");
            }
        }
        
        public SearchItemParameters SelectedSearchItemParameters
        {
            get => _selectedSearchItemParameters;
            set => _selectedSearchItemParameters = value;
        }

        /// <summary>
        /// Private property exported as "hasSelection"; setting it notifies observers, while
        /// writing _hasSelection directly, as AwakeFromNib does, does not.
        /// </summary>
        [Export("hasSelection")]
        bool _hasListSelection
        {
            get => _hasSelection;
            set
            {
                WillChangeValue("hasSelection");
                _hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }
      
        #endregion

        #region Events
       
        [Action("butImport_Click:")]
        private void butImport_Click(NSObject sender)
        {
            // The open panel is limited by the XML filter. The callback returns early on null;
            // otherwise only the first selected path is imported, and the list is rebuilt so
            // imported entries show up.
            DialogHelper.ShowOpenPanel(FilterConsts.XML_FILTER, false,
                file =>
                {
                    if (file == null) return;

                    Kernel.AdvancedSearchService.ImportSearchParameters(file[0]);
                    LoadList();
                },
                true, true);
        }

        #endregion

        public new AdvancedSearchManagerView View => (AdvancedSearchManagerView) base.View;

        #region IBOutlets

        [Outlet]
        private AppKit.NSArrayController acList { get; set; }

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        [Outlet]
        private AppKit.NSTableView tvList { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears the reference.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }
        }

        #endregion

        #region Override
        /// <inheritdoc />
        /// <summary>
        ///     Executes parent method, sets up UI controls
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Both flags are reset through their fields, so no change notification fires for these
            // initial values.
            _hasSelection = false;
            _enableLoadEdit = false;
            headerView.Title = UIResources.FrmAdvancedSearchManager_WizardTitle;
            headerView.Image = ImageResources.RibbonAdvancedSearchLarge;
            // DialogHost is checked for null here and in the Activated handler below.
            if (DialogHost != null)
                DialogHost.OKButton.Title = UIResources.butLoad;
            // The list is filled before the table handlers are attached.
            LoadList();

            tvList.DoubleClick += (sender, e) =>
            {
                // Double-click dismisses with OK only while _enableLoadEdit is true.
                if (DialogHost != null && _enableLoadEdit)
                {
                    CurrentActiveDialog.Dismisser(DialogResult.OK);
                }
            };

            tvList.Activated += (sender, e) =>
            {
                // With 0 selected rows both flags end false; with 1 both are true; with 2 or more
                // hasSelection is true but EnableLoadEdit is false, so loading needs exactly one
                // selected search.
                _hasListSelection = acList.SelectedObjects.Length > 0;

                if (_hasSelection)
                {
                    EnableLoadEdit = acList.SelectedObjects.Length < 2;
                }
                else
                { 
                    EnableLoadEdit = false;
                }
                    
                // The OK button mirrors enableLoadEdit on each activation.
                if (DialogHost != null)
                    DialogHost.OKButton.Enabled = _enableLoadEdit;
            };
        }
        #endregion

        #region Public / Protected members

        /// <summary>
        ///     Creates and populates the initial list from the saved search parameters in the options
        /// </summary>
        public void LoadList()
        {
            // A new array is built on each call; assigning the whole array through the setter
            // sends one change notification for the list.
            List<Client.SearchItemParametersModel> spiList = new List<Client.SearchItemParametersModel>();

            foreach (var item in OptionManager.Options.SavedSearchItemParametersArray)
                spiList.Add(new Client.SearchItemParametersModel(item));

            SearchItemListModel = spiList.ToArray();
        }
        #endregion
    }
}
