/*
 * Toolbar controller for picking and managing data sources. It owns a popup listing the data
 * sources, plus manage, pin and refresh buttons that the hosting window places. A
 * `DataSourceModel` holds the list and the selection. Loading it raises `DataLoaded`, and the
 * handler fills the popup menu and selects the model's current entry. `RefreshDataSource` clears
 * the popup before reloading, so each load starts from an empty menu. The buttons hand their work
 * to `ActionManager` or to the main window controller.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Logs;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceListViewController : BaseViewController
    {
        /// <summary>
        /// Created in `Initialize`; members that read `DataSourceModel` before then would find it
        /// null.
        /// </summary>
        private DataSourceModel _dataSourceModel;

        private readonly NSPopUpButton _popup = new NSPopUpButton();
        private readonly RDMToolbarButton _manageButton = new RDMToolbarButton();
        private readonly RDMToolbarButton _pinButton = new RDMToolbarButton();
        private readonly RDMToolbarButton _refreshButton = new RDMToolbarButton();
        
        public DataSourceListViewController()
        {
        }

        public NSPopUpButton ListToolbarItem
        {
            get { return _popup; }
        }

        public RDMToolbarButton ManageToolbarItem
        {
            get { return _manageButton; }
        }

        public RDMToolbarButton PinButton
        {
            get { return _pinButton; }
        }

        public RDMToolbarButton RefreshButton
        {
            get { return _refreshButton; }
        }

        /// <summary>
        /// Passes straight through to the model's selection, so reading or setting it before
        /// `Initialize` throws.
        /// </summary>
        public NSIndexSet SelectedDataSourceIndex
        {
            get { return DataSourceModel.SelectionIndexes; }
            set { DataSourceModel.SelectionIndexes = value; }
        }

        private DataSourceModel DataSourceModel {
            get { return this._dataSourceModel; }
            set { this._dataSourceModel = value; }
        }

        protected override void Initialize()
        {
            this.DataSourceModel = new DataSourceModel();
            // The handler is attached before the first load, so that load fills the popup.
            this.DataSourceModel.DataLoaded += this.OnDataSourceModelLoaded;
            
            // With application password encryption on, the initial load is skipped here; nothing
            // is listed until `RefreshDataSource` is called.
            if (!OptionManager.Options.ApplicationPasswordEncrypt)
            {
                this.RefreshDataSource();
            }

            this._manageButton.ImageTemplate = RDMToolbarButtonImageTemplate.ToolbarBuildingLarge;
            
            this._manageButton.ImagePosition = NSCellImagePosition.ImageLeft;
            this._manageButton.ToolTip = Properties.UIResources.mnuDataSources;
            this._manageButton.Target = this;
            // The selector "manage:" matches the `[Action("manage:")]` method below, with this
            // controller as the target.
            this._manageButton.Action = new Selector("manage:");
            
            this._popup.Cell.ControlSize = NSControlSize.Small;
            // The popup content is bound to the model's content, but OnDataSourceModelLoaded
            // also adds menu items by hand.
            this._popup.Bind("content".ToNSString(), this.DataSourceModel, "content", ObjectHelper.NSDictionaryEmpty);
            this._popup.Bordered = false;
            this._popup.Alignment = NSTextAlignment.Justified;
            this._popup.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin;

            this._refreshButton.ImageTemplate = RDMToolbarButtonImageTemplate.Refresh;
            this._refreshButton.ImagePosition = NSCellImagePosition.ImageLeft;
            this._refreshButton.ToolTip = Properties.UIResources.mnuRefresh;
            // Refresh and pin use managed `Activated` events instead of a target and selector.
            this._refreshButton.Activated += this.OnRefreshButtonActivated;

            this._pinButton.ImageTemplate = RDMToolbarButtonImageTemplate.PinActive;
            this._pinButton.ImagePosition = NSCellImagePosition.ImageLeft;
            this._pinButton.Activated += this.OnPinButtonActivated;
            
            // Base initialization runs last, after every control is configured.
            base.Initialize();
        }

        private void OnDataSourceModelLoaded(object sender, EventArgs e)
        {
            // Adds one menu item per data source, with its text and small image. The item whose
            // model is the selected object becomes the popup's selection.
            foreach (BaseConnectionDataSourceModel dataSource in DataSourceModel.ContentArray.ToManagedArray<BaseConnectionDataSourceModel>())
            {
                var menu = new NSMenuItem(dataSource.DisplayText);
                menu.Image = dataSource.ImageSmall;
                this._popup.Menu.AddItem(menu);
                
                if (this.DataSourceModel.SelectedObject == dataSource)
                {
                    this._popup.SelectItem(menu);
                }
            }
        }

        public void RefreshDataSource()
        {
			this.InternalRefreshDataSource();
        }

        private void InternalRefreshDataSource()
        {
            // Clears the popup first, because the loaded handler only adds items; without this,
            // each refresh would duplicate the list.
            this.ListToolbarItem.RemoveAllItems();
            this.DataSourceModel.Load();
        }
        
        /// <summary>
        /// Finds the entry whose data source ID equals the current connection data source's ID and
        /// selects it. If no entry matches, the selection is unchanged.
        /// </summary>
        public void RefreshSelectedDataSource()
        {
            BaseConnectionDataSourceModel[] cs = DataSourceModel.ContentArray.ToManagedArray<BaseConnectionDataSourceModel>();

            for (int i = 0; i < cs.Length; i++)
            {
                if (cs[i].DataSource.ID == ConnectionManager.DataSource.ID)
                {
                    this.DataSourceModel.SelectionIndex = i;
                    return;
                }
            }
        }
        
        [Export("manageInternal")]
        private void ManageInternal()
        {
            ActionManager.EditDataSource();
        }
        
        [Action("manage:")]
        public void Manage(NSObject sender)
        {
            // A zero-delay `PerformSelector` queues the edit on the run loop, so the toolbar
            // action returns before the editor opens.
            PerformSelector(new Selector("manageInternal"), null, 0.0);
        }

        /// <summary>
        /// Does nothing when the main window's controller is not an `IMainFormMac`.
        /// </summary>
        private void OnPinButtonActivated(object sender, EventArgs e)
        {
            (NSApplication.SharedApplication.MainWindow.WindowController as Forms.IMainFormMac)?.ToggleNavigation();
        }

        private void OnRefreshButtonActivated(object sender, EventArgs eventArgs)
        {
            // Holding Shift while clicking refresh asks for the refresh with options; a plain
            // click uses the default mode.
            bool isShift = (NSApplication.SharedApplication.CurrentEvent.ModifierFlags & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask;

            ActionManager.RefreshConnections(mode: isShift ? RefreshConnectionsMode.ShowOptions : RefreshConnectionsMode.Default);
        }
    }
}
