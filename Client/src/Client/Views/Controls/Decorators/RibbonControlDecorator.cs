/*
 * Builds a ribbon of tabbed pages in a GTK RibbonView and keeps its buttons in step with the
 * application's current state. The constructor creates each page from named groups whose buttons
 * are widgets made for ControlActionButton items owned by the menu managers. Each item's Widget is
 * pointed at its new widget, so code holding the item reaches the ribbon control. SetControlStates
 * later pushes a ConnectionControlStates snapshot through each page's groups and updates page
 * visibility, clipboard button texts, layout toggles and the toolbar style. The
 * disableLayoutSignals flag is shared by the refresh code and the toggle handlers, so that setting
 * a toggle from code does not run the handler a user click would run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Interfaces;
using Client.ViewModels.MainWindowTabPages;
using Client.Views.Controls.Icons;
using Client.Views.Controls.Ribbon;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Business = Daldevel.RemoteDesktopManager.Business;
using Properties = Daldevel.RemoteDesktopManager.Properties;
using Image = Gtk.Image;
using Key = Gdk.Key;
using Menu = Gtk.Menu;
using MenuItem = Gtk.MenuItem;
using ModifierType = Gdk.ModifierType;
using Pixbuf = Gdk.Pixbuf;
using RadioMenuItem = Gtk.RadioMenuItem;
using SeparatorMenuItem = Gtk.SeparatorMenuItem;
using ToolbarStyle = Gtk.ToolbarStyle;
using Widget = Gtk.Widget;

namespace Client.Views.Controls.Decorators
{
    using Managers = Daldevel.RemoteDesktopManager.Managers;

    /// <summary>
    /// Wraps a RibbonView as the widget the base decorator exposes. Every page and group is created
    /// once, in the constructor. The public SetControlStates* methods can then be called repeatedly
    /// to refresh them.
    /// </summary>
    public class RibbonControlDecorator : BaseControlDecorator
    {
        /// <summary>
        /// The decorated control is the ribbon itself, so the host places RibbonView wherever it
        /// places this decorator's widget.
        /// </summary>
        public override Widget Widget => RibbonView;
        /// <summary>
        /// Assigned only in the constructor, before any page is built, because AddRibbonPage
        /// appends pages to it.
        /// </summary>
        public RibbonView RibbonView { get; private set; }

        /// <summary>
        /// Page groups and pages are kept in fields because the SetControlStates*TabPage methods
        /// refresh them after construction. They are assigned only by the Initialize* methods that
        /// the constructor runs.
        /// </summary>
        private RibbonPageGroup pnlActionsActions;
        private RibbonPageGroup pnlActionsConnect;
        private RibbonPageGroup pnlActionsDisplay;
        private RibbonPageGroup pnlActionsSettings;
        private RibbonPageGroup pnlActionsSpecialCommands;
        private RibbonPage tpActions;
        
        private RibbonPageGroup pnlAdminCleanUp;
        private RibbonPageGroup pnlAdminManagement;
        private RibbonPageGroup pnlAdminPAM;
        private RibbonPageGroup pnlAdminSettings;
        private RibbonPageGroup pnlAdminSecurity;
        private RibbonPageGroup pnlAdminImportExport;
        private RibbonPageGroup pnlAdminMigration;
        private RibbonPage tpAdmin;
        
        private RibbonPageGroup pnlDevOnly;
        private RibbonPage tpDevOnly;
        
        private RibbonPageGroup pnlEditAdd;
        private RibbonPageGroup pnlEditBatch;
        private RibbonPageGroup pnlEditEdit;
        private RibbonPageGroup pnlEditExport;
        private RibbonPageGroup pnlEditOverrides;
        private RibbonPage tpEdit;
    
        private RibbonPageGroup pnlFileDataSources;
        private RibbonPageGroup pnlFileImportExport;
        private RibbonPageGroup pnlFileLock;
        private RibbonPageGroup pnlFileOnline;
        private RibbonPageGroup pnlFilePreferences;
        private RibbonPageGroup pnlFileQuit;
        private RibbonPage tpFile;
        /// <summary>
        /// Created by InitializeFileOnlinePageGroup and attached as the popover of the
        /// online-account button. SetControlStatesFileTabPage refreshes it with the current engine.
        /// </summary>
        private DaldevelAccountPopup daldevelAccountPopup;
        /// <summary>
        /// Radio widgets for the two places account settings can be saved. They are taken from the
        /// menu manager's items rather than created here, and are joined into one radio group
        /// during File page setup.
        /// </summary>
        private RadioMenuItem mnuRadioLocalSaveLocation;
        private RadioMenuItem mnuRadioDataSourceSaveLocation;
        
        private RibbonPageGroup pnlHelpAbout;
        private RibbonPageGroup pnlHelpHelp;
        private RibbonPageGroup pnlHelpSupport;
        private RibbonPageGroup pnlHelpResources;
        private RibbonPage tpHelp;
        
        private RibbonPageGroup pnlHomeClipboard;
        private RibbonPageGroup pnlHomeConnect;
        private RibbonPageGroup pnlHomeDataEntry;
        private RibbonPageGroup pnlHomeMacro;
        private RibbonPageGroup pnlHomeTools;
        private RibbonPageGroup pnlHomeVPN;
        private RibbonPage tpHome;
        
        private RibbonPageGroup pnlReportLogs;
        private RibbonPageGroup pnlReportReports;
        private RibbonPage tpReport;
        
        private RibbonPageGroup pnlToolsGenerators;
        private RibbonPageGroup pnlToolsManagers;
        private RibbonPageGroup pnlToolsTools;
        private RibbonPage tpTools;
    
        private RibbonPageGroup pnlViewPanels;
        private RibbonPageGroup pnlViewTabBar;
        private RibbonPageGroup pnlViewView;
        private RibbonPage tpView;
        
        private RibbonPageGroup pnlWindowLayout;
        private RibbonPageGroup pnlWindowTreeView;
        private RibbonPageGroup pnlWindowWindows;
        private RibbonPage tpWindow;

        /// <summary>
        /// Set to true while code changes a toggle's Active state, and reset right after. Each
        /// toggle and radio handler returns early while it is true, so programmatic changes never
        /// save options, migrate data or toggle panes.
        /// </summary>
        private bool disableLayoutSignals;
        /// <summary>
        /// Kept so SetControlStatesWindowTabPage can set their Active state from the saved options
        /// without rebuilding the buttons.
        /// </summary>
        private RibbonToggleToolButton butToggleNavigation;
        private RibbonToggleToolButton butToggleDashboard;
        private RibbonToggleToolButton butToggleThumbnails;
        /// <summary>
        /// Check items found in the Layout drop-down menu. They are kept for the same refresh
        /// reason as the toggle buttons above.
        /// </summary>
        private CheckMenuItem mnuToggleTopBar;
        private CheckMenuItem mnuToggleStatusBar;
        
        /// <summary>
        /// The Actions page only makes sense while an embedded session view is current, so its
        /// visibility is recomputed here on every refresh.
        /// </summary>
        public void SetControlStatesActionsTabPage(Business.ConnectionControlStates states)
        {
            // When no embedded view is current the page is hidden, but its groups below are still
            // refreshed, so their button states are already correct when it reappears.
            tpActions.Visible = Managers.EmbeddedViewManager.CurrentEmbeddedView != null;
            
            pnlActionsActions.RefreshActionButtons(states);
            pnlActionsConnect.RefreshActionButtons(states);
            pnlActionsDisplay.RefreshActionButtons(states);
            pnlActionsSettings.RefreshActionButtons(states);
            pnlActionsSpecialCommands.RefreshActionButtons(states);
        }

        private void InitializeActionsActionsPageGroup()
        {
            pnlActionsActions = AddRibbonPageGroup("pnlActionsActions", Properties.UIResources.lblActions);

            AddBarButtonItem(pnlActionsActions, Managers.UIManager.MainMenuManager.MnuTypeClipboard);
        }
        
        private void InitializeActionsConnectPageGroup()
        {
            pnlActionsConnect = AddRibbonPageGroup("pnlActionsConnect", Properties.UIResources.lblConnection);

            AddBarButtonItem(pnlActionsConnect, Managers.UIManager.EmbeddedMenuManager.MnuReconnect);
            AddBarButtonItem(pnlActionsConnect, Managers.UIManager.EmbeddedMenuManager.MnuDisconnect);
            AddBarButtonItem(pnlActionsConnect, Managers.UIManager.EmbeddedMenuManager.MnuLogOff);
        }

        private void InitializeActionsLayoutPageGroup()
        {
            pnlActionsDisplay = AddRibbonPageGroup("pnlActionsDisplay", Properties.UIResources.lblDisplay);

            pnlActionsSettings = AddRibbonPageGroup("pnlActionsSettings", Properties.UIResources.lblSettings);

            pnlActionsSpecialCommands = AddRibbonPageGroup("pnlActionsSpecialCommands", Properties.UIResources.lblCommands);
        }
        
        /// <summary>
        /// The groups are created in one order but placed on the page in the order passed to
        /// AddRibbonPage. The page starts hidden until a refresh finds an embedded view.
        /// </summary>
        private void InitializeActionsTabPage()
        {
            InitializeActionsConnectPageGroup();
            InitializeActionsActionsPageGroup();
            InitializeActionsLayoutPageGroup();
            
            // The Display, Settings and SpecialCommands groups get no buttons here, so they appear
            // empty unless other code adds items to them.
            tpActions = AddRibbonPage("mnuActions", Properties.UIResources.lblActions,
                pnlActionsConnect, pnlActionsActions, pnlActionsDisplay, pnlActionsSettings, pnlActionsSpecialCommands
            );

            // Hidden at startup because no embedded view exists yet.
            // SetControlStatesActionsTabPage makes it visible later.
            tpActions.Visible = false;
        }
        
        /// <summary>
        /// The Admin page is shown only when the current data source has a security object that
        /// reports itself as supported. For example, a data source with Security == null hides the
        /// page.
        /// </summary>
        public void SetControlStatesAdminTabPage(Business.ConnectionControlStates states)
        {
            // Read from ConnectionManager on each refresh, so switching data sources changes Admin
            // visibility at the next SetControlStates call.
            var dataSource = Managers.ConnectionManager.DataSource;
            
            tpAdmin.Visible = dataSource.Security != null && dataSource.Security.IsSupported;

            // Groups are refreshed whether or not the page is visible, so enabling the page never
            // shows stale button states.
            pnlAdminCleanUp?.RefreshActionButtons(states);
            pnlAdminManagement?.RefreshActionButtons(states);
            pnlAdminPAM.RefreshActionButtons(states);
            pnlAdminSettings?.RefreshActionButtons(states);
            pnlAdminSecurity?.RefreshActionButtons(states);
            pnlAdminImportExport?.RefreshActionButtons(states);
            pnlAdminMigration?.RefreshActionButtons(states);
        }
        
        private void InitializeAdminCleanUpPageGroup()
        {
            pnlAdminCleanUp = AddRibbonPageGroup("pnlAdminCleanUp", Properties.UIResources.lblCleanup);
        }
        
        private void InitializeAdminManagementPageGroup()
        {
            pnlAdminManagement = AddRibbonPageGroup("pnlAdminManagement", Properties.UIResources.lblManagement);

            AddBarButtonItem(pnlAdminManagement, Managers.UIManager.MainMenuManager.MnuUsers);
            AddBarButtonItem(pnlAdminManagement, Managers.UIManager.MainMenuManager.MnuRoles);
            AddBarButtonItem(pnlAdminManagement, Managers.UIManager.MainMenuManager.MnuRepository);
            AddBarButtonItem(pnlAdminManagement, Managers.UIManager.MainMenuManager.MnuBusinessUnits);
            AddBarButtonItem(pnlAdminManagement, Managers.UIManager.MainMenuManager.MnuLicense);
            AddBarButtonItem(pnlAdminManagement, Managers.UIManager.MainMenuManager.MnuViewDeleted);
        }

        private void InitializeAdminPAMPageGroup()
        {
            pnlAdminPAM = AddRibbonPageGroup("pnlPrivilegedAccessManagement", Properties.UIResources.lblPrivilegedAccessManagement);

            AddBarButtonItem(pnlAdminPAM, Managers.UIManager.MainMenuManager.MnuPrivilegedSessionMonitoring);
            AddBarButtonItem(pnlAdminPAM, Managers.UIManager.MainMenuManager.MnuGatewayManagement);
        }
        
        private void InitializeAdminSecurityPageGroup()
        {
            pnlAdminSecurity = AddRibbonPageGroup("pnlAdminSecurity", Properties.UIResources.lblSecurity);

            AddBarButtonItem(pnlAdminSecurity, Managers.UIManager.MainMenuManager.MnuDataSourcePermissions);
            AddBarButtonItem(pnlAdminSecurity, Managers.UIManager.MainMenuManager.MnuSecurityProvider);
        }
        
        private void InitializeAdminSettingsPageGroup()
        {
            pnlAdminSettings = AddRibbonPageGroup("pnlAdminSettings", Properties.UIResources.lblSettings);

            AddBarButtonItem(pnlAdminSettings, Managers.UIManager.MainMenuManager.MnuRootSettings);
            AddBarButtonItem(pnlAdminSettings, Managers.UIManager.MainMenuManager.MnuDatabaseSettings);
            AddBarButtonItem(pnlAdminSettings, Managers.UIManager.MainMenuManager.MnuEntryImageManagement);
        }
        
        private void InitializeAdminMigrationPageGroup()
        {
            pnlAdminMigration = AddRibbonPageGroup("pnlAdminMigration", Properties.UIResources.lblMigrate);

            AddBarButtonItem(pnlAdminMigration, Managers.UIManager.MainMenuManager.MnuMigrateCustomImages);
        }
        
        private void InitializeImportExportVaultsPageGroup()
        {
            pnlAdminImportExport = AddRibbonPageGroup("pnlAdminImportExport", Properties.UIResources.lblImportExport);
        }

        /// <summary>
        /// Creates each Admin group and then places them on the page in a different order, with
        /// Security before ImportExport and CleanUp. The visible order comes from the AddRibbonPage
        /// arguments.
        /// </summary>
        private void InitializeAdminTabPage()
        {
            InitializeAdminManagementPageGroup();
            InitializeAdminPAMPageGroup();
            InitializeAdminSettingsPageGroup();
            InitializeAdminCleanUpPageGroup();
            InitializeImportExportVaultsPageGroup();
            InitializeAdminMigrationPageGroup();
            InitializeAdminSecurityPageGroup();
            
            tpAdmin = AddRibbonPage("mnuAdmin", Properties.UIResources.lblAdministration,
                pnlAdminManagement, pnlAdminPAM, pnlAdminSettings, pnlAdminSecurity, pnlAdminImportExport, pnlAdminCleanUp, pnlAdminMigration
            );
        }
        
        /// <summary>
        /// Creates a plain ribbon button from the item's icon name, text and name, then links the
        /// two. Setting item.Widget lets code holding the item reach this button. Adding the item,
        /// not the widget, to the group lets the group refresh it through the item.
        /// </summary>
        private static RibbonToolButton AddBarButtonItem(RibbonPageGroup pageGroup, ControlActionButton item)
        {
            // Name is copied from the item so the widget can be identified by the same name as the
            // action.
            var barButtonItem = new RibbonToolButton(item.SvgName, item.Text) {Name = item.Name};
                
            // This must be set before AddItem so the group sees an item that already has its
            // widget.
            item.Widget = barButtonItem;
            // A null group skips only the placement; the widget link above is still made.
            pageGroup?.AddItem(item);

            // Returned so callers that need to change the button later, such as the custom
            // clipboard buttons, can keep a reference.
            return barButtonItem;
        }
        
        /// <summary>
        /// Makes a button with an attached menu built from the item's own drop-down lists. When the
        /// item has no lists it returns null and leaves item.Widget unchanged, so nothing is added
        /// to the group.
        /// </summary>
        private static RibbonMenuToolButton AddBarMenuButtonItem(RibbonPageGroup pageGroup, ControlActionButton item)
        {
            // A null array and an empty array are treated the same. For example, an item with
            // DropDownItems of length 0 yields no button at all.
            if (item.DropDownItems == null || item.DropDownItems.Length < 1)
            {
                return null;
            }

            var barSubItem = new RibbonMenuToolButton(item.SvgName, item.Text) {Name = item.Name};
            
            // The menu is made visible and sensitive up front so the button's menu can be shown
            // without extra calls.
            barSubItem.Menu = new Menu { Visible = true, Sensitive = true };
                
            // FillMenu registers each created entry in the button's ActionButtons, so refreshing
            // this button can reach its menu entries.
            FillMenu(barSubItem, barSubItem.Menu, item.DropDownItems);
                
            item.Widget = barSubItem;
            pageGroup?.AddItem(item);
                
            return barSubItem;
        }
        
        /// <summary>
        /// Same as the overload above, but the menu comes from lists passed by the caller instead
        /// of the item's DropDownItems. It returns null when no lists are passed.
        /// </summary>
        private static RibbonMenuToolButton AddBarMenuButtonItem(RibbonPageGroup pageGroup, ControlActionButton item, params List<ControlActionButton>[] dropDownItems)
        {
            if (dropDownItems == null || dropDownItems.Length < 1)
            {
                return null;
            }

            var barSubItem = new RibbonMenuToolButton(item.SvgName, item.Text) {Name = item.Name};
            
            barSubItem.Menu = new Menu { Visible = true, Sensitive = true };
                
            FillMenu(barSubItem, barSubItem.Menu, dropDownItems);
                
            item.Widget = barSubItem;
            pageGroup?.AddItem(item);
                
            return barSubItem;
        }
        
        /// <summary>
        /// Creates a button that takes its icon and text from item but fills its drop-down menu
        /// from a second action's lists. For example, the Add group pairs MnuAddEntry's face with
        /// MnuAdd's entries.
        /// </summary>
        private static RibbonDropDownToolButton AddBarButtonItemDropDown(RibbonPageGroup pageGroup, ControlActionButton item, ControlActionButton dropDownActionItem)
        {
            // Emptiness is tested on dropDownActionItem, not item, because only the second action
            // supplies the menu contents.
            if (dropDownActionItem.DropDownItems == null || dropDownActionItem.DropDownItems.Length < 1)
            {
                return null;
            }

            var barSubItem = new RibbonDropDownToolButton(item.SvgName, item.Text) 
            {
                Name = item.Name,
                Menu = new Menu { Visible = true, Sensitive = true }
            };
                
            // The entries are registered with this button, so refreshing the button covers the
            // second action's entries.
            FillMenu(barSubItem, barSubItem.Menu, dropDownActionItem.DropDownItems);
                
            // The widget is linked to item, the face action, and not to dropDownActionItem.
            item.Widget = barSubItem;
            pageGroup?.AddItem(item);
                
            return barSubItem;
        }
        
        /// <summary>
        /// Same pattern as AddBarButtonItem but with a toggle button. Callers attach a Toggled
        /// handler and keep the reference, so its Active state can be synced later.
        /// </summary>
        private static RibbonToggleToolButton AddBarToggleButtonItem(RibbonPageGroup pageGroup, ControlActionButton item)
        {
            var barButtonItem = new RibbonToggleToolButton(item.SvgName, item.Text) {Name = item.Name};
                
            item.Widget = barButtonItem;
            pageGroup?.AddItem(item);
            
            return barButtonItem;
        }
        
        /// <summary>
        /// Builds a button that shows the given popover and also carries a menu filled from the
        /// item's drop-down lists. It is used for the online-account button with
        /// DaldevelAccountPopup.
        /// </summary>
        private static RibbonMenuToolButton AddRDMOButtonItem(RibbonPageGroup pageGroup, ControlActionButton item, Popover popover)
        {
            // The menu is created before the button so it can be passed together with the popover
            // in one call.
            var menu = new Menu { Visible = true, Sensitive = true };
            var barSubItem = new RibbonMenuToolButton(item.SvgName, item.Text) { Name = item.Name };
            
            // The popover and the menu are both handed to the button. The menu is then filled, so
            // entries added below end up in the same menu object the button holds.
            barSubItem.SetPopoverAndProxyMenu(popover, menu);

            // Unlike the other menu builders, this one does not test DropDownItems first. It
            // relies on MnuRDMO having drop-down lists.
            FillMenu(barSubItem, menu, item.DropDownItems);
                
            item.Widget = barSubItem;
            pageGroup?.AddItem(item);
                
            return barSubItem;
        }
        
        /// <summary>
        /// Only sets name and caption. Buttons are added by the caller, and the group is placed on
        /// a page later by AddRibbonPage.
        /// </summary>
        private static RibbonPageGroup AddRibbonPageGroup(string name, string caption)
        {
            return new RibbonPageGroup { Name = name, Caption = caption };
        }
        
        /// <summary>
        /// Turns an array of item lists into menu entries, with one section per list and a
        /// separator between sections. For example, lists of sizes 2, 1 and 4 produce 7 entries and
        /// 2 separators, one before the second section and one before the third. Each entry's
        /// widget is linked back to its item and the item is registered in button.ActionButtons.
        /// </summary>
        private static void FillMenu(IActionButtonDisplay button, Menu menu, List<ControlActionButton>[] itemDropDownItems)
        {
            // An empty array produces an empty menu. A null array would throw on Length, so
            // callers that can pass null check first.
            for (var i = 0; i < itemDropDownItems.Length; i++)
            {
                // The separator is added before each section except the first, so there is never a
                // leading or trailing separator. An empty later section still contributes its
                // separator.
                if (i != 0)
                {
                    menu.Add(new SeparatorMenuItem {Visible = true});
                }
            
                // Items are added in list order, so the menu order matches the order of the
                // managers' lists.
                foreach (var sItem in itemDropDownItems[i])
                {
                    MenuItem menuItem;
                
                    // The item's ControlType picks the entry kind. Only the default branch
                    // supports images and submenus.
                    switch (sItem.ControlType)
                    {
                        // Toggle items become check entries without an image. Any nested drop-down
                        // lists they carry are not shown.
                        case ControlType.Toggle:
                            menuItem = new CheckMenuItem(sItem.Text) { Name = sItem.Name, Visible = true, Sensitive = true };
                            break;
                        // Radio items are created one by one here. Code that needs them to act as
                        // a group, such as the save-location items, sets the group afterwards.
                        case ControlType.Radio:
                            menuItem = new RadioMenuItem(sItem.Text) { Name = sItem.Name, Visible = true, Sensitive = true };
                            break;
                        // Any other control type becomes an image entry. Its image is built from
                        // the item's small ribbon image.
                        default:
                            var label = new MainMenuItem { Label = sItem.Text, Image = new Image(sItem.RibbonSmallImage) };
                        
                            // Nested lists produce a submenu through recursion, so the menu can be
                            // any depth deep.
                            if (sItem.DropDownItems != null && sItem.DropDownItems.Length > 0)
                            {
                                var submenu = new Menu { Visible = true, Sensitive = true };
                                label.Submenu = submenu;
                                // The nested entries are registered with the parent menu entry
                                // (label) as their IActionButtonDisplay, not with the top ribbon
                                // button. Each level therefore holds only its direct children.
                                FillMenu(label, submenu, sItem.DropDownItems);
                            }
                        
                            menuItem = label;
                            break;
                    }

                    // Linking the widget is what later lets code read, for example,
                    // MnuLocalSaveLocation.Widget as the radio entry created here.
                    sItem.Widget = menuItem;
                    button.ActionButtons.Add(sItem);
                    menu.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Adds the groups to a new page and appends it to the ribbon with a label as its tab.
        /// Pages appear in the order this method is called, which the constructor fixes.
        /// </summary>
        private RibbonPage AddRibbonPage(string name, string caption, params RibbonPageGroup[] ribbonPageGroups)
        {
            var ribbonPage = new RibbonPage { Name = name };
            
            // Group order on the page follows the params array, not the order the groups were
            // initialized in.
            ribbonPage.AddGroups(ribbonPageGroups);
            // The tab label uses the caption text, while the page name is kept separately for
            // identification.
            RibbonView.AppendPage(ribbonPage, new Label(caption) { Visible = true });

            return ribbonPage;
        }
        
        /// <summary>
        /// Sets one toolbar style on the ten main pages from the RibbonStyle option. TextOnly maps
        /// to BothHoriz and every other value maps to Both. It is called after construction and on
        /// every SetControlStates, so an option change takes effect at the next refresh.
        /// </summary>
        private void ApplyStyle()
        {
            var tpFile = this.tpFile;
            var tpHome = this.tpHome;
            var tpEdit = this.tpEdit;
            var tpActions = this.tpActions;
            var tpView = this.tpView;
            var tpAdmin = this.tpAdmin;
            var tpReport = this.tpReport;
            var tpTools = this.tpTools;
            var tpWindow = this.tpWindow;
            var tpHelp = this.tpHelp;

            // For example, RibbonStyle.TextOnly gives ToolbarStyle.BothHoriz. Any other value,
            // including ones added later to the enum, gives ToolbarStyle.Both.
            var style = Managers.OptionManager.Options.RibbonStyle == RibbonStyle.TextOnly
                ? ToolbarStyle.BothHoriz
                : ToolbarStyle.Both;

            // The chained assignment dereferences each page field, so this must run only after all
            // page Initialize* methods have assigned them.
            tpFile.Style = tpHome.Style = tpEdit.Style = tpActions.Style = tpView.Style = tpAdmin.Style =
                tpReport.Style = tpTools.Style = tpWindow.Style = tpHelp.Style = style;
        }
        
        /// <summary>
        /// The order matters. The view must exist before any page is appended, all pages must exist
        /// before the startup tab is selected, and ApplyStyle needs every page field set.
        /// </summary>
        public RibbonControlDecorator()
        {
            // Created first because AddRibbonPage appends to RibbonView.
            RibbonView = new RibbonView { Visible = true, Sensitive = true };

            // The call order here is the left-to-right tab order. The File page's group setup also
            // reads radio widgets from the menu manager, so those items must have widgets before
            // this runs.
            InitializeFileTabPage();
            InitializeHomeTabPage();
            InitializeActionsTabPage();
            InitializeEditTabPage();
            InitializeViewTabPage();
            InitializeAdminTabPage();
            InitializeReportTabPage();
            InitializeToolsTabPage();
            InitializeWindowTabPage();
            InitializeHelpTabPage();
            InitializeDevConsoleTabPage();
            
            // Maps the configured startup tab to a page. Any value not listed, including File,
            // falls back to tpFile. For example, RibbonTabType.Tools selects tpTools.
            RibbonView.SelectPage(Managers.OptionManager.Options.DefaultTabSelectedOnStart switch
            {
                RibbonTabType.Home => tpHome,
                RibbonTabType.Edit => tpEdit,
                RibbonTabType.Actions => tpActions,
                RibbonTabType.View => tpView,
                RibbonTabType.Admin => tpAdmin,
                RibbonTabType.Tools => tpTools,
                RibbonTabType.Window => tpWindow,
                RibbonTabType.Help => tpHelp,
                _ => tpFile
            });

            // Applied once here so the initial style matches the option before the first refresh.
            ApplyStyle();
        }
        
        /// <summary>
        /// Refreshes every page from one states snapshot and then reapplies the style. The Dev page
        /// is not part of this pass; it is handled by SetControlStatesDevConsoleTabPage.
        /// </summary>
        public override void SetControlStates(Business.ConnectionControlStates states)
        {
            // A null argument is replaced with a snapshot built from the current UI engine and the
            // main form, so callers may pass null to mean the current state.
            states ??= new Business.ConnectionControlStates(Managers.EngineCurrencyManager.CurrentUIEngine, Managers.UIManager.FrmMain);
            
            // The page refreshes run after the null substitution, so each receives a non-null
            // states object.
            SetControlStatesFileTabPage(states);
            SetControlStatesActionsTabPage(states);
            SetControlStatesHomeTabPage(states);

            // The edit menu manager refreshes its custom clipboard and template items from the
            // same snapshot, in between the Home and Edit page refreshes.
            Managers.UIManager.MainMenuManager.EditMenuManager.RefreshCustomClipboard(states);
            Managers.UIManager.MainMenuManager.EditMenuManager.RefreshTemplates(states);
            
            SetControlStatesEditTabPage(states);
            SetControlStatesAdminTabPage(states);
            SetControlStatesViewTabPage(states);
            SetControlStatesReportTabPage(states);
            SetControlStatesToolsTabPage(states);
            SetControlStatesWindowTabPage(states);
            SetControlStatesHelpTabPage(states);
            
            // Reapplied on each refresh so a changed RibbonStyle option reaches the pages without
            // rebuilding the ribbon.
            ApplyStyle();
        }

        /// <summary>
        /// Visibility depends only on whether this is a development computer. This method takes no
        /// states and is separate from SetControlStates.
        /// </summary>
        public void SetControlStatesDevConsoleTabPage()
        {
            // The page exists on every machine because the constructor always builds it. This line
            // is what hides it elsewhere.
            tpDevOnly.Visible = Managers.SystemManager.IsDevelopmentComputer;
        }

        /// <summary>
        /// The group is always created and assigned, so InitializeDevConsoleTabPage always has a
        /// group to place. Its button is added only on a development computer, so other machines
        /// get an empty group.
        /// </summary>
        private void InitializeDevOnlyPageGroup()
        {
            var group = pnlDevOnly = AddRibbonPageGroup("pnlDevOnly", Properties.UIResources.lblDevOnly);

            // Returning after the assignment keeps pnlDevOnly non-null even when no button is
            // added.
            if (!Managers.SystemManager.IsDevelopmentComputer)
            {
                return;
            }

            AddBarButtonItem(group, Managers.UIManager.MainMenuManager.MnuCynoNorDemos);
        }

        /// <summary>
        /// Runs last in the constructor, so the Dev page is the rightmost tab.
        /// </summary>
        private void InitializeDevConsoleTabPage()
        {
            InitializeDevOnlyPageGroup();
            // The page is created on every machine. Hiding it is left to
            // SetControlStatesDevConsoleTabPage.
            tpDevOnly = AddRibbonPage("mnuDevOnly", Properties.UIResources.lblDevOnly, pnlDevOnly);
        }

        /// <summary>
        /// Refreshes the Edit groups. The null-conditional calls let a refresh run even if a group
        /// was not created.
        /// </summary>
        public void SetControlStatesEditTabPage(Business.ConnectionControlStates states)
        {
            pnlEditAdd?.RefreshActionButtons(states);
            pnlEditBatch?.RefreshActionButtons(states);
            pnlEditEdit?.RefreshActionButtons(states);
            pnlEditExport?.RefreshActionButtons(states);
            pnlEditOverrides?.RefreshActionButtons(states);
        }

        /// <summary>
        /// The first button takes its face from MnuAddEntry and its drop-down from MnuAdd. If
        /// MnuAdd has no lists, no button is placed for it.
        /// </summary>
        private void InitializeEditAddPageGroup()
        {
            var pageGroup = pnlEditAdd = AddRibbonPageGroup("pnlEditAdd", Properties.UIResources.lblAdd);
            
            AddBarButtonItemDropDown(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuAddEntry, Managers.UIManager.MainMenuManager.EditMenuManager.MnuAdd);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCloneConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCreateGroupShortcut);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuSaveAsTemplate);
        }

        private void InitializeEditBatchPageGroup()
        {
            var pageGroup = pnlEditBatch = AddRibbonPageGroup("pnlEditBatch", Properties.UIResources.lblBatch);
            
            // Produces a menu button only when MnuBatchEdit has drop-down lists; otherwise the
            // Batch group starts with the repository transfer button alone.
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuBatchEdit);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuTransferToRepository);
        }
        
        private void InitializeEditEditPageGroup()
        {
            var pageGroup = pnlEditEdit = AddRibbonPageGroup("pnlEditEdit", Properties.UIResources.lblEdit);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuProperties);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRenameConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuMoveToAnotherGroup);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDeleteConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuSealEntry);
        }
        
        private void InitializeEditExportPageGroup()
        {
            var pageGroup = pnlEditExport = AddRibbonPageGroup("pnlEditExport", Properties.UIResources.lblExport);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuExportRDMConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuExportRDPConnection);
        }
        
        private void InitializeEditOverridesPageGroup()
        {
            var pageGroup = pnlEditOverrides = AddRibbonPageGroup("pnlEditOverrides", Properties.UIResources.lblSettingOverrides);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuEditConnectionOverride);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuEditConnectionLocalOverride);
        }
        
        private void InitializeEditTabPage()
        {
            InitializeEditAddPageGroup();
            InitializeEditEditPageGroup();
            InitializeEditOverridesPageGroup();
            InitializeEditBatchPageGroup();
            InitializeEditExportPageGroup();
            
            tpEdit = AddRibbonPage("mnuEdit", Properties.UIResources.lblEdit, 
                pnlEditAdd, pnlEditEdit, pnlEditOverrides, pnlEditBatch, pnlEditExport
            );
        }

        /// <summary>
        /// Refreshes the File groups, then the account popup, which is not inside a group's item
        /// list and so needs its own calls. states.Engine is handed to the popup before its action
        /// buttons are refreshed.
        /// </summary>
        public void SetControlStatesFileTabPage(Business.ConnectionControlStates states)
        {
          pnlFileDataSources?.RefreshActionButtons(states);
          pnlFileImportExport?.RefreshActionButtons(states);
          pnlFileLock?.RefreshActionButtons(states);
          pnlFileOnline?.RefreshActionButtons(states);
          pnlFilePreferences?.RefreshActionButtons(states);
          pnlFileQuit?.RefreshActionButtons(states);
          
          // daldevelAccountPopup is created in the constructor, so this refresh is valid only
          // after construction.
          daldevelAccountPopup.SetControlStates(states.Engine);
          daldevelAccountPopup.RefreshActionButtons(states);
        }
        
        /// <summary>
        /// Builds the data-source group, and also joins two radio entries into one group and
        /// attaches their handlers. The radio widgets are read from the menu manager after
        /// MnuMyAccountInfo's menu has been built.
        /// </summary>
        private void InitializeFileDataSourcesPageGroup()
        {
            var pageGroup = pnlFileDataSources = AddRibbonPageGroup("pnlFileDataSources", Properties.UIResources.lblDataSources);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuRefresh);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuLogOffDataSource);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuDataSources);

            // FillMenu sets each drop-down item's Widget, so menu items built here become readable
            // through their Widget afterwards.
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuMyAccountInfo);

            mnuRadioLocalSaveLocation = Managers.UIManager.MainMenuManager.MnuLocalSaveLocation.Widget as RadioMenuItem;
            mnuRadioDataSourceSaveLocation = Managers.UIManager.MainMenuManager.MnuDataSourceSaveLocation.Widget as RadioMenuItem;

            // Joins both entries into one radio group so selecting one deselects the other. Each
            // entry was created on its own in FillMenu.
            mnuRadioDataSourceSaveLocation.Group = [mnuRadioDataSourceSaveLocation, mnuRadioLocalSaveLocation];
            
            // Each radio gets its own handler. Each handler acts only when its own entry is
            // active, so a handler run for the entry being deselected does nothing.
            mnuRadioLocalSaveLocation.Activated += OnToggleLocalSaveLocation;
            mnuRadioDataSourceSaveLocation.Activated += OnToggleDataSourceSaveLocation;

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuChangeMasterKey);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuManageMasterkey);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuChangePassword);
        }
        
        private void InitializeFileImportExportPageGroup()
        {
            var pageGroup = pnlFileImportExport = AddRibbonPageGroup("pnlFilePassword", Properties.UIResources.lblImportExport);
            
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuImport);
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuExport);
        }
        
        private void InitializeFileLockPageGroup()
        {
            var pageGroup = pnlFileLock = AddRibbonPageGroup("pnlFileLock", Properties.UIResources.lblLock);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuGoOnline);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuGoOffline);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuLockApplication);
        }
        
        /// <summary>
        /// Creates the account popup before the button that shows it, because AddRDMOButtonItem
        /// needs the popover instance.
        /// </summary>
        private void InitializeFileOnlinePageGroup()
        {
            var pageGroup = pnlFileOnline = AddRibbonPageGroup("pnlFileOnline", Properties.UIResources.lblOnline);
            
            daldevelAccountPopup = new DaldevelAccountPopup();
            
            // The returned button is not kept. The popup itself is kept in a field for
            // SetControlStatesFileTabPage.
            AddRDMOButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuRDMO, daldevelAccountPopup);
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuRDMOBackup);
        }
        
        private void InitializeFilePreferencesPageGroup()
        {
            var pageGroup = pnlFilePreferences = AddRibbonPageGroup("pnlFileSettings", Properties.UIResources.lblPreferences);
            
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuTemplates);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuOptions);
        }
        
        private void InitializeFileQuitPageGroup()
        {
            var pageGroup = pnlFileQuit = AddRibbonPageGroup("pnlFileQuit", Properties.UIResources.lblQuit);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuExit);
        }
        
        /// <summary>
        /// Lock and Online groups are initialized before DataSources, and the page places them in
        /// the same order as they are created.
        /// </summary>
        private void InitializeFileTabPage()
        {
            InitializeFileLockPageGroup();
            InitializeFileOnlinePageGroup();
            InitializeFileDataSourcesPageGroup();
            InitializeFileImportExportPageGroup();
            InitializeFilePreferencesPageGroup();
            InitializeFileQuitPageGroup();
            
            // The File page is the first one appended, so it is the leftmost tab and the fallback
            // startup tab.
            tpFile = AddRibbonPage("mnuFile", Properties.UIResources.lblFile, 
                pnlFileLock, pnlFileOnline, pnlFileDataSources, pnlFileImportExport, pnlFilePreferences, pnlFileQuit
            );
        }
        
        /// <summary>
        /// Moves account settings to the data source when the user picks that radio entry. The
        /// checks run in order: suppressed signal, policy, data source support, then whether a move
        /// is needed.
        /// </summary>
        private void OnToggleDataSourceSaveLocation(object sender, EventArgs args)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            // When policy disables account settings the choice has no effect, and no migration
            // runs.
            if (Managers.PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }
            
            // The property pattern is false when the engine is null, its data source is null, or
            // SupportDatabaseAccountSettings is false, so a missing engine never throws here.
            if (Managers.EngineCurrencyManager.DataSourceEngine?.DataSource is { SupportDatabaseAccountSettings: true })
            {
                // Migration runs only for the entry being selected and only when settings are not
                // already stored in the data source. For example, with GlobalSaveLocation already
                // DataSource, reselecting does nothing.
                if (mnuRadioDataSourceSaveLocation.Active && Managers.ConnectionManager.DataSource.Context.UserSettings.GlobalSaveLocation != MyAccountSettingsSaveLocation.DataSource)
                {
                    // The migration target is passed explicitly. This handler does not change the
                    // radio state itself.
                    Managers.MyAccountSettingsManager.MigrateData(MyAccountSettingsSaveLocation.DataSource);
                }
            }
        }

        /// <summary>
        /// Moves account settings to local storage after a confirmation. If the user declines, the
        /// radio is switched back to the data-source entry. The same guards as the data-source
        /// handler apply first.
        /// </summary>
        private void OnToggleLocalSaveLocation(object sender, EventArgs args)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            if (Managers.PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }
            
            if (Managers.EngineCurrencyManager.DataSourceEngine?.DataSource is { SupportDatabaseAccountSettings: true })
            {
                // Same rule as the data-source handler: act only when this entry is now active and
                // settings are not already local.
                if (mnuRadioLocalSaveLocation.Active && Managers.ConnectionManager.DataSource.Context.UserSettings.GlobalSaveLocation != MyAccountSettingsSaveLocation.Local)
                {
                    // Only a confirmed answer migrates. Declining leaves the stored location as it
                    // was.
                    if (Managers.UIManager.ShowConfirmationMessage(Properties.MsgResources.AreYouSureYouWantToSaveYourSettingsLocally))
                    {
                        Managers.MyAccountSettingsManager.MigrateData(MyAccountSettingsSaveLocation.Local);
                    }
                    else
                    {
                        // The flag is raised before reselecting the data-source entry, so any
                        // handler triggered by that change returns early instead of starting a
                        // migration back to the data source.
                        disableLayoutSignals = true;
                        // Reselecting the data-source entry makes the visible choice match the
                        // location that was kept.
                        mnuRadioDataSourceSaveLocation.Active = true;
                        // The flag is cleared right away so later user clicks are handled
                        // normally.
                        disableLayoutSignals = false;
                    }
                }
            }
        }
        

        /// <summary>
        /// Refreshes the four Help groups. The page itself has no visibility rule.
        /// </summary>
        public void SetControlStatesHelpTabPage(Business.ConnectionControlStates states)
        {
            pnlHelpAbout?.RefreshActionButtons(states);
            pnlHelpHelp?.RefreshActionButtons(states);
            pnlHelpSupport?.RefreshActionButtons(states);
            pnlHelpResources?.RefreshActionButtons(states);
        }
        
        private void InitializeHelpResourcesSection()
        {
            var pageGroup = pnlHelpResources = AddRibbonPageGroup("pnlHelpResources", Properties.UIResources.lblAbout);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuDevoAcademy);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuDevoDocumentation);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuDevoForum);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuDevoBlog);
        }

        private void InitializeHelpAboutSection()
        {
            var pageGroup = pnlHelpAbout = AddRibbonPageGroup("pnlHelpAbout", Properties.UIResources.lblAbout);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuChangeHistory);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuWhatsNew);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuProductInsights);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuAbout);
        }
        
        private void InitializeHelpFeedBackAndUpdatesSection()
        {
            var pageGroup = pnlHelpHelp = AddRibbonPageGroup("pnlHelpFeedback", Properties.UIResources.lblHelp);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuCheckVersion);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuRequestFeature);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuEmailSupport);
        }

        private void InitializeHelpTroubleshootingSection()
        {
            var pageGroup = pnlHelpSupport = AddRibbonPageGroup("pnlHelpTroubleshooting", Properties.UIResources.lblSupport);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuViewLog);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuDiagnostic);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuProfiler);
        }
        
        /// <summary>
        /// The groups are created in the same order they are placed on the page: Support,
        /// Resources, Help, then About.
        /// </summary>
        private void InitializeHelpTabPage()
        {
            InitializeHelpTroubleshootingSection();
            InitializeHelpResourcesSection();
            InitializeHelpFeedBackAndUpdatesSection();
            InitializeHelpAboutSection();

            tpHelp = AddRibbonPage("mnuHelp", Properties.UIResources.lblHelp, 
                pnlHelpSupport, pnlHelpResources, pnlHelpHelp, pnlHelpAbout
                );
        }
        
        /// <summary>
        /// Exposed so the Home refresh can relabel and re-icon these buttons for the current entry.
        /// They are assigned in InitializeHomeClipboardPageGroup.
        /// </summary>
        public RibbonToolButton ButClipboardCustom1 { get; private set; }
        public RibbonToolButton ButClipboardCustom2 { get; private set; }
        public RibbonToolButton ButClipboardCustom3 { get; private set; }
        public RibbonToolButton ButClipboardCustomField1 { get; private set; }
        public RibbonToolButton ButClipboardCustomField2 { get; private set; }
        public RibbonToolButton ButClipboardCustomField3 { get; private set; }

        /// <summary>
        /// Refreshes the Home groups, then rewrites the six custom clipboard buttons from the
        /// snapshot. The button properties must be assigned first, which the constructor
        /// guarantees.
        /// </summary>
        public void SetControlStatesHomeTabPage(Business.ConnectionControlStates states)
        {
            pnlHomeClipboard?.RefreshActionButtons(states);
            pnlHomeConnect?.RefreshActionButtons(states);
            pnlHomeDataEntry?.RefreshActionButtons(states);
            pnlHomeMacro?.RefreshActionButtons(states);
            pnlHomeTools?.RefreshActionButtons(states);
            pnlHomeVPN?.RefreshActionButtons(states);

            // The icon name is copied as given, including null.
            ButClipboardCustom1.SvgName = states.CustomClipboard1SvgName;
            // A null text becomes an empty string, so a custom clipboard slot with no text shows
            // no label.
            ButClipboardCustom1.Text = states.CustomClipboard1Text ?? string.Empty;
        
            ButClipboardCustom2.SvgName = states.CustomClipboard2SvgName;
            ButClipboardCustom2.Text = states.CustomClipboard2Text ?? string.Empty;
        
            ButClipboardCustom3.SvgName = states.CustomClipboard3SvgName;
            ButClipboardCustom3.Text = states.CustomClipboard3Text ?? string.Empty;

            // Builds each label as the copy text, a space, and either the entry's custom field
            // title or a default field name when the title is null or empty. For example, a title
            // of "Badge" gives the copy text followed by " Badge". This reads
            // states.CurrentConnection.MetaInformation, so both must be non-null.
            ButClipboardCustomField1.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField1Title) ? Properties.UIResources.lblCopy +" "+ Properties.UIResources.lblCustomField1 : Properties.UIResources.lblCopy +" "+ states.CurrentConnection.MetaInformation.CustomField1Title;
            ButClipboardCustomField2.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField2Title) ? Properties.UIResources.lblCopy +" "+ Properties.UIResources.lblCustomField2 : Properties.UIResources.lblCopy +" "+ states.CurrentConnection.MetaInformation.CustomField2Title;
            ButClipboardCustomField3.Text = string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.CustomField3Title) ? Properties.UIResources.lblCopy +" "+ Properties.UIResources.lblCustomField3 : Properties.UIResources.lblCopy +" "+ states.CurrentConnection.MetaInformation.CustomField3Title;
        }
        
        /// <summary>
        /// Creates the clipboard buttons and keeps references only to the six custom ones, whose
        /// labels and icons change per entry.
        /// </summary>
        private void InitializeHomeClipboardPageGroup()
        {
            var pageGroup = pnlHomeClipboard = AddRibbonPageGroup("pnlHomeClipboard", Properties.UIResources.lblClipboard);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopySerial);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardUserNameAndPassword);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardUserName);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardPassword);
            
            // The returned buttons are stored so SetControlStatesHomeTabPage can change their
            // SvgName and Text.
            ButClipboardCustom1 = AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustom1);
            ButClipboardCustom2 = AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustom2);
            ButClipboardCustom3 = AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustom3);

            ButClipboardCustomField1 = AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustomField1);
            ButClipboardCustomField2 = AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustomField2);
            ButClipboardCustomField3 = AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCustomField3);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardOTP);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardHost);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardUrl);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardDomain);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardCopy);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClipboardPaste);
        }
        
        private void InitializeHomeConnectPageGroup()
        {
            var pageGroup = pnlHomeConnect = AddRibbonPageGroup("pnlHomeConnect", Properties.UIResources.lblConnect);
            
            AddBarButtonItemDropDown(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuOpenConnection, Managers.UIManager.MainMenuManager.EditMenuManager.MnuOpen);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuClose);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuViewOTP);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuViewConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuViewPassword);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCheckIn);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCheckOut);
        }
        
        private void InitializeHomeDataEntryPageGroup()
        {
            var pageGroup = pnlHomeDataEntry = AddRibbonPageGroup("pnlHomeDataEntry", Properties.UIResources.lblInformation);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl);
        }
        
        private void InitializeHomeMacroPageGroup()
        {
            pnlHomeMacro = AddRibbonPageGroup("pnlHomeMacro", Properties.UIResources.lblMacro);
        }

        /// <summary>
        /// The groups are created in the same order they appear on the Home page.
        /// </summary>
        private void InitializeHomeTabPage()
        {
            InitializeHomeConnectPageGroup();
            InitializeHomeDataEntryPageGroup();
            InitializeHomeMacroPageGroup();
            InitializeHomeClipboardPageGroup();
            InitializeHomeVPNPageGroup();
            InitializeHomeToolsPageGroup();

            tpHome = AddRibbonPage("mnuHome", Properties.UIResources.lblHome,
                pnlHomeConnect, pnlHomeDataEntry, pnlHomeMacro, pnlHomeClipboard, pnlHomeVPN, pnlHomeTools
            );
        }

        private void InitializeHomeToolsPageGroup()
        {
            var pageGroup = pnlHomeTools = AddRibbonPageGroup("pnlHomeMiscellaneous", Properties.UIResources.lblMiscellaneous);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuAddToLocalFavorites);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRemoveFromLocalFavorites);
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuStatus);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuGrantTemporaryAccess);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRequestTemporaryAccess);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuRevokeTemporaryAccess);
        }
        
        private void InitializeHomeVPNPageGroup()
        {
            // The group caption comes from StaticResources rather than UIResources.
            var pageGroup = pnlHomeVPN = AddRibbonPageGroup("pnlHomeVPN", Properties.StaticResources.VPN);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuVPNOpen);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuVPNClose);

        }

        /// <summary>
        /// Refreshes the Report groups. The page has no visibility rule of its own.
        /// </summary>
        public void SetControlStatesReportTabPage(Business.ConnectionControlStates states)
        {
            pnlReportLogs?.RefreshActionButtons(states);
            pnlReportReports?.RefreshActionButtons(states);
        }

        private void InitializeLogsPageGroup()
        {
            var pageGroup = pnlReportLogs = AddRibbonPageGroup("pnlReportLogs", Properties.UIResources.lblLogs);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuViewConnectionLogGlobal);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuViewAdministrationLogs);
        }
        
        private void InitializeReportsPageGroup()
        {
            var pageGroup = pnlReportReports = AddRibbonPageGroup("pnlReportReports", Properties.UIResources.lblReports);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuEntrySecurityAnalyzer);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuPasswordAnalyzer);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuMoreReports);
        }
        
        /// <summary>
        /// Reports is initialized first, but the page lists Logs before Reports, so Logs appears
        /// first.
        /// </summary>
        private void InitializeReportTabPage()
        {
            InitializeReportsPageGroup();
            InitializeLogsPageGroup();
            // The same caption resource names both the page and its Reports group.
            tpReport = AddRibbonPage("mnuReport", Properties.UIResources.lblReports, pnlReportLogs, pnlReportReports);
        }
        
        public void SetControlStatesToolsTabPage(Business.ConnectionControlStates states)
        {
            pnlToolsGenerators?.RefreshActionButtons(states);
            pnlToolsManagers?.RefreshActionButtons(states);
            pnlToolsTools?.RefreshActionButtons(states);
        }
        
        private void InitializeToolsGeneratorsPageGroup()
        {
            var pageGroup = pnlToolsGenerators = AddRibbonPageGroup("pnlToolsGenerators", Properties.UIResources.lblGenerators);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuPasswordGenerator);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuSSHKeyGenerator);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuPortGenerator);
        }

        private void InitializeToolsManagersPageGroup()
        {
            pnlToolsManagers = AddRibbonPageGroup("pnlToolsManagers", Properties.UIResources.lblPermissionRoleManagers);
        }

        private void InitializeToolsToolsPageGroup()
        {
            var pageGroup = pnlToolsTools = AddRibbonPageGroup("pnlToolsTools", Properties.UIResources.lblTools);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuNetworkScan);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuCertificates);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuTerminal);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuKeyAgent);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuTrpPlayer);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuTlsDiagnostics);
        }
        
        /// <summary>
        /// Tools groups are placed in the same order they are created. Managers is added empty.
        /// </summary>
        private void InitializeToolsTabPage()
        {
            InitializeToolsGeneratorsPageGroup();
            InitializeToolsToolsPageGroup();
            InitializeToolsManagersPageGroup();

            // The Managers group has no buttons, so it appears empty unless items are added to it
            // elsewhere.
            tpTools = AddRibbonPage("mnuTools", Properties.UIResources.lblTools, pnlToolsGenerators, pnlToolsTools, pnlToolsManagers);
        }

        public void SetControlStatesViewTabPage(Business.ConnectionControlStates states)
        {
            pnlViewPanels?.RefreshActionButtons(states);
            pnlViewTabBar?.RefreshActionButtons(states);
            pnlViewView?.RefreshActionButtons(states);
        }

        private void InitializeViewPanelsPageGroup()
        {
            var pageGroup = pnlViewPanels = AddRibbonPageGroup("pnlViewPanels", Properties.UIResources.lblPanels);
            
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuAllConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuPersonalConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuGlobalVault);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuPamVault);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuOpenedConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuViewPamDashboard);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuFavoriteConnection);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuSELROVIAConnection);
        }

        private void InitializeViewTabBarPageGroup()
        {
            pnlViewTabBar = AddRibbonPageGroup("pnlViewTabBar", Properties.UIResources.lblTabs);
        }
        
        private void InitializeViewViewPageGroup()
        {
            var pageGroup = pnlViewView = AddRibbonPageGroup("this.pnlViewView", Properties.UIResources.lblView);

            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuFilterSearch);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuQuickConnect);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuManageBroadcast);
        }

        
        /// <summary>
        /// Panels, then View, then TabBar, matching the order they appear on the page.
        /// </summary>
        private void InitializeViewTabPage()
        {
            InitializeViewPanelsPageGroup();
            InitializeViewViewPageGroup();
            InitializeViewTabBarPageGroup();
            
            // The TabBar group is created without buttons.
            tpView = AddRibbonPage("mnuView", Properties.UIResources.lblView, pnlViewPanels, pnlViewView, pnlViewTabBar);
        }
        
        /// <summary>
        /// Refreshes the Window groups, then sets every layout toggle from the saved options and
        /// the live thumbnail state. The flag stays raised throughout, so none of the toggle
        /// handlers run.
        /// </summary>
        public void SetControlStatesWindowTabPage(Business.ConnectionControlStates states)
        {
            pnlWindowLayout?.RefreshActionButtons(states);
            pnlWindowTreeView?.RefreshActionButtons(states);
            pnlWindowWindows?.RefreshActionButtons(states);
            
            // Raised before any Active assignment, because setting Active would otherwise run the
            // handlers that save options and open or close panes.
            disableLayoutSignals = true;
            // try/finally lowers the flag even if one of the reads throws, so later user toggles
            // are not ignored for good.
            try
            {
                // butToggleNavigation and the other toggles are assigned in the constructor, so
                // this method needs construction to have finished.
                butToggleNavigation.Active = Managers.OptionManager.Options.ShowSessionSectionPane;
                butToggleDashboard.Active = Managers.OptionManager.Options.ShowDashboardSectionPane;
                // Thumbnails show as active only when the overview exists, is a child of the main
                // tab container, and is visible. For example, an overview that exists but is
                // hidden shows as inactive.
                butToggleThumbnails.Active = Managers.EmbeddedViewManager.ThumbnailOverview != null && Managers.EmbeddedViewManager.MainTabContainer.Children.Contains(Managers.EmbeddedViewManager.ThumbnailOverview) && Managers.EmbeddedViewManager.ThumbnailOverview.Visible;        
                mnuToggleTopBar.Active = Managers.OptionManager.Options.ShowTopSectionPane;
                mnuToggleStatusBar.Active = Managers.OptionManager.Options.ShowStatusBar;
            }
            finally
            {
                // Cleared in finally so every exit path re-enables the handlers.
                disableLayoutSignals = false;
            }
        }
        
        /// <summary>
        /// Creates the layout toggles, attaches their handlers, and then reads two check entries
        /// from the Layout drop-down menu. They are read after AddBarMenuButtonItem for MnuLayout
        /// has filled that menu.
        /// </summary>
        private void InitializeWindowLayoutPageGroup()
        {
            var pageGroup = pnlWindowLayout = AddRibbonPageGroup("pnlWindowLayout", Properties.UIResources.lblLayout);
            
            // Handlers are attached only after the button exists. SetControlStatesWindowTabPage
            // later sets Active with the flag raised so these do not fire.
            butToggleNavigation = AddBarToggleButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuToggleNavigation);
            butToggleNavigation.Toggled += OnToggleNavigation;
            
            butToggleDashboard = AddBarToggleButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuToggleDashboard);
            butToggleDashboard.Toggled += OnToggleDashboard;

            butToggleThumbnails = AddBarToggleButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuThumbnail);
            butToggleThumbnails.Toggled += OnToggleThumbnails;

            // FillMenu sets the Widget of each entry in the Layout drop-down, which the next lines
            // read as check items.
            AddBarMenuButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuLayout);

            // The as-cast gives null unless the Widget is a CheckMenuItem, so these entries must
            // be of toggle type. The handler attachment on the next line dereferences it.
            mnuToggleTopBar = Managers.UIManager.MainMenuManager.MnuLayoutTopBar.Widget as CheckMenuItem;
            mnuToggleTopBar.Activated += OnToggleTopBar;
            
            mnuToggleStatusBar = Managers.UIManager.MainMenuManager.MnuLayoutStatusBar.Widget as CheckMenuItem;
            mnuToggleStatusBar.Activated += OnToggleStatusBar;
        }

        private void InitializeWindowTreeViewPageGroup()
        {
            var pageGroup = pnlWindowTreeView = AddRibbonPageGroup("pnlWindowTreeView", Properties.UIResources.lblTreeView);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuExpandAll);
            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.EditMenuManager.MnuCollapseAll);
        }
        
        private void InitializeWindowWindowPageGroup()
        {
            var pageGroup = pnlWindowWindows = AddRibbonPageGroup("pnlWindowWindows", Properties.StaticResources.Windows);

            AddBarButtonItem(pageGroup, Managers.UIManager.MainMenuManager.MnuChangeDataSource);
        }

        /// <summary>
        /// Layout, Windows and TreeView are placed in the same order they are created.
        /// </summary>
        private void InitializeWindowTabPage()
        {
            InitializeWindowLayoutPageGroup();
            InitializeWindowWindowPageGroup();
            InitializeWindowTreeViewPageGroup();

            tpWindow = AddRibbonPage("mnuWindow", Properties.UIResources.lblWindow, pnlWindowLayout, pnlWindowWindows,
                pnlWindowTreeView);
        }

        /// <summary>
        /// Saves the dashboard preference from the button state, then opens and refreshes the
        /// dashboard or closes it. The option is saved before the view changes, so it records the
        /// user's choice first.
        /// </summary>
        private void OnToggleDashboard(object sender, EventArgs args)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            // The sender is cast to ToggleButton, so this handler must be attached only to widgets
            // of that type.
            var toggleButton = (ToggleButton)sender;
            // The option is written first so the next SetControlStatesWindowTabPage reads the same
            // value back.
            Managers.OptionManager.Options.ShowDashboardSectionPane = toggleButton.Active;
            Managers.OptionManager.SaveOptions(false);
            // Opening is followed by a refresh with the current UI engine and main form, so the
            // dashboard shows current data.
            if (toggleButton.Active)
            {
                Managers.EmbeddedViewManager.OpenDashboard();
                Managers.EmbeddedViewManager.RefreshDashboard(Managers.EngineCurrencyManager.CurrentUIEngine, Managers.UIManager.FrmMain);
            }
            else
            {
                Managers.EmbeddedViewManager.CloseDashboard();
            }
        }
        
        /// <summary>
        /// Passes the toggle to the main form. The button state is not read here, so the form flips
        /// its own navigation state.
        /// </summary>
        private void OnToggleNavigation(object sender, EventArgs args)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            // The next refresh resyncs the button from ShowSessionSectionPane.
            Managers.UIManager.FrmMain.ToggleNavigation();
        }

        /// <summary>
        /// Same pattern as the navigation toggle, but for the status bar check entry in the Layout
        /// menu.
        /// </summary>
        private void OnToggleStatusBar(object sender, EventArgs e)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            // The form flips its own status bar state. The next refresh sets the check entry from
            // ShowStatusBar.
            Managers.UIManager.FrmMain.ToggleStatusBar();
        }

        /// <summary>
        /// Opens or closes the thumbnail overview to match the button. Nothing is saved here; the
        /// next refresh recomputes Active from the overview's live state.
        /// </summary>
        private void OnToggleThumbnails(object sender, EventArgs args)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            // The same ToggleButton cast as the dashboard handler applies here.
            if (((ToggleButton)sender).Active)
            {
                Managers.EmbeddedViewManager.OpenThumbnailOverview();
            }
            else
            {
                Managers.EmbeddedViewManager.CloseThumbnailOverview();
            }
        }
        
        /// <summary>
        /// Toggles the top bar through the main form's ToggleMenu. The check entry is resynced from
        /// ShowTopSectionPane on the next refresh.
        /// </summary>
        private void OnToggleTopBar(object sender, EventArgs args)
        {
            //We reject the call if we are disabling a toggle item
            if (disableLayoutSignals)
            {
                return;
            }
            
            // No state is passed, so the form decides the new top bar state on its own.
            Managers.UIManager.FrmMain.ToggleMenu();
        }
    }
}
