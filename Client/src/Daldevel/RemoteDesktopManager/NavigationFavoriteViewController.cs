/*
 * Shows favorite connections in one of two tabs: a flat list or a custom-folder tree.
 * UseCustomFolders picks between them from the options and the current filter.
 * LoadFavoriteConnections refreshes the chosen controller, then ShowFavoritesContent selects the
 * matching tab and toggles the action-bar items. AwakeFromNib creates both child controllers, the
 * tabs and the buttons, so it has to run before LoadFavoriteConnections. The filter menu items
 * bind to applyFilter and ignoreSubConnection, whose setters save the options and reload the
 * favorites.
 */
using Client;
using Client.Controls;
using MenuItem = Client.Controls.ActionBar.MenuItem;

using AppKit;
using CoreGraphics;
using Foundation;

using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("NavigationFavoriteViewController")]
	public class NavigationFavoriteViewController : BaseViewController
	{
		NSButton btnNewFolder;
		NSButton btnRemove;
		NSTabViewItem contentListTab;
		MenuItem menuItemApplyFilter;
		MenuItem menuShowSubCon;
		NSTabViewItem contentTreeTab;

		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSTabView tabView { get; set; }

		ConnectionListViewController connectionListViewController;
		public ConnectionListViewController ConnectionListViewController
		{
			get
			{
				return connectionListViewController;
			}

			set
			{
				connectionListViewController = value;
			}
		}

		ConnectionTreeViewController connectionTreeViewController;
		public ConnectionTreeViewController ConnectionTreeViewController
		{
			get
			{
				return connectionTreeViewController;
			}

			set
			{
				connectionTreeViewController = value;
			}
		}

		/// <summary>
		/// A single instance is handed to the tree controller in AwakeFromNib, so folders added or
		/// deleted here are the ones the tree shows.
		/// </summary>
		private readonly FavoriteCustomFolderManager customFolderManager = new FavoriteCustomFolderManager();

		/// <summary>
		/// Follows UseCustomFolders, so the returned source can change whenever the filter text or
		/// the related options change.
		/// </summary>
		public IConnectionSourceMac CurrentConnectionSource
		{
			get
			{
				if(UseCustomFolders)
				{
					return ConnectionTreeViewController;
				}
				else
				{
					return ConnectionListViewController;
				}
			}
		}

		[Export("applyFilter")]
		public bool ApplyFilter
		{
			get
			{
				return OptionManager.Options.FavoriteApplyFilter;
			}
			set
			{
				WillChangeValue("applyFilter");
				// The option is saved and the favorites are reloaded before DidChangeValue, so
				// observers see the new value only after the view is rebuilt.
				OptionManager.Options.FavoriteApplyFilter = value;
				OptionManager.SaveOptions(false);
				LoadFavoriteConnections();
				DidChangeValue("applyFilter");
			}
		}

		[Export("ignoreSubConnection")]
		public bool IgnoreSubConnection
		{
			get
			{
				// Stored inverted: setting IgnoreSubConnection to true saves
				// FavoriteShowSubConnections as false.
				return !OptionManager.Options.FavoriteShowSubConnections;
			}
			set
			{
				WillChangeValue("ignoreSubConnection");
				OptionManager.Options.FavoriteShowSubConnections = !value;
				OptionManager.SaveOptions(false);
				LoadFavoriteConnections();
				DidChangeValue("ignoreSubConnection");
			}
		}

		public bool UseCustomFolders
		{
			get
			{
				// Custom folders are dropped for legacy favorites, or when the filter is both
				// applied and non-empty. For example, ApplyFilter true with an empty filter still
				// uses folders.
				if((OptionManager.Options.FavoriteApplyFilter && !string.IsNullOrEmpty(FilterManager.Filter)) || OptionManager.Options.UseLegacyFavorites)
				{
					return false;
				}

				return true;
			}
		}

		public NavigationFavoriteViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public NavigationFavoriteViewController(NSCoder coder) : base(coder)
		{
		}

		public NavigationFavoriteViewController() : base("NavigationFavoriteViewController", NSBundle.MainBundle)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			//Build UI Favorite List
			ConnectionListViewController = new ConnectionListViewController(OptionManager.OptionExtension.FavoriteListViewInfo);
			ConnectionListViewController.AllowCredentials = true;

			// Each child view takes the tab view's frame and resizes with it.
			ConnectionListViewController.View.Frame = tabView.Frame;
			ConnectionListViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			contentListTab = new NSTabViewItem();

			contentListTab.View = ConnectionListViewController.View;

			tabView.Add(contentListTab);

			//Build UI Favorite Custom Folder
			ConnectionTreeViewController = new ConnectionTreeViewController();
			ConnectionTreeViewController.Mode = ConnectionTreeMode.FavoriteCustomFolder;
			ConnectionTreeViewController.CustomFolderManager = customFolderManager;
			ConnectionTreeViewController.View.Frame = tabView.Frame;
			ConnectionTreeViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			ConnectionTreeViewController.Initialize(UIManager.FrmMain);

			// Selection changes in the tree call SelectedFolderChanged to update the Remove
			// button.
			ObservingHandler.StartObserving(ConnectionTreeViewController, ConnectionTreeViewController.SelectedNodeKey, NSKeyValueObservingOptions.New, SelectedFolderChanged);

			contentTreeTab = new NSTabViewItem();
			contentTreeTab.View = ConnectionTreeViewController.View;

			tabView.Add(contentTreeTab);

			//Build Actions Menus
			btnNewFolder = abActions.AddActionButton(btnNewFolderClick, NSImage.ImageNamed("ic_add"), UIResources.butNewFolder);
			btnRemove = abActions.AddActionButton(btnDelFolderClick, NSImage.ImageNamed("ic_cancel"), UIResources.butRemove);
			// Remove is shown only while the current custom folder is empty.
			btnRemove.Hidden = !ConnectionTreeViewController.CurrentCustomFolderIsEmpty;

			menuItemApplyFilter = new MenuItem(UIResources.lblApplyFilter);
			menuItemApplyFilter.NativeItem.Bind(new NSString("value"), this, "applyFilter", ObjectHelper.NSDictionaryEmpty);

			menuShowSubCon = new MenuItem(UIResources.mnuShowSubConnections);
			// The negate transformer shows the "show sub connections" item checked when
			// ignoreSubConnection is false.
			menuShowSubCon.NativeItem.Bind(new NSString("value"), this, "ignoreSubConnection", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			abActions.AddMenuButton(NSImage.ImageNamed("ic_filter"),
									menuItemApplyFilter,
									menuShowSubCon);
		}

		public void LoadFavoriteConnections()
		{
			if(UseCustomFolders)
			{
				ConnectionTreeViewController.RefreshView(true);
			}
			else
			{
				// List settings are pushed before LoadConnections so they apply to this load.
				ConnectionListViewController.AlternatingRow = true;
				ConnectionListViewController.UseOptionFilter = ApplyFilter;
				ConnectionListViewController.IgnoreSubConnection = IgnoreSubConnection;

				ConnectionListViewController.LoadConnections(FavoriteManager.GetFavorites(FavoriteView.List));
			}

			// Runs in both modes so the visible tab and buttons always match the mode just loaded.
			ShowFavoritesContent();
		}

		void btnNewFolderClick(object sender, EventArgs e)
		{
			// The new folder goes under the currently selected custom folder, and it is added only
			// if the sheet returns OK.
			var newFavoriteFolderViewController = new NewFavoriteFolderViewController(ConnectionTreeViewController.CurrentCustomFolder);

			if(DialogHelper.RunSheetForController(newFavoriteFolderViewController) == System.Windows.Forms.DialogResult.OK)
			{
				customFolderManager.AddFolder(ConnectionTreeViewController.CurrentCustomFolder, newFavoriteFolderViewController.Folder);
				LoadFavoriteConnections();
			}
		}

		void btnDelFolderClick(object sender, EventArgs e)
		{
			// Deletes the selected folder without confirmation; the button is visible only when
			// that folder is empty.
			customFolderManager.DeleteFolder(ConnectionTreeViewController.CurrentCustomFolder);
			LoadFavoriteConnections();
		}

		void SelectedFolderChanged()
		{
			btnRemove.Hidden = !ConnectionTreeViewController.CurrentCustomFolderIsEmpty;
		}

		void ShowFavoritesContent()
		{
			tabView.Select(UseCustomFolders ? contentTreeTab : contentListTab);
			btnNewFolder.Hidden = !UseCustomFolders;
			// Remove stays hidden in list mode, and in folder mode whenever the selected folder is
			// not empty.
			btnRemove.Hidden = !UseCustomFolders || !ConnectionTreeViewController.CurrentCustomFolderIsEmpty;
			// The sub-connection option is offered only in list mode.
			menuShowSubCon.Hidden = UseCustomFolders;
		}

		void ReleaseDesignerOutlets()
		{
			if(tabView != null)
			{
				tabView.Dispose();
				tabView = null;
			}

			if(abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}
	}
}
