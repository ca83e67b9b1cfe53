/*
 * Builds the macOS ribbon and the main window toolbar as a second face of the application's
 * existing menu items. Each ribbon item is made from a ToolStripMenuItem: it copies the caption
 * and images, keeps the menu item in Tag, and binds Visible, Enabled, ToolTip and Caption to it,
 * so updating the menus updates the ribbon. Initialize must run first, because it creates the
 * groups and pages that SetControlStates later shows or hides from service state.
 * InitializeToolbar fills _toolbarItems before it creates the nested Handler delegate, which reads
 * that list to supply toolbar identifiers and items. The Actions page's command group is rebuilt
 * only when the current embedded view changes, keyed on the view's native handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Foundation;
using AppKit;
using CoreGraphics;
using Client.Controls;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ViewControllers;

namespace Daldevel.RemoteDesktopManager.Decorators
{
	/// <summary>
	/// Owns every ribbon page, group and item, and the window toolbar. Title,
	/// NavigationToggleRight, DashboardState and NavigationState are exported key-value observable
	/// properties, so Cocoa bindings on toolbar buttons, the title field and the check items can
	/// follow them.
	/// </summary>
	public class RibbonControlDecorator : BaseControlDecorator
	{
		public RibbonControlDecorator()
		{
		}

		#region Ribbon Views

		/// <summary>
		/// Set once by Initialize and null before that call; UpdateRibbonViews does nothing while
		/// it is null.
		/// </summary>
		public RibbonView RibbonView { get; private set; }

		/// <summary>
		/// Picks a larger button style for the free edition: Large when IsFreeEdition is true,
		/// otherwise SmallWithText. The clipboard host button and both favorites buttons use it.
		/// </summary>
		private static RibbonItemStyles EditionDependentItemStyle
		{
			get
			{
				var style = RibbonItemStyles.SmallWithText;
				if (Kernel.RegistrationService.IsFreeEdition)
				{
					style = RibbonItemStyles.Large;
				}

				return style;
			}
		}

		/// <summary>
		/// The item's Name is the menu item's Name, because every Add* helper passes item.Name
		/// here.
		/// </summary>
		public static BarButtonItem CreateBarButtonItem(string name)
		{
			return new BarButtonItem() { Name = name };
		}

		public static BarButtonSubItem CreateBarButtonSubItem(string name)
		{
			return new BarButtonSubItem() { Name = name };
		}

		public static BarCheckItem CreateBarCheckItem(string name)
		{
			return new BarCheckItem() { Name = name };
		}

		public static BarSubItem CreateBarSubItem(string name)
		{
			return new BarSubItem() { Name = name };
		}

		/// <summary>
		/// Pages are appended in the order of these calls, so the tabs run File, Home, Actions,
		/// Edit, View, Admin, Tools, Window, Help. Every group and page field must exist before
		/// SetControlStates dereferences them, so the state pass comes last.
		/// </summary>
		public void Initialize(RibbonView ribbonView)
		{
			this.RibbonView = ribbonView;
			this.InitializeFileTabPage();
			this.InitializeHomeTabPage();
			this.InitializeActionsTabPage();
			this.InitializeEditTabPage();
			this.InitializeViewTabPage();
			this.InitializeAdminTabPage();
			this.InitializeToolsTabPage();
			this.InitializeWindowTabPage();
			this.InitializeHelpTabPage();

			// Visibility is applied before any page is selected, so tabs that the current state
			// hides are already hidden.
			this.SetControlStates();
			this.RibbonView.SetTabsVisibility();
			// The stored expanded flag is read once. Home is always selected first and then
			// collapsed if the option is false, so a collapsed ribbon still has Home as its
			// selected page.
			var expanded = Kernel.OptionService.Options.RibbonExpanded;
			this.RibbonView.SelectPage(this._tabPageHome);

			if (!expanded)
			{
				this.RibbonView.ToggleOff(this._tabPageHome);
			}
		}

		#endregion

		#region Toolbar

		/// <summary>
		/// Builds the toolbar items, wraps them in a SimpleToolbar and installs it on the given
		/// window, keeping the window's height when a toolbar was already there. Clearing
		/// _toolbarItems first stops a repeat call from listing each item twice. The items must
		/// exist before the Handler is created, because Handler copies their identifiers in its
		/// constructor.
		/// </summary>
		public NSToolbar InitializeToolbar(NSWindow mainWindow)
		{
			this._mainWindow = mainWindow;
			this._toolbarItems.Clear();

			this.InitializeToolbarItems();

			// The toolbar identifier is "Ribbon"; with AutosavesConfiguration on, AppKit saves and
			// restores the toolbar's configuration under that identifier.
			var toolbar = new SimpleToolbar("Ribbon");
			// When the toolbar asks for an update, OnToolbarNeedsUpdate refreshes the main menu
			// states, and the buttons' Enabled bindings pass the result on.
			toolbar.NeedsUpdate += this.OnToolbarNeedsUpdate;
			this.Toolbar = toolbar;
			this.Toolbar.AllowsUserCustomization = false;
			this.Toolbar.AutosavesConfiguration = true;
			this.Toolbar.DisplayMode = NSToolbarDisplayMode.Icon;
			this.Toolbar.ShowsBaselineSeparator = false;
			this.Toolbar.Delegate = new Handler(this);

			// Assigning through the property raises the change notification, so both navigation
			// toggle buttons, whose State is bound to "navigationToggleRight", pick up the stored
			// location.
			this.NavigationToggleRight = Managers.OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.Right;
			
			//save the frame size before replacing the toolbar
			var frameHeight = (nfloat)0;

			// frameHeight stays 0 when the window had no toolbar, and the resize step below is
			// then skipped.
			if (this._mainWindow.Toolbar != null)
			{
				frameHeight = this._mainWindow.Frame.Height;
			}


			// Swapping the toolbar can change the window's frame height, which is why the old
			// height was saved above.
			this._mainWindow.Toolbar = this.Toolbar;

			//resize the size toolbar height to custom height
			if ((this._mainWindow.StyleMask & NSWindowStyle.FullScreenWindow) !=
			    NSWindowStyle.FullScreenWindow)
			{
				// Runs only outside full screen and only when a previous height was saved. Cocoa
				// frames have a bottom-left origin, so raising Y by the height change keeps the
				// top edge fixed. For example, a saved height of 800 that becomes 812 after the
				// swap gives Y + 12 and a height of 800 again.
				if (frameHeight > 0)
				{
					this._mainWindow.SetFrame(new CGRect(this._mainWindow.Frame.X,
						this._mainWindow.Frame.Y + (this._mainWindow.Frame.Height - frameHeight),
						this._mainWindow.Frame.Width, frameHeight), true);
				}
			}

			return this.Toolbar;
		}

		#endregion
		
		/// <summary>
		/// Recomputes the visibility of groups and pages from services and the main form state.
		/// ConnectionControlStates is built once and only the Home page uses it. The Actions step
		/// also calls RefreshActionsTabPage, so every call here may rebuild the contextual command
		/// group. If the selected page ends up hidden or has no visible group, Home is selected
		/// instead. For example, when the Admin tab is open and the data source becomes null, the
		/// tab hides and Home is selected.
		/// </summary>
		public void SetControlStates()
		{
			var states = new ConnectionControlStates(Managers.UIManager.FrmMain);
			
			this.SetControlStatesFileTabPage();
			this.SetControlStatesHomeTabPage(states);
			this.SetControlStatesAdminTabPage();
			this.SetControlStatesViewTabPage();
			this.SetControlStatesToolsTabPage();
			this.SetControlStatesWindowTabPage();
			this.SetControlStatesActionsTabPage();
			this.SetControlStatesHelpTabPage();
			this.SetControlStatesEditTabPage();

			// Tab visibility is applied after every group's Visible flag is set, so a page whose
			// groups were all just hidden can be handled in the same pass.
			this.RibbonView.SetTabsVisibility();

            if (this.RibbonView != null && this.RibbonView.SelectedPage != null && (!this.RibbonView.SelectedPage.Visible || !this.RibbonView.SelectedPage.HasVisibleGroup()))
            {
                this.RibbonView.SelectPage(this._tabPageHome);
            }
		}

		/// <summary>
		/// Refreshes all states and then redraws the selected page's content. It does nothing
		/// before Initialize has set RibbonView.
		/// </summary>
		public void UpdateRibbonViews()
		{
			if (this.RibbonView != null)
			{
				this.SetControlStates();
				if (this.RibbonView.SelectedPage != null)
				{
					this.RibbonView.SelectedPage.SetContentVisibility();
				}
			}
		}

		#region Utils
		
		/// <summary>
		/// Creates a push button that mirrors a menu item and adds it to pageGroup if one is given;
		/// with a null group the item is only returned. The item is cast to the concrete
		/// ToolStripMenuItem because the bindings need it as the observed object; any other
		/// IToolStripMenuItem makes the cast throw InvalidCastException. Glyph and LargeGlyph are
		/// copied once and not bound, so a caller can replace them afterwards, as the batch-action
		/// button does.
		/// </summary>
		protected BarButtonItem AddBarButtonItem(RibbonPageGroup pageGroup, IToolStripMenuItem item, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SmallWithText)
		{
			var mnu = (ToolStripMenuItem)item;
			var barButtonItem = CreateBarButtonItem(item.Name);
			barButtonItem.Caption = item.TextRibbon;
			barButtonItem.Glyph = (NSImage)item.RibbonSmallImage;
			barButtonItem.LargeGlyph = (NSImage)item.RibbonLargeImage;
			// Tag keeps the menu item; OnRibbonItemActivated reads it back to run the menu's
			// command.
			barButtonItem.Tag = item;
			barButtonItem.RibbonStyle = ribbonItemStyles;
			barButtonItem.Activated += this.OnRibbonItemActivated;

			// These bindings keep the button in step with the menu item. Note the key change for
			// the tooltip: the ribbon's ToolTip follows the menu's ToolTipText.
			barButtonItem.Bind("Visible", mnu, "Visible", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("Enabled", mnu, "Enabled", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("ToolTip", mnu, "ToolTipText", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("Caption", mnu, "TextRibbon", ObjectHelper.NSDictionaryEmpty);
			// Appearance comes from the RibbonView, so every item bound this way restyles together
			// when the view's BarItemAppearance changes.
			barButtonItem.Bind("BarItemAppearance", this.RibbonView, "BarItemAppearance", ObjectHelper.NSDictionaryEmpty);

			if (pageGroup != null)
			{
				pageGroup.AddItem(barButtonItem);
			}

			return barButtonItem;
		}
		
		/// <summary>
		/// Same as AddBarButtonItem, but for a button that also has a drop-down. getDropDownItems
		/// is stored on the item, not called here. The callers' delegates usually call
		/// SetControlStates first, so the listed menu items have current enabled states whenever
		/// the list is produced.
		/// </summary>
		protected BarButtonSubItem AddBarButtonItemDropDown(RibbonPageGroup pageGroup, IToolStripMenuItem item, Func<IToolStripMenuItem[]> getDropDownItems, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SmallWithText)
		{
			var rootItem = (ToolStripMenuItem)item;
			var barButtonItem = CreateBarButtonSubItem(item.Name);
			barButtonItem.Caption = item.TextRibbon;
			barButtonItem.Glyph = (NSImage)item.RibbonSmallImage;
			barButtonItem.LargeGlyph = (NSImage)item.RibbonLargeImage;
			barButtonItem.Tag = item;
			barButtonItem.RibbonStyle = ribbonItemStyles;
			barButtonItem.Activated += this.OnRibbonItemActivated;

			barButtonItem.GetDropDownItems = getDropDownItems;

			barButtonItem.Bind("Visible", rootItem, "Visible", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("Enabled", rootItem, "Enabled", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("ToolTip", rootItem, "ToolTipText", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("Caption", rootItem, "TextRibbon", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("BarItemAppearance", this.RibbonView, "BarItemAppearance", ObjectHelper.NSDictionaryEmpty);

			if (pageGroup != null)
			{
				pageGroup.AddItem(barButtonItem);
			}

			return barButtonItem;
		}

		/// <summary>
		/// A check item whose Value is bound to keyPath on observable, while the rest of its state
		/// follows the menu item. The View tab binds to this decorator's "navigationState" and
		/// "dashboardState"; the pinned toggle binds to the menu item's own "Value".
		/// </summary>
		protected BarCheckItem AddBarCheckItem(RibbonPageGroup pageGroup, IToolStripMenuItem item, NSObject observable, string keyPath, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SmallWithText)
		{
			var mnu = (ToolStripMenuItem)item;
			var barCheckItem = CreateBarCheckItem(item.Name);
			barCheckItem.Caption = item.TextRibbon;
			barCheckItem.Glyph = (NSImage)item.RibbonSmallImage;
			barCheckItem.LargeGlyph = (NSImage)item.RibbonLargeImage;
			barCheckItem.Tag = item;
			barCheckItem.Activated += this.OnRibbonItemActivated;
			barCheckItem.RibbonStyle = ribbonItemStyles;

			barCheckItem.Bind("Value", observable, keyPath, ObjectHelper.NSDictionaryEmpty);
			barCheckItem.Bind("Visible", mnu, "Visible", ObjectHelper.NSDictionaryEmpty);
			barCheckItem.Bind("Enabled", mnu, "Enabled", ObjectHelper.NSDictionaryEmpty);
			barCheckItem.Bind("ToolTip", mnu, "ToolTipText", ObjectHelper.NSDictionaryEmpty);
			barCheckItem.Bind("Caption", mnu, "TextRibbon", ObjectHelper.NSDictionaryEmpty);
			barCheckItem.Bind("BarItemAppearance", this.RibbonView, "BarItemAppearance", ObjectHelper.NSDictionaryEmpty);

			if (pageGroup != null)
			{
				pageGroup.AddItem(barCheckItem);
			}

			return barCheckItem;
		}

		/// <summary>
		/// Like AddBarButtonItemDropDown, but it creates a BarSubItem and attaches no Activated
		/// handler, so activating this item is not routed through OnRibbonItemActivated.
		/// </summary>
		protected BarSubItem AddBarSubItemDropDown(RibbonPageGroup pageGroup, IToolStripMenuItem item, Func<IToolStripMenuItem[]> getDropDownItems, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SmallWithText)
		{
			var rootItem = (ToolStripMenuItem)item;
			var barButtonItem = CreateBarSubItem(item.Name);
			barButtonItem.Caption = item.TextRibbon;
			barButtonItem.Glyph = (NSImage)item.RibbonSmallImage;
			barButtonItem.LargeGlyph = (NSImage)item.RibbonLargeImage;
			barButtonItem.Tag = item;
			barButtonItem.RibbonStyle = ribbonItemStyles;

			barButtonItem.GetDropDownItems = getDropDownItems;

			barButtonItem.Bind("Visible", rootItem, "Visible", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("Enabled", rootItem, "Enabled", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("ToolTip", rootItem, "ToolTipText", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("Caption", rootItem, "TextRibbon", ObjectHelper.NSDictionaryEmpty);
			barButtonItem.Bind("BarItemAppearance", this.RibbonView, "BarItemAppearance", ObjectHelper.NSDictionaryEmpty);

			if (pageGroup != null)
			{
				pageGroup.AddItem(barButtonItem);
			}

			return barButtonItem;
		}

		/// <summary>
		/// Only creates the group with its name and caption; it is not attached to anything until
		/// AddRibbonPage adds it to a page.
		/// </summary>
		protected RibbonPageGroup AddRibbonPageGroup(string name, string caption, NSImage image = null)
		{
			return new RibbonPageGroup()
			{
				Name = name,
				Caption = caption,
			};
		}

		/// <summary>
		/// Builds a page whose groups follow the order of the given array and registers it with
		/// RibbonView under its title. RibbonView must already be set, so this can only run from
		/// Initialize onward. The returned page is kept by callers that later change its visibility
		/// or select it.
		/// </summary>
		private RibbonPage AddRibbonPage(string ribbonPageTextId, string title, RibbonPageGroup[] pageGroups)
		{
			var page = new RibbonPage();
			page.Name = ribbonPageTextId;
			page.Title = title;

			pageGroups.ForEach(pageGroup =>
			{
				page.Groups.Add(pageGroup);
			});

			this.RibbonView.AddTabPage(page.Title, page);

			return page;
		}

		/// <summary>
		/// Runs the menu command behind a ribbon item. The Tag set by the Add* helpers holds the
		/// menu item. The item's Action selector is sent to its Target with the menu item as
		/// argument and zero delay, so a ribbon click reaches the same handler as the menu. Nothing
		/// happens when Tag is not a ToolStripMenuItem or when its Command or the Command's Target
		/// is null.
		/// </summary>
		private void OnRibbonItemActivated(object sender, EventArgs e)
		{
			if (((sender as BaseRibbonItem).Tag is ToolStripMenuItem item))
			{
				if (item.Command != null)
				{
					if (item.Command.Target != null)
					{
						item.Target.PerformSelector(item.Action, item, 0);
					}
				}
			}
		}
		
		/// <summary>
		/// Only the main menu states are refreshed; the ribbon and toolbar controls see the new
		/// values through their bindings to those menu items.
		/// </summary>
		private void OnToolbarNeedsUpdate()
		{
			Managers.UIManager.MainMenuManager.SetControlStates();
		}
		#endregion

		#region Properties

		//EditTabPage GroupAdd-Entries
		public BarButtonSubItem ButAddEntry { get; private set; }
		
		//EditTabPage GroupBatchEdit
		public BarButtonItem ButBatchAction { get; private set; }

		/// <summary>
		/// Batch edit drop-down on the Edit tab; its list comes from MnuBatchEdit's drop-down
		/// items.
		/// </summary>
		public BarSubItem ButBatchEdit { get; private set; }

		public BarButtonItem ButCloneConnection { get; private set; }

		public BarButtonItem ButCreateGroupShortcut { get; private set; }

		public BarButtonItem ButDeleteConnection { get; private set; }

		public BarButtonSubItem ButPlayListManager { get; private set; }

		public BarButtonItem ButEditConnection { get; private set; }

		public BarButtonItem ButEditConnectionLocalOverride { get; private set; }

		public BarButtonItem ButEditConnectionOverride { get; private set; }

		public BarButtonItem ButExportRDMConnection { get; private set; }

		public BarButtonItem ButExportRDPConnection { get; private set; }

		public BarButtonItem ButMoveToAnotherGroup { get; private set; }

		public BarSubItem ButEditPlayListManager { get; private set; }

		public BarButtonItem ButRenameConnection { get; private set; }

		public BarButtonItem ButSaveAsTemplate { get; private set; }

		public BarButtonItem ButTransferToRepository { get; private set; }
		
		#endregion

		#region EditTabPage
		
		/// <summary>
		/// The batch edit group is always shown. The override group is hidden in the free edition
		/// and shown in all others.
		/// </summary>
		public void SetControlStatesEditTabPage()
		{
			this._groupBatchEdit.Visible = true;
			this._groupOverride.Visible = !Kernel.RegistrationService.IsFreeEdition;
		}

		/// <summary>
		/// Builds the Add group. The add-entry button takes its caption, images and state from
		/// MnuAddEntry, but its drop-down lists the items of a different menu, MnuAdd.
		/// </summary>
		private void InitializeEditTabPageGroupAddEntries()
		{
			//EditTabPage GroupAdd-Entries
			this._groupAdd = this.AddRibbonPageGroup("GroupAdd", UIResources.pnlEditAdd, null);

            // The delegate refreshes the edit menu states before it returns the items, so disabled
            // entries show as disabled each time the list is built.
            this.ButAddEntry = this.AddBarButtonItemDropDown(this._groupAdd, Managers.UIManager.MainMenuManager.EditMenuManager.MnuAddEntry, () =>
            {
	            Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
	            return Managers.UIManager.MainMenuManager.EditMenuManager.MnuAdd.DropDownItems.ToArray();
            }, RibbonItemStyles.Large);

			this.ButCloneConnection = this.AddBarButtonItem(this._groupAdd, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCloneConnection);
			this.ButCreateGroupShortcut = this.AddBarButtonItem(this._groupAdd, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCreateGroupShortcut);
			this.ButSaveAsTemplate = this.AddBarButtonItem(this._groupAdd, Managers.UIManager.MainMenuManager.EditMenuManager.MnuSaveAsTemplate);
		}

		/// <summary>
		/// Builds the batch edit group. The batch-action button gets its own glyphs after creation;
		/// because AddBarButtonItem copies images instead of binding them, these replacements are
		/// not overwritten. Transfer to repository comes from the main menu manager, not the edit
		/// menu manager.
		/// </summary>
		private void InitializeEditTabPageGroupBatchEdit()
		{
			//EditTabPage GroupBatchEdit
			this._groupBatchEdit = this.AddRibbonPageGroup("GroupBatchEdit", UIResources.pnlEditBatch, null);

			this.ButBatchAction = this.AddBarButtonItem(this._groupBatchEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuBatchEditBatchActions, RibbonItemStyles.Large);
			// Replaces the images copied from MnuBatchEditBatchActions with the ribbon batch-edit
			// images.
			this.ButBatchAction.Glyph = (NSImage)ImageResources.RibbonEditBatchSmall;
			this.ButBatchAction.LargeGlyph = (NSImage)ImageResources.RibbonEditBatchLarge;

			this.ButBatchEdit = this.AddBarSubItemDropDown(this._groupBatchEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuBatchEdit, () =>
			{
				Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.EditMenuManager.MnuBatchEdit.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
			
			this.ButTransferToRepository = this.AddBarButtonItem(this._groupBatchEdit, Managers.UIManager.MainMenuManager.MnuTransferToRepository, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Edit group: the edit button is large and rename, move and delete use the default small
		/// style. The play list drop-down is refreshed through the edit menu states like the
		/// others.
		/// </summary>
		private void InitializeEditTabPageGroupEdit()
		{
			//EditTabPage GroupEdit
			this._groupEdit = this.AddRibbonPageGroup("GroupEdit", UIResources.pnlEditEdit, null);

			this.ButEditConnection = this.AddBarButtonItem(this._groupEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuEditConnection, RibbonItemStyles.Large);
			this.ButRenameConnection = this.AddBarButtonItem(this._groupEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRenameConnection);
			this.ButMoveToAnotherGroup = this.AddBarButtonItem(this._groupEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuMoveToAnotherGroup);
			this.ButDeleteConnection = this.AddBarButtonItem(this._groupEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDeleteConnection);

			this.ButEditPlayListManager = this.AddBarSubItemDropDown(this._groupEdit, Managers.UIManager.MainMenuManager.EditMenuManager.MnuPlayList, () =>
			{
				Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.EditMenuManager.MnuPlayList.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Export group with two small buttons, one per export menu item.
		/// </summary>
		private void InitializeEditTabPageGroupExport()
		{
			//EditTabPage GroupExport
			this._groupExport = this.AddRibbonPageGroup("GroupExport", UIResources.pnlEditExport, null);

			this.ButExportRDPConnection = this.AddBarButtonItem(this._groupExport, Managers.UIManager.MainMenuManager.EditMenuManager.MnuExportRDPConnection);
			this.ButExportRDMConnection = this.AddBarButtonItem(this._groupExport, Managers.UIManager.MainMenuManager.EditMenuManager.MnuExportRDMConnection);
		}

		/// <summary>
		/// Override group with two large buttons; SetControlStatesEditTabPage hides the whole group
		/// in the free edition.
		/// </summary>
		private void InitializeEditTabPageGroupOverride()
		{
			//EditTabPage GroupOverride
			this._groupOverride = this.AddRibbonPageGroup("GroupOverride", UIResources.pnlEditOverrides, null);

			this.ButEditConnectionOverride = this.AddBarButtonItem(this._groupOverride, Managers.UIManager.MainMenuManager.EditMenuManager.MnuEditConnectionOverride, RibbonItemStyles.Large);
			this.ButEditConnectionLocalOverride = this.AddBarButtonItem(this._groupOverride, Managers.UIManager.MainMenuManager.EditMenuManager.MnuEditConnectionLocalOverride, RibbonItemStyles.Large);
		}

		/// <summary>
		/// The groups are built and then placed in the same order: Add, Edit, Override, Batch edit,
		/// Export. Each builder must run before the array is made, or that slot holds null.
		/// </summary>
		private void InitializeEditTabPage()
		{
			//EditTabPage RibbonControl
			this.InitializeEditTabPageGroupAddEntries();
			this.InitializeEditTabPageGroupEdit();
			this.InitializeEditTabPageGroupOverride();
			this.InitializeEditTabPageGroupBatchEdit();
			this.InitializeEditTabPageGroupExport();

			RibbonPageGroup[] _pageGroups = new RibbonPageGroup[]
			{
				this._groupAdd,
				this._groupEdit,
				this._groupOverride,
				this._groupBatchEdit,
				this._groupExport
			};
			//EditTabPage RibbonControl
			this.AddRibbonPage("tabPageEdit", UIResources.mnuEdit, _pageGroups);
		}
		#endregion

		#region HomeTabPage

		/// <summary>
		/// The remaining Home tab items are also kept as properties so other code can reach them
		/// after Initialize.
		/// </summary>
		public BarButtonItem ButAddServerLog { get; private set; }

		public BarButtonItem ButAddToFavorites { get; private set; }

		public BarButtonItem ButCheckIn { get; private set; }

		public BarButtonItem ButCheckOut { get; private set; }

		public BarButtonItem ButClipboardConnectionString { get; private set; }

		public BarButtonItem ButClipboardCopy { get; private set; }

		public BarButtonItem ButClipboardDomain { get; private set; }

		public BarButtonItem ButClipboardHost { get; private set; }

		public BarButtonItem ButClipboardPassword { get; private set; }

		public BarButtonItem ButClipboardPaste { get; private set; }

		public BarButtonItem ButClipboardUrl { get; private set; }

		public BarButtonItem ButClipboardUserName { get; private set; }

		public BarButtonItem ButClipboardUserNameAndPassword { get; private set; }

		public BarButtonItem ButClose { get; private set; }

		public BarSubItem ButPlayList { get; private set; }

		public BarButtonItem ButDataEntryCheckIn { get; private set; }

		public BarButtonItem ButDataEntryCheckOut { get; private set; }
		 
		public BarButtonItem ButDataEntryCopyPassword { get; private set; }

		public BarButtonItem ButDataEntryCopyUserName { get; private set; }

		public BarButtonItem ButDataEntryCopyUserNameAndPassword { get; private set; }

		public BarButtonItem ButDataEntryOpenUrl { get; private set; }

		public BarButtonItem ButDataEntryPasswordView { get; private set; }

		public BarButtonSubItem ButDataEntryRunTypingMacro { get; private set; }

		public BarButtonItem ButDataEntryView { get; private set; }

		public BarButtonItem ButFocus { get; private set; }

		public BarButtonItem ButLogOff { get; private set; }

		public BarButtonSubItem ButOpenConnection { get; private set; }

		public BarButtonItem ButPasswordView { get; private set; }

		public BarButtonItem ButReconnect { get; private set; }

		public BarButtonItem ButRemoveFromFavorites { get; private set; }

		public BarButtonSubItem ButRunTypingMacro { get; private set; }

		public BarSubItem ButStatus { get; private set; }

		public BarButtonItem ButVPNClose { get; private set; }

		public BarButtonItem ButVPNOpen { get; private set; }

		#endregion
		#region Functions home
		
		/// <summary>
		/// Builds a new one-item array on every read. Both macro drop-downs and the Actions tab
		/// macro button therefore list the same single menu item,
		/// MnuDataEntryRunTypingMacroInTabPage.
		/// </summary>
		private static IToolStripMenuItem[] MenusPlayMacro => new IToolStripMenuItem[] { Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryRunTypingMacroInTabPage };

		/// <summary>
		/// Connect and Data entry never show together: Data entry shows for a data entry or a
		/// contact, and Connect shows only when the entry is none of data entry, session script
		/// tools or contact. For session script tools that are neither, both are hidden. VPN shows
		/// only when IsRemoteDesktopManager is true.
		/// </summary>
		public void SetControlStatesHomeTabPage(ConnectionControlStates states)
        {
            this._groupConnect.Visible = !states.IsDataEntry && !states.IsSessionScriptTools && !states.IsContact;
            this._groupDataEntry.Visible = states.IsDataEntry || states.IsContact;
            this._groupVPN.Visible = Kernel.ApplicationService.IsRemoteDesktopManager;
        }

        /// <summary>
        /// Clipboard group: the first four buttons are large, the host button follows the edition
        /// style, and the rest use the default small style with text.
        /// </summary>
        private void InitializeHomeTabPageGroupClipboard()
		{
			//HomeTabPage GroupClipboard
			this._groupClipboard = this.AddRibbonPageGroup("GroupClipboard", UIResources.pnlHomeClipboard, null);

			this.ButClipboardUserNameAndPassword = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardUserNameAndPassword, RibbonItemStyles.Large);
			this.ButClipboardUserName = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardUserName, RibbonItemStyles.Large);
			this.ButClipboardPassword = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardPassword, RibbonItemStyles.Large);
			this.ButClipboardConnectionString = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardConnectionString, RibbonItemStyles.Large);
			this.ButClipboardHost = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardHost, RibbonControlDecorator.EditionDependentItemStyle);
			this.ButClipboardUrl = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardUrl);
			this.ButClipboardDomain = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardDomain);
			this.ButClipboardCopy = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCopy);
			this.ButClipboardPaste = this.AddBarButtonItem(this._groupClipboard, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardPaste);
		}

		/// <summary>
		/// Connect group. The open button binds to MnuOpenConnection but its drop-down lists the
		/// items of MnuOpen.
		/// </summary>
		private void InitializeHomeTabPageGroupConnect()
		{
			//HomeTabPage GroupConnect
			this._groupConnect = this.AddRibbonPageGroup("GroupConnect", UIResources.pnlHomeConnect, null);

			this.ButOpenConnection = this.AddBarButtonItemDropDown(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuOpenConnection, () =>
			{
				Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.EditMenuManager.MnuOpen.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);

			// MnuCheckOut and MnuCheckIn are bound here and again in the Data entry group, so both
			// pairs share one state. SetControlStatesHomeTabPage never shows both groups at once.
			this.ButCheckOut = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCheckOut, RibbonItemStyles.Large);
			this.ButCheckIn = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCheckIn, RibbonItemStyles.Large);
			this.ButPasswordView = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuPasswordView, RibbonItemStyles.Large);
			this.ButClose = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClose, RibbonItemStyles.Large);
			this.ButReconnect = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuReconnect);
			this.ButFocus = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuFocus);
			this.ButLogOff = this.AddBarButtonItem(this._groupConnect, Managers.UIManager.MainMenuManager.EditMenuManager.MnuLogOff);
		}

		/// <summary>
		/// Data entry group: all buttons are large, and check out and check in reuse the same menu
		/// items as the Connect group.
		/// </summary>
		private void InitializeHomeTabPageGroupDataEntry()
		{
			//HomeTabPage GroupDataEntry
			this._groupDataEntry = this.AddRibbonPageGroup("GroupDataEntry", UIResources.pnlHomeDataEntry, null);

			this.ButDataEntryOpenUrl = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl, RibbonItemStyles.Large);
			this.ButDataEntryCheckOut = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCheckOut, RibbonItemStyles.Large);
			this.ButDataEntryCheckIn = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCheckIn, RibbonItemStyles.Large);
			this.ButDataEntryView = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryView, RibbonItemStyles.Large);
			this.ButDataEntryPasswordView = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryPasswordView, RibbonItemStyles.Large);
			this.ButDataEntryCopyUserNameAndPassword = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserNameAndPassword, RibbonItemStyles.Large);
			this.ButDataEntryCopyUserName = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserName, RibbonItemStyles.Large);
			this.ButDataEntryCopyPassword = this.AddBarButtonItem(this._groupDataEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyPassword, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Macro group with two drop-downs. Both refresh the edit menu states and list the same
		/// MenusPlayMacro entry; they differ only in the menu item whose caption and state they
		/// mirror.
		/// </summary>
		private void InitializeHomeTabPageGroupMacro()
		{
			//HomeTabPage MacroGroup
			this._groupMacro = this.AddRibbonPageGroup("GroupMacro", UIResources.pnlHomeMacro, null);

			this.ButRunTypingMacro = this.AddBarButtonItemDropDown(this._groupMacro, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRunTypingMacro, () =>
			{
				Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
				return RibbonControlDecorator.MenusPlayMacro;
			}, RibbonItemStyles.Large);

			this.ButDataEntryRunTypingMacro = this.AddBarButtonItemDropDown(this._groupMacro, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryRunTypingMacro, () =>
			{
				Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
				return RibbonControlDecorator.MenusPlayMacro;
			}, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Builds and orders the Home page. The page is kept in _tabPageHome because Initialize
		/// selects it and SetControlStates falls back to it.
		/// </summary>
		private void InitializeHomeTabPage()
		{
			//HomeTabPage RibbonControl
			this.InitializeHomeTabPageGroupConnect();
			this.InitializeHomeTabPageGroupDataEntry();
			this.InitializeHomeTabPageGroupMacro();
			this.InitializeHomeTabPageGroupClipboard();
			this.InitializeHomeTabPageGroupVPN();
			this.InitializeHomeTabPageGroupMiscellaneous();

			RibbonPageGroup[] _pageGroups = new RibbonPageGroup[]
			{
				this._groupConnect,
				this._groupDataEntry,
				this._groupMacro,
				this._groupClipboard,
				this._groupVPN,
				this._groupMiscellaneous
			};

			//HomeTabPage RibbonControl
			this._tabPageHome = this.AddRibbonPage("tabPageHome", UIResources.gbHome, _pageGroups);
			// Makes sure the Home page is not hidden, since it is the fallback whenever the
			// selected page becomes hidden.
			this._tabPageHome.Hidden = false;
		}

		/// <summary>
		/// Miscellaneous group. The status drop-down uses the default small style because no style
		/// is passed.
		/// </summary>
		private void InitializeHomeTabPageGroupMiscellaneous()
		{
			this._groupMiscellaneous = this.AddRibbonPageGroup("GroupMiscellaneous", UIResources.pnlHomeMiscellaneous, null);

			this.ButAddToFavorites = this.AddBarButtonItem(this._groupMiscellaneous, Managers.UIManager.MainMenuManager.EditMenuManager.MnuAddToLocalFavorites, RibbonControlDecorator.EditionDependentItemStyle);
			this.ButRemoveFromFavorites = this.AddBarButtonItem(this._groupMiscellaneous, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRemoveFromLocalFavorites, RibbonControlDecorator.EditionDependentItemStyle);
			this.ButStatus = this.AddBarSubItemDropDown(this._groupMiscellaneous, Managers.UIManager.MainMenuManager.EditMenuManager.MnuStatus, () =>
			{
				Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.EditMenuManager.MnuStatus.DropDownItems.ToArray();
			});
			this.ButAddServerLog = this.AddBarButtonItem(this._groupMiscellaneous, Managers.UIManager.MainMenuManager.EditMenuManager.MnuAddServerLog, RibbonItemStyles.Large);
		}
		/// <summary>
		/// VPN group; SetControlStatesHomeTabPage shows it only when IsRemoteDesktopManager is
		/// true.
		/// </summary>
		private void InitializeHomeTabPageGroupVPN()
		{
			this._groupVPN = this.AddRibbonPageGroup("GroupVPN", UIResources.pnlHomeVPN, null);

			this.ButVPNOpen = this.AddBarButtonItem(this._groupVPN, Managers.UIManager.MainMenuManager.EditMenuManager.MnuVPNOpen, RibbonItemStyles.Large);
			this.ButVPNClose = this.AddBarButtonItem(this._groupVPN, Managers.UIManager.MainMenuManager.EditMenuManager.MnuVPNClose, RibbonItemStyles.Large);
		}

		#endregion

		#region Toolbar-Property

		/// <summary>
		/// Exported under "navigationToggleRight" with manual Will/DidChangeValue calls so bindings
		/// hear of changes. The left toggle binds its State to this through a negate transformer
		/// and the right toggle binds it directly. When the value is true, the right button's state
		/// is On and the left button's is Off.
		/// </summary>
		[Export("navigationToggleRight")]
		public bool NavigationToggleRight
		{
			get => _navigationToggleRight;
			set
			{
				WillChangeValue("navigationToggleRight");
				_navigationToggleRight = value;
				DidChangeValue("navigationToggleRight");
			}
		}

		/// <summary>
		/// Exported as "title"; the toolbar title field binds its StringValue to it. It starts as
		/// ApplicationManager.ApplicationName through _title.
		/// </summary>
		[Export ("title")]
		public string Title
		{
			get { return _title; }
			set
			{
				WillChangeValue ("title");
				_title = value;
				DidChangeValue ("title");
			}
		}

		/// <summary>
		/// Null until InitializeToolbar runs, then the toolbar that was installed on the main
		/// window.
		/// </summary>
		public NSToolbar Toolbar { get; private set; }

		#endregion

		#region Controls for Connection

		/// <summary>
		/// Restyles the toolbar after a look change. The title text is DisabledControlText in full
		/// screen on Sierra or later, and RibbonTabText in every other case. Every quick button
		/// then resets its images and redraws. It reads _buttonTextField without a check, so
		/// InitializeToolbar must have run first.
		/// </summary>
		public void RedrawQuickToolbarItems()
		{
			//title
			if (this._buttonTextField.Item.View is TextField fv)
			{
				if (this._mainWindow != null && this._mainWindow.IsFullscreen()) 
				{
					if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra )
					{
						fv.TextColor = NSColor.DisabledControlText;
					}
					else
					{
						fv.TextColor = ColorConstants.RibbonTabText;
					}

				}
				else
				{
					fv.TextColor = ColorConstants.RibbonTabText;
				}

				fv.NeedsDisplay = true;

			}

			//image buttons
			foreach (var generic in this._toolbarItems)
			{
				if (generic.Item.View is QuickToolbarButton qtb)
				{
					qtb.ResetImages();
					qtb.NeedsDisplay = true;
				}
			}
		}

		/// <summary>
		/// Creates a 26-point square toolbar button for a menu item. The button takes the menu's
		/// Target and Action directly, so a click sends the menu's selector itself rather than
		/// going through OnRibbonItemActivated. Title follows TextToolbar and visibility follows
		/// VisibleToolbar, which are toolbar-specific keys, while Enabled is shared with the menu.
		/// The identifier becomes the item's toolbar identifier, and Handler looks items up by it,
		/// so each identifier must be unique.
		/// </summary>
		private ToolbarItemToggle CreateQuickToolbarItem(IToolStripMenuItem menu, string identifier, string group, bool def = false, bool selectable = false, bool toggleButton = false, NSImage alternateImage = null, NSImage image = null, bool addToMenuFormRepresentation = true)
		{
			var mnu = (ToolStripMenuItem)menu;

			var quickToolbarButton = new QuickToolbarButton();

			quickToolbarButton.Frame = new CoreGraphics.CGRect(5, 6, 26, 26);
			quickToolbarButton.BezelStyle = NSBezelStyle.SmallSquare;
			quickToolbarButton.Cell.Bordered = false;
			quickToolbarButton.ImagePosition = NSCellImagePosition.ImageOnly;
			// Adds a tracking rectangle over the button's frame with the button as its owner.
			quickToolbarButton.AddTrackingRect(quickToolbarButton.Frame, quickToolbarButton, IntPtr.Zero, false);

			// An explicit image wins; otherwise the menu's TemplateImage is used. The navigation
			// toggles pass their own images.
			if (image == null)
				quickToolbarButton.Image = (NSImage)menu.TemplateImage;
			else
				quickToolbarButton.Image = image;

			// Toggle buttons show the alternate image in their other state, start On, and set
			// HighlightsBy to 0 so pressing draws no extra highlight. Plain buttons are momentary.
			if (toggleButton)
			{
				quickToolbarButton.SetButtonType(NSButtonType.Toggle);
				quickToolbarButton.IsToggleButton = true;
				quickToolbarButton.AlternateImage = alternateImage;
				quickToolbarButton.State = NSCellStateValue.On;
				quickToolbarButton.Cell.HighlightsBy = 0;
			}
			else
			{
				quickToolbarButton.SetButtonType(NSButtonType.MomentaryChange);
			}

			quickToolbarButton.Target = mnu.Target;
			quickToolbarButton.Action = mnu.Action;

			quickToolbarButton.Bind("Title", mnu, "TextToolbar", ObjectHelper.NSDictionaryEmpty);
			// Uses VisibleToolbar rather than Visible, so a command can appear in the menu or
			// ribbon without appearing on the toolbar.
			quickToolbarButton.Bind("Visible", mnu, "VisibleToolbar", ObjectHelper.NSDictionaryEmpty);
			quickToolbarButton.Bind("Enabled", mnu, "Enabled", ObjectHelper.NSDictionaryEmpty);

			NSToolbarItem tlbrItem = new NSToolbarItem(identifier)
			{
				View = quickToolbarButton,
				MinSize = quickToolbarButton.Frame.Size,
			};
			// Priority 1 is a low visibility priority, so when space runs short these buttons go
			// to the overflow before the High-priority title and search items.
			tlbrItem.VisibilityPriority = 1;

			var generic = tlbrItem;

			// The left navigation toggle passes false, so only the right toggle uses
			// MnuToggleNavigation as its menu representation; the left one hides its
			// representation.
			if (addToMenuFormRepresentation)
			{
				generic.MenuFormRepresentation = mnu;
			}
			else
			{
				generic.MenuFormRepresentation.Hidden = true;
			}

			// Default is true for every call in InitializeToolbarItems, so all these buttons are
			// in the default layout; Group decides where Handler puts flexible spaces.
			return new ToolbarItemToggle
			{
				Item = generic,
				Group = group,
				Default = def,
				Selectable = selectable,
			};
		}

		/// <summary>
		/// Creates the centred, non-editable title field bound to this decorator's "title". Its
		/// width runs from 300 up to 2000 points at a fixed height, and it has High visibility
		/// priority. The TextField subclass returns null from HitTest, so the title does not take
		/// mouse events.
		/// </summary>
		private ToolbarItemToggle CreateTitleToolbarItem(string identifier, string group)
		{
			var textField = new TextField
			{
				Frame = new CGRect(0, 8, 300, 20),
				Bordered = false,
				DrawsBackground = false,
				TextColor = ColorConstants.RibbonTabText,
				Alignment = NSTextAlignment.Center,
				Editable = false,
				Selectable = false,
				Font = NSFont.SystemFontOfSize(13),
			};

			// Binding to "title" means assigning Title updates the toolbar text at once.
			textField.Bind("StringValue", this, "title", ObjectHelper.NSDictionaryEmpty);

			NSToolbarItem tlbrItem = new NSToolbarItem(identifier)
			{
				View = textField,
				MinSize = textField.Frame.Size,
				MaxSize = new CGSize(2000, textField.Frame.Height),
				VisibilityPriority = (int)NSToolbarItemVisibilityPriority.High,
			};

			return new ToolbarItemToggle
			{
				Item = tlbrItem,
				Group = group,
				Default = true,
			};
		}

		/// <summary>
		/// Fills _toolbarItems in display order and sorts the items into Edit, N/A and MainMenu
		/// groups. Handler turns that into the default layout: the six Edit items, a flexible
		/// space, the title, a flexible space, then the MainMenu items (notifications, right toggle
		/// and, if present, the search field). The MainMenu group is last and holds at least two
		/// items, so no trailing space follows it.
		/// </summary>
		private void InitializeToolbarItems()
		{
			//Add Entry
			this._buttonAddEntry = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.EditMenuManager.MnuAddEntry, "Add Entry", "Edit", true);
			this._toolbarItems.Add(_buttonAddEntry);

			//Edit Connection
			this._buttonEditConnection = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.EditMenuManager.MnuEditConnection, "Edit Connection", "Edit", true);
			this._toolbarItems.Add(_buttonEditConnection);

			//Quick Connect
			this._buttonQuickConnect = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.MnuQuickConnect, "QuickConnect", "Edit", true);
			this._toolbarItems.Add(_buttonQuickConnect);

			//Opened in find
			this._buttonFindConnection = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.MnuFindQuickly, "Find Connection", "Edit", true);
			this._toolbarItems.Add(_buttonFindConnection);

			//Lock Application
			this._buttonLockApplication = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.MnuLockApplication, "Lock Application", "Edit", true);
			this._toolbarItems.Add(_buttonLockApplication);

			// The left toggle belongs to the Edit group and starts the toolbar; the right toggle,
			// built below from the same menu item, belongs to the MainMenu group at the end.
			this._buttonNavigationToggleLeft = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.MnuToggleNavigation, "Hide / Show Navigation", "Edit", true, toggleButton:true,
				image: (NSImage)Resources.HiddenNavigationTemplate, alternateImage: (NSImage)Resources.RibbonNavigationTemplate, addToMenuFormRepresentation:false);

			// The negate transformer turns the left button On when NavigationToggleRight is false,
			// the opposite of the right button's state.
			this._buttonNavigationToggleLeft.Item.View.Bind("State", this, "navigationToggleRight", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			this._toolbarItems.Add(_buttonNavigationToggleLeft);

			//Text Field
			this._buttonTextField = this.CreateTitleToolbarItem("Text Field", "N/A");
			this._toolbarItems.Add(_buttonTextField);

			//Show Notification
			this._buttonShowNotification = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.MnuShowNotifications, "Show Notifications", "MainMenu", true);
			this._toolbarItems.Add(_buttonShowNotification);

			this._buttonNavigationToggleRight = this.CreateQuickToolbarItem(Managers.UIManager.MainMenuManager.MnuToggleNavigation, "Hide / Show Navigation Right", "MainMenu", true, toggleButton:true,
				image: (NSImage)Resources.HiddenNavigationTemplate, alternateImage: (NSImage)Resources.RibbonNavigationTemplate, addToMenuFormRepresentation:true);

			this._buttonNavigationToggleRight.Item.View.Bind("State", this, "navigationToggleRight", ObjectHelper.NSDictionaryEmpty);

			this._toolbarItems.Add(_buttonNavigationToggleRight);

			// The search field moves into the toolbar only when the option places it Inside. It
			// reuses FilterControlDecorator's ConnectionFilter, keeps its width and sets its
			// height to 22, and is not selectable.
			if (Managers.OptionManager.Options.SearchFieldLocation == SearchFieldLocation.Inside)
			{
				var connectionFilter = DecoratorManager.FilterControlDecorator.ConnectionFilter;
				connectionFilter.BezelStyle = NSTextFieldBezelStyle.Rounded;
				connectionFilter.FocusRingType = NSFocusRingType.Default;
				connectionFilter.SetSize(new CoreGraphics.CGSize(connectionFilter.View.Frame.Width, 22));

				var barItem = new ConnectionFilterToolbarItem("Search Field", connectionFilter);
				barItem.VisibilityPriority = (int)NSToolbarItemVisibilityPriority.High;

				_buttonFilter = new ToolbarItemToggle
				{
					Item = barItem,
					Default = true,
					Group = "MainMenu"
				};

				this._toolbarItems.Add(_buttonFilter);
			}
		}

		#endregion
		
		#region Members
		
		/// <summary>
		/// Set by InitializeToolbar and read by RedrawQuickToolbarItems for the full screen check;
		/// null before the toolbar is built.
		/// </summary>
		private NSWindow _mainWindow;
		private RibbonPageGroup _groupAdd;
		private RibbonPageGroup _groupBatchEdit;
		private RibbonPageGroup _groupEdit;
		private RibbonPageGroup _groupExport;
		private RibbonPageGroup _groupOverride;
		private RibbonPageGroup _groupClipboard;
		private RibbonPageGroup _groupConnect;
		private RibbonPageGroup _groupDataEntry;
		private RibbonPageGroup _groupMacro;
		private RibbonPageGroup _groupMiscellaneous;
		private RibbonPageGroup _groupVPN;
		/// <summary>
		/// The Home page, used as the first selected page and as the fallback when another page is
		/// hidden.
		/// </summary>
		private RibbonPage _tabPageHome;
		private ToolbarItemToggle _buttonEditConnection;
		private ToolbarItemToggle _buttonFindConnection;
		private ToolbarItemToggle _buttonLockApplication;
		private ToolbarItemToggle _buttonShowNotification;
		private ToolbarItemToggle _buttonNavigationToggleLeft;
		private ToolbarItemToggle _buttonNavigationToggleRight;
		private ToolbarItemToggle _buttonAddEntry;
		private ToolbarItemToggle _buttonQuickConnect;
		private ToolbarItemToggle _buttonTextField;
		/// <summary>
		/// Backing field for NavigationToggleRight; write it only through the property so the
		/// change notifications fire.
		/// </summary>
		private bool _navigationToggleRight;
		private ToolbarItemToggle _buttonFilter;
		private RibbonPageGroup _groupAbout;
		private RibbonPageGroup _groupHelp;
		private RibbonPageGroup _groupSupport;
		private RibbonPageGroup _groupGenerators;
		private RibbonPageGroup _groupManager;
		private RibbonPageGroup _groupTools;
		private RibbonPage _tabPageTools;
		private RibbonPageGroup _groupLayout;
		private RibbonPageGroup _groupLogs;
		private RibbonPageGroup _groupPanels;
		private RibbonPageGroup _groupQuickLink;
		private RibbonPageGroup _groupSearch;
		private RibbonPageGroup _groupWindowTreeView;
		private RibbonPageGroup _groupWindowWindowsList;
		private RibbonPageGroup _groupAdminCleanUp;
		private RibbonPageGroup _groupManagement;
		private RibbonPageGroup _groupAdminOthers;
		private RibbonPageGroup _groupAdminSettings;
		private RibbonPage _tabPageAdmin;
		/// <summary>
		/// Native handle of the embedded view whose actions are listed now; 0 means none.
		/// RefreshActionsTabPage compares against it to decide whether to rebuild.
		/// </summary>
		private long _currentViewId;
		private RibbonPageGroup _groupActions;
		private RibbonPageGroup _groupConnection;
		private RibbonPageGroup _groupActionsEdit;
		private RibbonPageGroup _groupSettings;
		private RibbonPageGroup _groupExecuteSpecificCommand;
		/// <summary>
		/// The Actions page, hidden at creation and shown by SetControlStatesActionsTabPage
		/// whenever the dashboard is not current.
		/// </summary>
		private RibbonPage _tabPageAction;
		private RibbonPageGroup _groupDataSources;
		private RibbonPageGroup _groupImportExport;
		private RibbonPageGroup _groupLock;
		private RibbonPageGroup _groupOnline;
		private RibbonPageGroup _groupPreference;
		private RibbonPageGroup _groupQuit;
		/// <summary>
		/// The one list of toolbar items. InitializeToolbar fills it, and Handler and
		/// RedrawQuickToolbarItems read it; it is cleared on each InitializeToolbar call.
		/// </summary>
		private readonly List<ToolbarItemToggle> _toolbarItems = new List<ToolbarItemToggle>();
		/// <summary>
		/// Initial toolbar title, shown until Title is assigned.
		/// </summary>
		private string _title = ApplicationManager.ApplicationName;
		/// <summary>
		/// Both layout check states start On; change them through DashboardState and
		/// NavigationState so the bound check items follow.
		/// </summary>
		private NSCellStateValue _dashboardState = NSCellStateValue.On;
		private NSCellStateValue _navigationState = NSCellStateValue.On;
		#endregion
		#region FileTabPage

		public BarSubItem ButBackup { get; private set; }

		public BarButtonItem ButChangeCurrentPassword { get; private set; }

		public BarButtonItem ButChangeMasterKey { get; private set; }

		public BarButtonItem ButDataSources { get; private set; }

        public BarSubItem ButExport { get; private set; }

        public BarButtonItem ButGoOffline { get; private set; }

		public BarButtonItem ButGoOnline { get; private set; }

        public BarSubItem ButImport { get; private set; }

        public BarButtonItem ButLockApplication { get; private set; }

		public BarButtonItem ButManagePassword { get; private set; }

        public BarSubItem ButMyAccountInfo { get; private set; }

        public BarButtonItem ButMyDataSourceInfo { get; private set; }

		public BarButtonItem ButOptions { get; private set; }

		public BarButtonItem ButQuit { get; private set; }

        public BarSubItem ButRDMO { get; private set; }

        public BarButtonItem ButRefresh { get; private set; }

        public BarSubItem ButTemplates { get; private set; }

        public BarSubItem ButWorkspaces { get; private set; }

        public void SetControlStatesFileTabPage()
		{
		}

		/// <summary>
		/// Data sources group. The account info drop-down refreshes the main menu states, not the
		/// edit menu states, because its items belong to the main menu.
		/// </summary>
		private void InitializeFileTabPageGroupDataSources()
		{
			this._groupDataSources = AddRibbonPageGroup("_GroupBoxLibraries", UIResources.pnlFileDataSources, null);
			this.ButRefresh = this.AddBarButtonItem(this._groupDataSources, Managers.UIManager.MainMenuManager.MnuRefresh, RibbonItemStyles.Large);
			this.ButDataSources = this.AddBarButtonItem(this._groupDataSources, Managers.UIManager.MainMenuManager.MnuDataSources, RibbonItemStyles.Large);
			this.ButMyAccountInfo = this.AddBarSubItemDropDown(this._groupDataSources, Managers.UIManager.MainMenuManager.MnuMyAccountInfo, () =>
			{
				Managers.UIManager.MainMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.MnuMyAccountInfo.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
			this.ButChangeMasterKey = this.AddBarButtonItem(this._groupDataSources, Managers.UIManager.MainMenuManager.MnuChangeMasterKey, RibbonItemStyles.Large);
			this.ButManagePassword = this.AddBarButtonItem(this._groupDataSources, Managers.UIManager.MainMenuManager.MnuManagePassword, RibbonItemStyles.Large);
			this.ButChangeCurrentPassword = this.AddBarButtonItem(this._groupDataSources, Managers.UIManager.MainMenuManager.MnuChangePassword, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Import and export drop-downs; each lists its own menu's items after refreshing the main
		/// menu states.
		/// </summary>
		private void InitializeFileTabPageGroupImportExport()
		{
			this._groupImportExport = AddRibbonPageGroup("_GroupImportExport", UIResources.pnlFileImportExport, null);
			this.ButImport = this.AddBarSubItemDropDown(this._groupImportExport, Managers.UIManager.MainMenuManager.MnuImport, () =>
			{
				Managers.UIManager.MainMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.MnuImport.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
			this.ButExport = this.AddBarSubItemDropDown(this._groupImportExport, Managers.UIManager.MainMenuManager.MnuExport, () =>
			{
				Managers.UIManager.MainMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.MnuExport.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Lock group with four large buttons. MnuLockApplication also backs a toolbar button, so
		/// both share its enabled state.
		/// </summary>
		private void InitializeFileTabPageGroupLock()
		{
			//FileTabPage GroupLock
			this._groupLock = AddRibbonPageGroup("_GroupLock", UIResources.pnlFileLock, null);

			this.ButGoOnline = this.AddBarButtonItem(this._groupLock, Managers.UIManager.MainMenuManager.MnuGoOnline, RibbonItemStyles.Large);
			this.ButGoOffline = this.AddBarButtonItem(this._groupLock, Managers.UIManager.MainMenuManager.MnuGoOffline, RibbonItemStyles.Large);
			this.ButLockApplication = this.AddBarButtonItem(this._groupLock, Managers.UIManager.MainMenuManager.MnuLockApplication, RibbonItemStyles.Large);
			this.ButMyDataSourceInfo = this.AddBarButtonItem(this._groupLock, Managers.UIManager.MainMenuManager.MnuMyDataSourceInfo, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Online group with two drop-downs, each listing the items of the menu it is bound to.
		/// </summary>
		private void InitializeFileTabPageGroupOnline()
		{
			//FileTabPage GroupOnline
			this._groupOnline = AddRibbonPageGroup("_GroupOnline", UIResources.pnlFileOnline, null);

            this.ButRDMO = this.AddBarSubItemDropDown(this._groupOnline, Managers.UIManager.MainMenuManager.MnuRDMO, () =>
            {
	            Managers.UIManager.MainMenuManager.SetControlStates();
	            return Managers.UIManager.MainMenuManager.MnuRDMO.DropDownItems.ToArray();
            }, RibbonItemStyles.Large);

            this.ButBackup = this.AddBarSubItemDropDown(this._groupOnline, Managers.UIManager.MainMenuManager.MnuRDMOBackup, () =>
            {
	            Managers.UIManager.MainMenuManager.SetControlStates();
	            return Managers.UIManager.MainMenuManager.MnuRDMOBackup.DropDownItems.ToArray();
            }, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Preference group. The templates button binds to MnuTemplates but lists
		/// MnuDefaultSettings' items. The workspaces delegate also calls RefreshWorkspaces before
		/// listing, so its entries are rebuilt each time the list is produced.
		/// </summary>
		private void InitializeFileTabPageGroupPreference()
		{
			// FileTabPage GroupPreference
			this._groupPreference = AddRibbonPageGroup("GroupPreference", UIResources.pnlFilePreferences, null);

			this.ButTemplates = this.AddBarSubItemDropDown(this._groupPreference, Managers.UIManager.MainMenuManager.MnuTemplates, () =>
			{
				Managers.UIManager.MainMenuManager.SetControlStates();
				return Managers.UIManager.MainMenuManager.MnuDefaultSettings.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
			this.ButWorkspaces = this.AddBarSubItemDropDown(this._groupPreference, Managers.UIManager.MainMenuManager.MnuWorkspaces, () =>
			{
				Managers.UIManager.MainMenuManager.SetControlStates();
				Managers.UIManager.MainMenuManager.RefreshWorkspaces();
				return Managers.UIManager.MainMenuManager.MnuWorkspaces.DropDownItems.ToArray();
			}, RibbonItemStyles.Large);
			this.ButOptions = this.AddBarButtonItem(this._groupPreference, Managers.UIManager.MainMenuManager.MnuOptions, RibbonItemStyles.Large);
		}
		private void InitializeFileTabPageGroupQuit()
		{
			this._groupQuit = AddRibbonPageGroup("_GroupQuit", UIResources.pnlFileQuit, null);
			this.ButQuit = this.AddBarButtonItem(this._groupQuit, Managers.UIManager.MainMenuManager.MnuExit, RibbonItemStyles.Large);
		}
		/// <summary>
		/// File page order is Lock, Online, Data sources, Import/Export, Preference, Quit; the
		/// array, not the build order, decides the page order.
		/// </summary>
		private void InitializeFileTabPage()
		{
			this.InitializeFileTabPageGroupLock();
			this.InitializeFileTabPageGroupOnline();
			this.InitializeFileTabPageGroupDataSources();
			this.InitializeFileTabPageGroupImportExport();
			this.InitializeFileTabPageGroupPreference();
			this.InitializeFileTabPageGroupQuit();

			var _pageGroups = new RibbonPageGroup[]
			{
				this._groupLock,
				this._groupOnline,
				this._groupDataSources,
				this._groupImportExport,
				this._groupPreference,
				this._groupQuit
			};

			//FileTabPage RibbonControl
			this.AddRibbonPage("tabPageFile", UIResources.mnuFile, _pageGroups);
		}

		#endregion

		#region ToolsTabPage
		public BarButtonItem ButPasswordAnalyzer { get; private set; }

		public BarButtonItem ButLocalInventoryReport { get; private set; }

		public BarButtonItem ButPasswordGenerator { get; private set; }

		public BarButtonItem ButSSHKeyGenerator { get; private set; }

		public BarButtonItem ButTrpPlayer { get; private set; }

		public void SetControlStatesToolsTabPage()
		{
		}

		private void InitializeToolsTabPageGroupGenerators()
		{
			this._groupGenerators = AddRibbonPageGroup("GroupGenerators", UIResources.pnlToolsGenerators, null);
			this.ButPasswordGenerator = this.AddBarButtonItem(this._groupGenerators, Managers.UIManager.MainMenuManager.MnuPasswordGenerator, RibbonItemStyles.Large);
			this.ButSSHKeyGenerator = this.AddBarButtonItem(this._groupGenerators, Managers.UIManager.MainMenuManager.MnuSSHKeyGenerator, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Assigns ButExtensionsManager, which is declared in the Search region further down.
		/// </summary>
		private void InitializeToolsTabPageGroupManager()
		{
			this._groupManager = AddRibbonPageGroup("GroupManager", UIResources.pnlToolsManagers, null);
			this.ButExtensionsManager = this.AddBarButtonItem(this._groupManager, Managers.UIManager.MainMenuManager.MnuExtensionsManager, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Tools page; the groups are built in the same order the array lists them.
		/// </summary>
		private void InitializeToolsTabPage()
		{
			this.InitializeToolsTabPageGroupGenerators();
			this.InitializeToolsTabPageGroupTools();
			this.InitializeToolsTabPageGroupManager();

			this._tabPageTools = this.AddRibbonPage("tabPageTools", UIResources.gbTools, new RibbonPageGroup[] { this._groupGenerators, this._groupTools, this._groupManager });
		}

		/// <summary>
		/// Tools group; its caption reuses the mnuTools menu text.
		/// </summary>
		private void InitializeToolsTabPageGroupTools()
		{
			this._groupTools = AddRibbonPageGroup("GroupTools", UIResources.mnuTools, null);
			this.ButPasswordAnalyzer = this.AddBarButtonItem(this._groupTools, Managers.UIManager.MainMenuManager.MnuPasswordAnalyzer, RibbonItemStyles.Large);
			this.ButLocalInventoryReport = this.AddBarButtonItem(this._groupTools, Managers.UIManager.MainMenuManager.MnuMyInventory, RibbonItemStyles.Large);
		    this.ButTrpPlayer = this.AddBarButtonItem(this._groupTools, Managers.UIManager.MainMenuManager.MnuTrpPlayer, RibbonItemStyles.Large);
        }

		#endregion
		#region Viewlog

		public BarButtonItem ButAllConnection { get; private set; }

		public BarButtonItem ButDownloads { get; private set; }

		public BarButtonItem ButFavoriteConnection { get; private set; }

		public BarButtonItem ButSELROVIAConnection { get; private set; }

		public BarButtonItem ButOpenedConnection { get; private set; }

		public BarButtonItem ButPersonalConnection { get; private set; }

		public BarButtonItem ButQuickConnect { get; private set; }

		public BarButtonItem ButViewAdvancedSearch { get; private set; }

		public BarButtonItem ButViewConnectionLogGlobal { get; private set; }

		public BarButtonItem ButViewConnectionLogLocal { get; private set; }

		public BarButtonItem ButViewCredentials { get; private set; }

		public BarButtonItem ButViewMultiVaultAdvancedSearch { get; private set; }

		public BarButtonItem ButViewTodoGlobal { get; private set; }

		public BarCheckItem ChkDashboard { get; private set; }

		public BarCheckItem ChkNavigation { get; private set; }

		/// <summary>
		/// Exported as "dashboardState" with manual change notifications; ChkDashboard's Value is
		/// bound to it, so setting this property checks or unchecks the item.
		/// </summary>
		[Export("dashboardState")]
		public NSCellStateValue DashboardState
		{
			get => _dashboardState;
			set
			{
				WillChangeValue("dashboardState");
				_dashboardState = value;
				DidChangeValue("dashboardState");
			}
		}

		/// <summary>
		/// Exported as "navigationState"; ChkNavigation's Value is bound to it in the same way.
		/// </summary>
		[Export("navigationState")]
		public NSCellStateValue NavigationState
		{
			get => _navigationState;
			set
			{
				WillChangeValue("navigationState");
				_navigationState = value;
				DidChangeValue("navigationState");
			}
		}

		/// <summary>
		/// Layout group. Both check items observe this decorator rather than a menu item, so their
		/// checked state comes from NavigationState and DashboardState, while caption and enabled
		/// state come from the menu items.
		/// </summary>
		private void InitializeViewTabPageGroupLayout()
		{
			//ViewTabPage GroupViewLayout
			this._groupLayout = AddRibbonPageGroup("GroupViewLayout", UIResources.pnlViewLayout, null);

			this.ChkNavigation = this.AddBarCheckItem(this._groupLayout, Managers.UIManager.MainMenuManager.MnuToggleNavigation, this, "navigationState", RibbonItemStyles.Large);
			this.ChkDashboard = this.AddBarCheckItem(this._groupLayout, Managers.UIManager.MainMenuManager.MnuToggleDashboard, this, "dashboardState", RibbonItemStyles.Large);
		}

		private void InitializeViewTabPageGroupLogs()
		{
			//ViewTabPage GroupViewLogs
			this._groupLogs = AddRibbonPageGroup("GroupViewLogs", UIResources.pnlViewLogs, null);

			this.ButViewConnectionLogLocal = this.AddBarButtonItem(this._groupLogs, Managers.UIManager.MainMenuManager.MnuViewConnectionLogLocal, RibbonItemStyles.Large);
		}
		/// <summary>
		/// Panels group. Three buttons use SmallWithoutText, so only their icons show; they keep
		/// their tooltips through the ToolTip binding.
		/// </summary>
		private void InitializeViewTabPageGroupPanels()
		{
			//ViewTabPage GroupViewPanels
			this._groupPanels = AddRibbonPageGroup("GroupViewPanels", UIResources.pnlViewPanels, null);

			this.ButAllConnection = this.AddBarButtonItem(this._groupPanels, Managers.UIManager.MainMenuManager.MnuAllConnection, RibbonItemStyles.Large);
			this.ButPersonalConnection = this.AddBarButtonItem(this._groupPanels, Managers.UIManager.MainMenuManager.MnuPersonalConnection, RibbonItemStyles.Large);
			this.ButOpenedConnection = this.AddBarButtonItem(this._groupPanels, Managers.UIManager.MainMenuManager.MnuOpenedConnection, RibbonItemStyles.SmallWithoutText);
			this.ButFavoriteConnection = this.AddBarButtonItem(this._groupPanels, Managers.UIManager.MainMenuManager.MnuFavoriteConnection, RibbonItemStyles.SmallWithoutText);
			this.ButSELROVIAConnection = this.AddBarButtonItem(this._groupPanels, Managers.UIManager.MainMenuManager.MnuSELROVIAConnection, RibbonItemStyles.SmallWithoutText);
			this.ButViewTodoGlobal = this.AddBarButtonItem(this._groupPanels, Managers.UIManager.MainMenuManager.MnuViewTodoGlobal, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Group named "GroupQuickLink" with the search caption; it holds the two advanced search
		/// buttons.
		/// </summary>
		private void InitializeViewTabPageGroupQuickLink()
		{
			//ViewTabPage GroupQuickLink
			this._groupQuickLink = AddRibbonPageGroup("GroupQuickLink", UIResources.lblSearch, null);

			this.ButViewAdvancedSearch = this.AddBarButtonItem(this._groupQuickLink, Managers.UIManager.MainMenuManager.MnuAdvancedSearch, RibbonItemStyles.Large);
			this.ButViewMultiVaultAdvancedSearch = this.AddBarButtonItem(this._groupQuickLink, Managers.UIManager.MainMenuManager.MnuMultiVaultAdvancedSearch, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Group named "GroupSearch" with the view caption; it holds quick connect, the global log,
		/// credentials and downloads.
		/// </summary>
		private void InitializeViewTabPageGroupSearch()
		{
			//ViewTabPage GroupSearch
			this._groupSearch = AddRibbonPageGroup("GroupSearch", UIResources.pnlViewView, null);

			this.ButQuickConnect = this.AddBarButtonItem(this._groupSearch, Managers.UIManager.MainMenuManager.MnuQuickConnect, RibbonItemStyles.Large);
            this.ButViewConnectionLogGlobal = this.AddBarButtonItem(this._groupSearch, Managers.UIManager.MainMenuManager.MnuViewConnectionLogGlobal, RibbonItemStyles.Large);
            this.ButViewCredentials = this.AddBarButtonItem(this._groupSearch, Managers.UIManager.MainMenuManager.MnuViewCredentials, RibbonItemStyles.Large);
            this.ButDownloads = this.AddBarButtonItem(this._groupSearch, Managers.UIManager.MainMenuManager.MnuDownloads, RibbonItemStyles.Large);
        }

        /// <summary>
        /// The logs group is set visible on every state pass.
        /// </summary>
        public void SetControlStatesViewTabPage()
		{
            this._groupLogs.Visible = true;
		}

		/// <summary>
		/// View page order is Panels, Quick link, Search, Logs, Layout.
		/// </summary>
		private void InitializeViewTabPage()
		{
			this.InitializeViewTabPageGroupPanels();
			this.InitializeViewTabPageGroupQuickLink();
			this.InitializeViewTabPageGroupSearch();
			this.InitializeViewTabPageGroupLogs();
			this.InitializeViewTabPageGroupLayout();

			var _pageGroups = new RibbonPageGroup[]
			{
				this._groupPanels,
				this._groupQuickLink,
				this._groupSearch,
				this._groupLogs,
				this._groupLayout
			};

			//ViewTabPage RibbonControl
			this.AddRibbonPage("tabPageView", UIResources.mnuView, _pageGroups);
		}

		#endregion
		#region ViewLayout

		public BarButtonItem ButCloseAll { get; private set; }

		public BarButtonItem ButCloseCurrent { get; private set; }

		public BarButtonItem ButCollapseAll { get; private set; }

		public BarButtonItem ButExpandAll { get; private set; }

        public BarButtonItem ButResetLayout { get; private set; }

        /// <summary>
        /// The tree view group shows only when the UI view mode is Left.
        /// </summary>
        public void SetControlStatesWindowTabPage()
		{
			this._groupWindowTreeView.Visible = Kernel.UIService.ViewMode == ViewMode.Left;
		}

        /// <summary>
        /// Windows-list group: close current, close all and reset layout, all large.
        /// </summary>
        private void InitializeWindowTabPageWindowsList()
        {
	        //WindowTabPage GroupWindow_WindowsList
	        this._groupWindowWindowsList = AddRibbonPageGroup("GroupWindow_WindowsList", UIResources.pnlWindowWindows, null);

	        this.ButCloseCurrent = this.AddBarButtonItem(this._groupWindowWindowsList, Managers.UIManager.MainMenuManager.MnuCloseCurrent, RibbonItemStyles.Large);
	        this.ButCloseAll = this.AddBarButtonItem(this._groupWindowWindowsList, Managers.UIManager.MainMenuManager.MnuCloseAll, RibbonItemStyles.Large);
	        this.ButResetLayout = this.AddBarButtonItem(this._groupWindowWindowsList, Managers.UIManager.MainMenuManager.MnuResetLayout, RibbonItemStyles.Large);
        }
        /// <summary>
        /// Tree view group with the expand-all and collapse-all buttons from the edit menu manager.
        /// </summary>
        private void InitializeWindowTabPageTreeView()
        {
            //WindowTabPage GroupWindow_TreeView
            this._groupWindowTreeView = AddRibbonPageGroup("GroupWindow_TreeView", UIResources.pnlWindowTreeView, null);

            this.ButExpandAll = this.AddBarButtonItem(this._groupWindowTreeView, Managers.UIManager.MainMenuManager.EditMenuManager.MnuExpandAll, RibbonItemStyles.Large);
            this.ButCollapseAll = this.AddBarButtonItem(this._groupWindowTreeView, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCollapseAll, RibbonItemStyles.Large);

        }

        private void InitializeWindowTabPage()
        {
	        this.InitializeWindowTabPageWindowsList();
	        this.InitializeWindowTabPageTreeView();

	        // This array lists the windows-list group before the tree view group.
	        var _pageGroups = new RibbonPageGroup[]
	        {
		        this._groupWindowWindowsList,
		        this._groupWindowTreeView,
	        };

	        //WindowTabPage RibbonControl
	        this.AddRibbonPage("tabPageWindow", UIResources.mnuWindow, _pageGroups);
        }

		#endregion
		#region DatasourceTabPage

		public BarButtonItem ButDatabaseSettings { get; private set; }

		public BarButtonItem ButDataSourcePermissions { get; private set; }

		public BarButtonItem ButPackDatabase { get; private set; }

		public BarButtonItem ButReports { get; private set; }

		public BarButtonItem ButRepositories { get; private set; }

		public BarButtonItem ButRoles { get; private set; }

		public BarButtonItem ButLicenses { get; private set; }

		public BarButtonItem ButRootSettings { get; private set; }

		public BarButtonItem ButSecurityGroups { get; private set; }

		public BarButtonItem ButSecurityProvider { get; private set; }

		public BarButtonItem ButTrash { get; private set; }

		public BarButtonItem ButUsers { get; private set; }

		/// <summary>
		/// The whole Admin page is hidden while no data source is set; SetControlStates then moves
		/// the selection to Home if Admin was selected.
		/// </summary>
		public void SetControlStatesAdminTabPage()
		{
			this._tabPageAdmin.Visible = Kernel.ConnectionService.DataSource != null;
		}

		/// <summary>
		/// Clean-up group with the single pack button.
		/// </summary>
		private void InitializeAdminTabPageGroupAdminCleanUp()
		{
			this._groupAdminCleanUp = this.AddRibbonPageGroup("GroupAdmin_CleanUp", UIResources.pnlAdminCleanUp, null);

			this.ButPackDatabase = this.AddBarButtonItem(this._groupAdminCleanUp, Managers.UIManager.MainMenuManager.MnuPackDataSource, RibbonItemStyles.Large);
		}
		private void InitializeAdminTabPageGroupManagement()
		{
			this._groupManagement = this.AddRibbonPageGroup("GroupAdmin_Management", UIResources.pnlAdminManagement, null);

			this.ButUsers = this.AddBarButtonItem(this._groupManagement, Managers.UIManager.MainMenuManager.MnuUsers, RibbonItemStyles.Large);
			this.ButRoles = this.AddBarButtonItem(this._groupManagement, Managers.UIManager.MainMenuManager.MnuRoles, RibbonItemStyles.Large);
			this.ButRepositories = this.AddBarButtonItem(this._groupManagement, Managers.UIManager.MainMenuManager.MnuRepository, RibbonItemStyles.Large);
			this.ButLicenses = this.AddBarButtonItem(this._groupManagement, Managers.UIManager.MainMenuManager.MnuLicense, RibbonItemStyles.Large);
			this.ButSecurityGroups = this.AddBarButtonItem(this._groupManagement, Managers.UIManager.MainMenuManager.MnuSecurityGroups, RibbonItemStyles.Large);
		}
		private void InitializeAdminTabPageGroupOthers()
		{
			this._groupAdminOthers = this.AddRibbonPageGroup("GroupAdmin_Others", UIResources.pnlAdminOther, null);

			this.ButReports = this.AddBarButtonItem(this._groupAdminOthers, Managers.UIManager.MainMenuManager.MnuReports, RibbonItemStyles.Large);
			this.ButTrash = this.AddBarButtonItem(this._groupAdminOthers, Managers.UIManager.MainMenuManager.MnuViewDeleted, RibbonItemStyles.Large);
		}

		private void InitializeAdminTabPageGroupSettings()
		{
			//AdminTabPage GroupAdmin_Settings
			this._groupAdminSettings = this.AddRibbonPageGroup("GroupAdmin_Settings", UIResources.pnlAdminSettings, null);

			this.ButRootSettings = this.AddBarButtonItem(this._groupAdminSettings, Managers.UIManager.MainMenuManager.MnuRootSettings, RibbonItemStyles.Large);
            this.ButDatabaseSettings = this.AddBarButtonItem(this._groupAdminSettings, Managers.UIManager.MainMenuManager.MnuDatabaseSettings, RibbonItemStyles.Large);
            this.ButDataSourcePermissions = this.AddBarButtonItem(this._groupAdminSettings, Managers.UIManager.MainMenuManager.MnuDataSourcePermissions, RibbonItemStyles.Large);
			this.ButSecurityProvider = this.AddBarButtonItem(this._groupAdminSettings, Managers.UIManager.MainMenuManager.MnuSecurityProvider, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Groups are built in one order and placed in another; the array sets the page order of
		/// Management, Others, Settings, Clean-up. _tabPageAdmin is kept for the visibility rule
		/// above.
		/// </summary>
		private void InitializeAdminTabPage()
		{
			this.InitializeAdminTabPageGroupManagement();
			this.InitializeAdminTabPageGroupOthers();
			this.InitializeAdminTabPageGroupSettings();
			this.InitializeAdminTabPageGroupAdminCleanUp();

			var _pageGroups = new RibbonPageGroup[]
			{
				this._groupManagement,
				this._groupAdminOthers,
				this._groupAdminSettings,
				this._groupAdminCleanUp
			};

			this._tabPageAdmin = this.AddRibbonPage("tabPageAdmin", UIResources.mnuAdmin, _pageGroups);
		}
		#endregion

		#region ActionTabPage

		public BarButtonItem ButDisconnect { get; private set; }

		public BarButtonItem ButDisconnectAll { get; private set; }

        public BarButtonItem ButDisconnectAllExceptCurrent { get; private set; }

        public BarButtonItem ButDuplicate { get; private set; }

        public BarButtonItem ButLogOffEmbedded { get; private set; }

        public BarButtonItem ButReconnectEmbedded { get; private set; }

		public BarButtonSubItem ButRunTypingMacroEmbedded { get; private set; }

		public BarButtonItem ButSaveConnectionAs { get; private set; }

		public BarCheckItem ChkTogglePinned { get; private set; }

		/// <summary>
		/// Lists the current embedded view's contextual actions in the special-command group. With
		/// no embedded controller view, the group is emptied and the id reset to 0. When the view's
		/// handle differs from _currentViewId, the group is cleared and rebuilt and the page
		/// content reinitialized. For the same view only view.SetControlStates runs, so repeated
		/// state passes do not rebuild the items. For example, switching from view A to view B
		/// rebuilds once, and later passes while B stays current only refresh B.
		/// </summary>
		public void RefreshActionsTabPage()
		{
			if (!(Managers.EmbeddedViewManager.CurrentEmbeddedView is BaseEmbeddedViewController view))
			{
				_currentViewId = 0;
				RefreshGroupActions(_groupExecuteSpecificCommand);
				return;
			}

			if (_currentViewId != view.Handle.ToInt64())
			{
				_currentViewId = view.Handle.ToInt64();

				// If ContextualActions is not an IToolStripMenuItem array, the cast yields null
				// and the group stays empty.
				var actions = view.ContextualActions as IToolStripMenuItem[];

				RefreshGroupActions(_groupExecuteSpecificCommand);

				if (!ArrayUtils.IsNullOrEmpty(actions))
				{
					foreach (var rootItem in actions)
					{
						if (rootItem != null)
						{
							BaseRibbonItem ribbonItem;

							// Actions with child items become drop-downs and the rest become plain
							// large buttons; null entries are skipped.
							if (rootItem.DropDownItems != null && rootItem.DropDownItems.Count > 0)
							{
								// The delegate captures this loop's rootItem and reads its
								// children when called. Unlike the fixed drop-downs, it does not
								// refresh any menu states first.
								ribbonItem = this.AddBarSubItemDropDown(this._groupExecuteSpecificCommand, rootItem, () => rootItem.DropDownItems.ToArray(), RibbonItemStyles.Large);
							}
							else
							{
								ribbonItem = this.AddBarButtonItem(this._groupExecuteSpecificCommand, rootItem, RibbonItemStyles.Large);
							}

							// Actions with no images get the execute-macro images. If either step
							// throws ArgumentException, the rest of this block is skipped for that
							// item and the loop goes on.
							try
							{
								if (ribbonItem.Glyph == null)
								{
									ribbonItem.Unbind("Image");
									ribbonItem.Glyph = (NSImage)ImageResources.RibbonExecuteMacroSmall;
								}

								if (ribbonItem.LargeGlyph == null)
								{
									ribbonItem.Unbind("LargeImage");
									ribbonItem.LargeGlyph = (NSImage)ImageResources.RibbonExecuteMacroLarge;
								}
							}
							catch (ArgumentException) { }
							
						}

					}

					((IMainForm)Managers.UIManager.FrmMain).SetControlStates();
				}


				// Runs only after a rebuild, so the page lays out the new set of groups and items.
				_tabPageAction.InitializeContent();
			}
			else
			{
				view.SetControlStates();
			}
		}

		/// <summary>
		/// The Actions page is hidden while the dashboard is the current embedded view. The refresh
		/// then runs on every state pass, including for a hidden page.
		/// </summary>
		public void SetControlStatesActionsTabPage()
		{

            this._tabPageAction.Visible = !Kernel.EmbeddedViewService.IsDashboardCurrent;
            this.RefreshActionsTabPage();
			
		}

		/// <summary>
		/// Removes every item from the group; RefreshActionsTabPage adds the new ones afterwards.
		/// </summary>
		private void RefreshGroupActions(RibbonPageGroup g)
		{
			g.Clear();
		}

		/// <summary>
		/// Builds the actions group and also creates the special-command group, which stays empty
		/// until RefreshActionsTabPage fills it. The type-clipboard button is added but not kept in
		/// a property.
		/// </summary>
		private void InitializeActionsTabPageGroupActions()
		{
			this._groupActions = AddRibbonPageGroup("GroupActionstabPageAction", UIResources.pnlActionsActions, null);
            this.ButRunTypingMacroEmbedded = this.AddBarButtonItemDropDown(this._groupActions, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRunTypingMacro, () =>
            {
	            Managers.UIManager.MainMenuManager.EditMenuManager.SetControlStates();
	            return RibbonControlDecorator.MenusPlayMacro;
            }, RibbonItemStyles.Large);
			this.AddBarButtonItem(this._groupActions, Managers.UIManager.MainMenuManager.MnuTypeClipboard, RibbonItemStyles.Large);

			//ActionsTabPage GroupSpecificCommand
			this._groupExecuteSpecificCommand = AddRibbonPageGroup("GroupSpecificCommandtabPageAction", UIResources.pnlActionsSpecialCommands, null);
		}

		/// <summary>
		/// Connection group. Most items come from the embedded menu manager, but log off reuses the
		/// edit menu's MnuLogOff, the same menu item behind ButLogOff on Home.
		/// </summary>
		private void InitializeActionsTabPageGroupConnection()
		{
			//ActionsTabPage GroupConnection
			this._groupConnection = AddRibbonPageGroup("GroupConnectiontabPageAction", UIResources.pnlActionsConnection, null);

			this.ButReconnectEmbedded = this.AddBarButtonItem(this._groupConnection, Managers.UIManager.EmbeddedMenuManager.MnuReconnect, RibbonItemStyles.Large);
			this.ButDisconnect = this.AddBarButtonItem(this._groupConnection, Managers.UIManager.EmbeddedMenuManager.MnuDisconnect, RibbonItemStyles.Large);
			this.ButDisconnectAll = this.AddBarButtonItem(this._groupConnection, Managers.UIManager.EmbeddedMenuManager.MnuDisconnectAll);
			this.ButDisconnectAllExceptCurrent = this.AddBarButtonItem(this._groupConnection, Managers.UIManager.EmbeddedMenuManager.MnuDisconnectAllExceptCurrent);
			this.ButLogOffEmbedded = this.AddBarButtonItem(this._groupConnection, Managers.UIManager.MainMenuManager.EditMenuManager.MnuLogOff);
        }

		private void InitializeActionsTabPageGroupEdit()
		{
			//ActionsTabPage GroupEdit
			this._groupActionsEdit = AddRibbonPageGroup("GroupEdittabPageAction", UIResources.pnlActionsEdit, null);

			this.ButSaveConnectionAs = this.AddBarButtonItem(this._groupActionsEdit, Managers.UIManager.EmbeddedMenuManager.MnuSaveConnectionAs);
            this.ButDuplicate = this.AddBarButtonItem(this._groupActionsEdit, Managers.UIManager.EmbeddedMenuManager.MnuDuplicate);
        }

		private void InitializeActionsTabPageGroupSettings()
		{
			//ActionsTabPage GroupSettings
			this._groupSettings = AddRibbonPageGroup("GroupSettingstabPageAction", UIResources.pnlActionsSettings, null);

			// The check item's Value follows the pinned menu item's own "Value" key, so the ribbon
			// and the menu show one pinned state.
			this.ChkTogglePinned = this.AddBarCheckItem(this._groupSettings, Managers.UIManager.EmbeddedMenuManager.MnuTogglePinned, Managers.UIManager.EmbeddedMenuManager.MnuTogglePinned as NSObject, "Value", RibbonItemStyles.Large);
		}

		/// <summary>
		/// Groups are built in one order and placed in another; the page order is Connection,
		/// Actions, Special commands, Settings, Edit. The page starts hidden, and
		/// SetControlStatesActionsTabPage decides later whether to show it.
		/// </summary>
		private void InitializeActionsTabPage()
		{
			this.InitializeActionsTabPageGroupConnection();
			this.InitializeActionsTabPageGroupActions();
			this.InitializeActionsTabPageGroupEdit();
			this.InitializeActionsTabPageGroupSettings();

			var _pageGroups = new RibbonPageGroup[]
			{
				this._groupConnection,
				this._groupActions,
				this._groupExecuteSpecificCommand,
				this._groupSettings,
				this._groupActionsEdit
			};

			//ActionsTabPage RibbonControl
			this._tabPageAction = this.AddRibbonPage("tabPageAction", UIResources.gbActions, _pageGroups);
			// Hidden until the first state pass, which Initialize runs right after building all
			// pages.
			_tabPageAction.Visible = false;
		}

		#endregion
		#region HelpTabPage

		public void SetControlStatesHelpTabPage()
		{

		}

		/// <summary>
		/// About group; like the rest of the Help tab, its buttons are not kept in properties.
		/// </summary>
		private void InitializeHelpTabPageGroupAbout()
		{
			this._groupAbout = this.AddRibbonPageGroup("GroupAbout", UIResources.pnlHelpAbout, null);

			this.AddBarButtonItem(this._groupAbout, Managers.UIManager.MainMenuManager.MnuCheckVersion, RibbonItemStyles.Large);
			this.AddBarButtonItem(this._groupAbout, Managers.UIManager.MainMenuManager.MnuAbout, RibbonItemStyles.Large);
		}

		private void InitializeHelpTabPageGroupHelp()
		{
			this._groupHelp = AddRibbonPageGroup("GroupHelp", UIResources.pnlHelpHelp, null);

			this.AddBarButtonItem(this._groupHelp, Managers.UIManager.MainMenuManager.MnuHelpOnline, RibbonItemStyles.Large);
			this.AddBarButtonItem(this._groupHelp, Managers.UIManager.MainMenuManager.MnuRegisterVersion, RibbonItemStyles.Large);
			this.AddBarButtonItem(this._groupHelp, Managers.UIManager.MainMenuManager.MnuHomePage, RibbonItemStyles.Large);
		}

		/// <summary>
		/// Support group: four large buttons followed by three small ones with text.
		/// </summary>
		private void InitializeHelpTabPageGroupSupport()
		{
			this._groupSupport = AddRibbonPageGroup("GroupSupport", UIResources.pnlHelpSupport, null);

			this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuViewLog, RibbonItemStyles.Large);
			this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuViewSessionLogs, RibbonItemStyles.Large);
			this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuDiagnostic, RibbonItemStyles.Large);
            this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuProfiler, RibbonItemStyles.Large);
            this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuEmailSupport);
			this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuForum);
			this.AddBarButtonItem(this._groupSupport, Managers.UIManager.MainMenuManager.MnuChangeHistory);
		}

		/// <summary>
		/// Help page order is Help, Support, About, the same order the groups are built in.
		/// </summary>
		private void InitializeHelpTabPage()
		{
			this.InitializeHelpTabPageGroupHelp();
			this.InitializeHelpTabPageGroupSupport();
			this.InitializeHelpTabPageGroupAbout();

			this.AddRibbonPage("tabPageHelp", UIResources.mnuHelp, new RibbonPageGroup[] { this._groupHelp, this._groupSupport, this._groupAbout });
		}
		#endregion

		#region Search

		public BarButtonItem ButExtensionsManager { get; private set; }
        #endregion

		#region Nested types

		/// <summary>
		/// A text field that returns null from HitTest, so it receives no mouse events and clicks
		/// on the title area go to the views beneath it.
		/// </summary>
		private class TextField : NSTextField
		{
			public TextField()
			{
			}

			public override NSView HitTest(CGPoint aPoint)
			{
				return null;
			}
		}

		/// <summary>
		/// Toolbar delegate that answers from the decorator's _toolbarItems. The allowed and
		/// default identifier lists are copied once in the constructor, so items added to the list
		/// later are not included; selectable identifiers and inserted items are read fresh on each
		/// call.
		/// </summary>
		private class Handler : NSToolbarDelegate
		{
			private readonly string[] _allowedIdentifiers;
			private readonly RibbonControlDecorator _decorator;
			private readonly string[] _defaultIdentifiers;

			public Handler(RibbonControlDecorator decorator)
			{
				this._decorator = decorator;

				var flexibleSpace = (string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier;

				// Allowed identifiers are every built item plus the standard space and flexible
				// space identifiers.
				var allowed = new List<string>(this._decorator._toolbarItems.Select(t => t.Identifier))
				{
					(string)AppkitConstants.NSToolbarSpaceItemIdentifier,
					flexibleSpace
				};
				this._allowedIdentifiers = allowed.ToArray();

				var defaults = new List<string>();
				// GroupBy keeps the order in which each group first appears, so with the current
				// items the groups are Edit, N/A, MainMenu.
				var groups = this._decorator._toolbarItems.Where(t => t.Default).GroupBy(t => t.Group).ToArray();

				for (int i = 0; i < groups.Length; i++)
				{
					defaults.AddRange(groups[i].Select(t => t.Identifier));

					// A flexible space follows every group except the last; a group of one item
					// always gets one after it. Traced on the current items: Edit (six items, not
					// last) adds a space, N/A (the title alone) adds a space, and MainMenu (last,
					// two or three items) adds none.
					if (groups[i].Count() == 1 || i != groups.Length - 1)
					{
						defaults.Add(flexibleSpace);
					}
				}

				// Removes the trailing space that a one-item last group adds, so the default
				// layout never ends with a flexible space.
				if (defaults.LastOrDefault() == flexibleSpace)
				{
					defaults.RemoveAt(defaults.Count - 1);
				}

				this._defaultIdentifiers = defaults.ToArray();
			}

			public override string[] AllowedItemIdentifiers(NSToolbar toolbar)
			{
				return this._allowedIdentifiers;
			}

			public override string[] DefaultItemIdentifiers(NSToolbar toolbar)
			{
				return this._defaultIdentifiers;
			}

			public override void DidRemoveItem(NSNotification notification)
			{
			}

			public override string[] SelectableItemIdentifiers(NSToolbar toolbar)
			{
				// Recomputed on every call. None of the items built in this class sets Selectable,
				// so with them this returns an empty array.
				return this._decorator._toolbarItems.Where(t => t.Selectable).Select(t => t.Identifier).ToArray();
			}

			public override void WillAddItem(NSNotification notification)
			{
			}

			/// <summary>
			/// Returns the same NSToolbarItem instance each time an identifier is asked for, and
			/// null for identifiers that are not in _toolbarItems. If two entries shared an
			/// identifier, the first one in the list would be returned.
			/// </summary>
			public override NSToolbarItem WillInsertItem(NSToolbar toolbar, string itemIdentifier, bool willBeInserted)
			{
				var toggle = this._decorator._toolbarItems.FirstOrDefault(t => t.Identifier == itemIdentifier);
				if (toggle != null)
				{
					return toggle.Item;
				}

				return null;
			}
		}

		/// <summary>
		/// Pairs a toolbar item with the layout data Handler uses: Default puts it in the default
		/// set, Group decides where flexible spaces go, and Selectable marks selectable items.
		/// </summary>
		private class ToolbarItemToggle
		{
			public bool Default { get; set; }

			public string Group { get; set; }

			/// <summary>
			/// Read from Item, so Item must be set before Handler or WillInsertItem asks for the
			/// identifier.
			/// </summary>
			public string Identifier => this.Item.Identifier;

			public NSToolbarItem Item { get; set; }

			public bool Selectable { get; set; }
		}

		#endregion
    }
}
