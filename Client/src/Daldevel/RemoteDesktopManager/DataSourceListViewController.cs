/*
 * Builds the data source toolbar controls: a popup list whose content is bound to the "Items" of a
 * DataSourceModel, a manage button, a refresh button and a navigation pin button. Initialize
 * creates the model, hooks its DataLoaded event, and loads data sources at once unless application
 * password encryption is on. The manage button targets the "manage:" action, which defers opening
 * the data source editor through a performed selector. Refresh picks data-source or folder scope
 * from the Shift key, and the pin button toggles main-window navigation. SelectedDataSourceIndex
 * reads and writes the model's selection indexes, so it needs Initialize to have run first.
 */
using System;
using Foundation;
using AppKit;
using Client;
using System.Windows.Forms;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Management;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Views;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DataSourceListViewController : BaseViewController
    {
        /// <summary>
        /// The four controls are created with the controller and exposed through the properties
        /// below; Initialize configures them.
        /// </summary>
        private readonly NSPopUpButton toolbarComboBox = new NSPopUpButton();
        private readonly RDMToolbarButton toolbarButton = new RDMToolbarButton();
        private readonly RDMToolbarButton toolbarButtonPin = new RDMToolbarButton();
        private readonly RDMToolbarButton toolbarButtonRefresh  = new RDMToolbarButton();
		private DataSourceModel _dataSourceModel;
		/// <summary>
		/// Hides the base DataSourceModel with this controller's own field-backed instance, which
		/// stays null until Initialize.
		/// </summary>
		private new DataSourceModel DataSourceModel {
			get { return _dataSourceModel; }
			set { _dataSourceModel = value; }
		}

        public DataSourceListViewController()
        {
            
        }

        public NSPopUpButton ListToolbarItem { get { return toolbarComboBox; } }

        public RDMToolbarButton ManageToolbarItem { get { return toolbarButton; } }
        public RDMToolbarButton PinButton { get { return toolbarButtonPin; } }
        public RDMToolbarButton RefreshButton { get { return toolbarButtonRefresh; } }
		[Export ("manageInternal")]
		private void Manage ()
		{
			ActionManager.EditDataSource ();
		}

		[Action("manage:")]
		public void Manage (NSObject sender)
		{
			// Calls the internal "manageInternal" selector with a zero delay instead of calling
			// EditDataSource directly; the delayed form queues it on the run loop, so the editor
			// opens after the click handling returns.
			PerformSelector (new Selector ("manageInternal"), null, 0);
		}

        public NSIndexSet SelectedDataSourceIndex
        {
            // Delegates to the model, which is null before Initialize.
            get { return DataSourceModel.SelectionIndexes; }
            set { DataSourceModel.SelectionIndexes = value;}
        }

        private void ToolbarButtonPinCheck_Changed(object sender, EventArgs e)
        {
            UIManager.FrmMain.ToggleNavigation();
		}

		private void ToolbarButtonRefresh_Changed(object sender, EventArgs e)
		{
            // Masks the triggering event's modifier flags with ShiftKeyMask and compares, so only
            // the Shift bit matters and other held modifiers are ignored.
            var shiftPressed = (NSApplication.SharedApplication.CurrentEvent.ModifierFlags & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask;

            // Shift-click refreshes the whole data source; a plain click refreshes only at folder
            // scope.
            var refreshMode = shiftPressed ? (RefreshConnectionsMode.DataSource) : (RefreshConnectionsMode.Folder);
            ActionManager.RefreshConnections(false, false, true, false, null, refreshMode);
		}

	    protected override void Initialize()
		{
			DataSourceModel = new DataSourceModel();
			// Subscribing before the first Load lets the handler see the initial load.
			DataSourceModel.DataLoaded += DataSourceModelOnDataLoaded;
            
			// With encryption on, the list stays empty until RefreshDataSource is called.
			if (!OptionManager.Options.ApplicationPasswordEncrypt)//Avoid first prompt saving local options at start
				ReloadDataSources();
			
            toolbarButton.ImageTemplate = RDMToolbarButtonImageTemplate.Action;
            toolbarButton.ImagePosition = NSCellImagePosition.ImageLeft;
            toolbarButton.ToolTip = (UIResources.mnuDataSources);
			toolbarButton.Target = this;
			// The selector matches the [Action("manage:")] method, so clicks route to
			// Manage(NSObject).
			toolbarButton.Action = new Selector("manage:");
            

            // Cell size
            toolbarComboBox.Cell.ControlSize = NSControlSize.Small;
            // Bind selection to the array controller
            toolbarComboBox.Bind (Extensions.ToNSString ("content"), DataSourceModel, "Items", ObjectHelper.NSDictionaryEmpty);

            // Disable borders
            toolbarComboBox.Bordered = false;

            // Justified
            toolbarComboBox.Alignment = NSTextAlignment.Justified;



            // The popup grows in width and keeps a flexible right margin when its superview
            // resizes.
            toolbarComboBox.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin);
			
			toolbarButtonRefresh.ImageTemplate = RDMToolbarButtonImageTemplate.Refresh;
			toolbarButtonRefresh.ImagePosition = NSCellImagePosition.ImageLeft;
			toolbarButtonRefresh.ToolTip = (UIResources.mnuRefresh);
			// Unlike the manage button, the refresh and pin buttons use the managed Activated
			// event rather than a target-action selector.
			toolbarButtonRefresh.Activated += ToolbarButtonRefresh_Changed;

            toolbarButtonPin.ImageTemplate = RDMToolbarButtonImageTemplate.StopProgress;
            toolbarButtonPin.ImagePosition = NSCellImagePosition.ImageLeft;
            toolbarButtonPin.Activated += ToolbarButtonPinCheck_Changed;
            base.Initialize();

	    }

        public void RefreshDataSource()
		{
			ReloadDataSources();
		}

        /// <summary>
        /// Empties the popup, then asks the model to load again; RefreshDataSource is the public
        /// path to this.
        /// </summary>
        private void ReloadDataSources()
		{
			ListToolbarItem.RemoveAllItems();
			DataSourceModel.Load();
		}
    }
}
