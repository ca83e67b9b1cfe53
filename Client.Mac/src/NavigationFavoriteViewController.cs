/*
 * Shows the favorite connections either as a flat list or as a tree of custom folders, hosting
 * both views as pages of one tab view and selecting the page that UseCustomFolders picks.
 * AwakeFromNib creates both child controllers, the folder add/remove buttons and a menu of two
 * options. LoadFavoriteConnections then fills the active view and, through TabPageSelected, syncs
 * the page, buttons and menu, so AwakeFromNib must have run first. The two exported options write
 * to the shared options, save them and reload, and key-value observation of the tree selection
 * keeps the remove button in step.
 */
using System;
using System.Runtime;
using Client;
using MenuItem = Client.Controls.ActionBar.MenuItem;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client.Scaffolds;
using AppKit;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NavigationFavoriteViewController")]
	public partial class NavigationFavoriteViewController : BaseViewController
	{
        /// <summary>
        /// Handed to the tree controller in AwakeFromNib.
        /// </summary>
        readonly FavoriteCustomFolderManager customFolderManager = new FavoriteCustomFolderManager();

	    NSButton addFolderButton;
	    NSButton removeFolderButton;
        NSTabViewItem tabListViewItem;
        MenuItem applyFilterMenuItem;
	    MenuItem showSubConnectionsMenuItem;
        NSTabViewItem tabTreeViewItem;

		public NavigationFavoriteViewController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public NavigationFavoriteViewController (NSCoder coder) : base (coder) {}

		public NavigationFavoriteViewController () : base ("NavigationFavoriteViewController", NSBundle.MainBundle) {}

		[Export ("applyFilter")]
		public bool ApplyFilter
		{
		    // Stored in the shared options, so each set saves them and reloads the favorites.
		    get => OptionManager.Options.FavoriteApplyFilter;
		    set
		    {
		        WillChangeValue ("applyFilter");
		        OptionManager.Options.FavoriteApplyFilter = value;
		        OptionManager.SaveOptions (false);
		        LoadFavoriteConnections();
		        DidChangeValue ("applyFilter");
		    }
        }

		public ConnectionListViewController ConnectionListViewController { get; set; }

        public ConnectionTreeViewController ConnectionTreeViewController { get; set; }

        public IConnectionSourceMac CurrentConnectionSource => UseCustomFolders ? ConnectionTreeViewController : (IConnectionSourceMac)ConnectionListViewController;

        [Export ("ignoreSubConnection")]
        public bool IgnoreSubConnection
		{
		    // The inverse of FavoriteShowSubConnections; the menu item binds through a negating
		    // transformer, so its check mark shows whether sub-connections are shown.
		    get => !OptionManager.Options.FavoriteShowSubConnections;
		    set
		    {
		        WillChangeValue ("ignoreSubConnection");
		        OptionManager.Options.FavoriteShowSubConnections = !value;
		        OptionManager.SaveOptions (false);
		        LoadFavoriteConnections();
		        DidChangeValue ("ignoreSubConnection");
		    }
        }

	    /// <summary>
	    /// Tree mode applies unless legacy favorites are on or an active filter is in use. Example:
	    /// FavoriteApplyFilter true with filter text present gives false and the list; the same
	    /// with an empty filter gives true unless UseLegacyFavorites is set.
	    /// </summary>
	    public bool UseCustomFolders =>
	        !(OptionManager.Options.FavoriteApplyFilter && !string.IsNullOrEmpty(FilterManager.Filter)) &&
	        !OptionManager.Options.UseLegacyFavorites;

		public override void AwakeFromNib()
		{
		    base.AwakeFromNib ();

		    ConnectionListViewController = new ConnectionListViewController(OptionManager.OptionExtension.FavoriteListViewInfo)
		    {
                AllowCredentials = true
		    };

		    ConnectionListViewController.View.Frame = tabView.Frame;
            ConnectionListViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            tabListViewItem = new NSTabViewItem {View = ConnectionListViewController.View};
            tabView.Add(tabListViewItem);

            ConnectionTreeViewController = new ConnectionTreeViewController {Mode = ConnectionTreeMode.Favorite, CustomFolderManager = customFolderManager};

		    ConnectionTreeViewController.View.Frame = tabView.Frame;
		    ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            ConnectionTreeViewController.Initialize(GlobalManager.MainForm);
		    // Each change of the tree's selected node calls CustomFolderSelectChanged to refresh
		    // the remove button.
		    ObservingHandler.StartObserving(ConnectionTreeViewController, ConnectionTreeViewController.SelectedNodeKey, NSKeyValueObservingOptions.New, CustomFolderSelectChanged);

            tabTreeViewItem = new NSTabViewItem { View = ConnectionTreeViewController.View };
		    tabView.Add(tabTreeViewItem);
		    
		    addFolderButton = abActions.AddActionButton(AddFolder, NSImage.ImageNamed("ic_add_18pt_2x.png"), UIResources.butNewFolder);
            removeFolderButton = abActions.AddActionButton(RemoveFolder, NSImage.ImageNamed("ic_minus_18pt_2x.png"), UIResources.butRemove);
            // Remove is offered only for an empty folder.
            removeFolderButton.Hidden = !ConnectionTreeViewController.CurrentCustomFolderIsEmpty;

            applyFilterMenuItem = new MenuItem(UIResources.lblApplyFilter);
            applyFilterMenuItem.NativeItem.Bind(new NSString("State"), this, "applyFilter", ObjectHelper.NSDictionaryEmpty);
            showSubConnectionsMenuItem = new MenuItem(UIResources.mnuShowSubConnections);
            showSubConnectionsMenuItem.NativeItem.Bind (new NSString("State"), this, "ignoreSubConnection", NSDictionary.FromObjectAndKey (AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            var more = abActions.AddMenuButton(NSImage.ImageNamed("ic_more_vert_18pt.png"), applyFilterMenuItem, showSubConnectionsMenuItem);
		}

        public void LoadFavoriteConnections()
	    {
            if (UseCustomFolders)
            {
                ConnectionTreeViewController.RefreshView(true);
            }
            else
            {
                // List mode copies the current option values into the list controller before
                // loading, so a changed option takes effect on this reload.
                ConnectionListViewController.AlternatingRow = true;
                ConnectionListViewController.UseOptionFilter = ApplyFilter;
                ConnectionListViewController.IgnoreSubConnection = IgnoreSubConnection;
                ConnectionListViewController.LoadConnections (FavoriteManager.GetFavorites(FavoriteView.Connection));
            }
            
            // Runs after either path so the visible page, folder buttons and sub-connection menu
            // item match the mode just loaded.
            TabPageSelected();
	    }

        void AddFolder(object sender, EventArgs e)
        {
            var ctr = new NewFavoriteFolderViewController(ConnectionTreeViewController.CurrentCustomFolder);

            // The folder is added under the current folder only when the sheet returns OK; any
            // other result leaves the folders unchanged.
            if (DialogHelper.RunSheetForController(ctr) == System.Windows.Forms.DialogResult.OK)
            {
                FavoriteCustomFolderManager.AddFolder(ConnectionTreeViewController.CurrentCustomFolder, ctr.Folder);
                LoadFavoriteConnections();
            }
        }

        void RemoveFolder(object sender, EventArgs e)
	    {
	        // Deletes the currently selected folder, then reloads so the tree and buttons reflect
	        // the change.
	        FavoriteCustomFolderManager.DeleteFolder(ConnectionTreeViewController.CurrentCustomFolder);
            LoadFavoriteConnections();
        }

        void CustomFolderSelectChanged()
        {
            removeFolderButton.Hidden = !ConnectionTreeViewController.CurrentCustomFolderIsEmpty;
        }

        void TabPageSelected()
        {
            tabView.Select(UseCustomFolders ? tabTreeViewItem : tabListViewItem);
            addFolderButton.Hidden = !UseCustomFolders;
            // Remove stays hidden in list mode and for a folder that is not empty; the
            // sub-connection choice is only offered in list mode.
            removeFolderButton.Hidden = !UseCustomFolders || !ConnectionTreeViewController.CurrentCustomFolderIsEmpty;
            showSubConnectionsMenuItem.Hidden = UseCustomFolders;
        }
    }
}
