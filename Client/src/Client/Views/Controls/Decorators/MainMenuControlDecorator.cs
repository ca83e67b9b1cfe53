/*
 * Builds a Gtk menu bar from action-button definitions held by the main menu manager and keeps it
 * in step with the current connection state. The constructor creates the bar and appends each
 * top-level page in a fixed order. Most pages come from CreateMenuPage, which walks a button's
 * grouped drop-down items, while File is assembled section by section with AddMenuItem. Every
 * built widget is written back onto its ControlActionButton and recorded in the page's
 * ActionButtons, so SetControlStates can later hand each page the states and the Window and File
 * code can find their check and radio widgets. SetControlStates also rebuilds the Actions submenu
 * from the current embedded view and syncs toggles while disableLayoutSignals is set, so those
 * programmatic changes skip the handlers.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Interfaces;
using Client.Managers;
using Client.Objects;
using Client.Utils;

namespace Client.Views.Controls.Decorators;

/// <summary>
/// This class builds the main menu bar and its pages.
///
/// Gtk doesn't have a ribbon bar, so the menu pages and their items are constructed dynamically from the action buttons.
/// </summary>
public class MainMenuControlDecorator : BaseControlDecorator
{
    /// <summary>
    /// The pages appear on the bar in the order the Initialize calls run. The File and Window
    /// initializers read the Widget of specific buttons, so they only work after AddMenuItem or
    /// CreateMenuPage has built those widgets.
    /// </summary>
    public MainMenuControlDecorator()
    {
        // MainMenu is get-only and is assigned only here, so the bar instance lives as long as
        // this decorator.
        MainMenu = new MenuBar { Visible = true, Sensitive = true };

        // Preconfigure the all the menu states if some are globally custom.
        UIManager.MainMenuManager.SetControlStates();

        // Remove all potential embedded widgets i.e. ISession widgets (RDP/VNC) - Visible and logicaly.
        MainMenu?.ClearWidgets();

        InitializeFileMenu();
        InitializeActionsMenu();
        InitializeEditMenu();
        InitializeViewMenu();
        InitializeAdministrationMenu();
        InitializeReportsMenu();
        InitializeToolsMenu();
        InitializeWindowMenu();
        InitializeHelpMenu();
        InitializeDevToolsMenu();
    }

    /// <summary>
    /// Exposes the bar as the decorator's root widget for the base class.
    /// </summary>
    public override Widget Widget => MainMenu;
    public MenuBar MainMenu { get; }

    #region Files

    private MainMenuItem mnuFile;

    #endregion

    #region Actions

    /// <summary>
    /// A plain MenuItem rather than a MainMenuItem, because its submenu comes from the current
    /// embedded view and not from action buttons.
    /// </summary>
    private MenuItem mnuActions;

    #endregion

    #region Edit

    private MainMenuItem mnuEdit;

    #endregion

    #region View

    private MainMenuItem mnuView;

    #endregion

    #region Administration

    private MainMenuItem mnuAdministration;

    #endregion

    #region Reports

    private MainMenuItem mnuReports;

    #endregion

    #region Tools

    private MainMenuItem mnuTools;

    #endregion

    #region Window

    private MainMenuItem mnuWindow;

    #endregion

    #region Help

    private MainMenuItem mnuHelp;

    #endregion

    #region DevTools

    private MainMenuItem mnuDevTools;

    #endregion

    #region Views

    /// <summary>
    /// Set to the radio widget that AddMenuItem built for the local save-location button; it is
    /// paired with the data-source radio in one group.
    /// </summary>
    private RadioMenuItem mnuRadioLocalSaveLocation;

    private RadioMenuItem mnuRadioDataSourceSaveLocation;

    /// <summary>
    /// These five check items are the widgets built for the layout buttons of the Window page.
    /// SetControlStates writes their Active state and their Activated handlers act on it.
    /// </summary>
    private CheckMenuItem mnuToggleNavigation;
    private CheckMenuItem mnuToggleDashboard;
    private CheckMenuItem mnuToggleThumbnails;
    private CheckMenuItem mnuToggleTopBar;
    private CheckMenuItem mnuToggleStatusBar;
    /// <summary>
    /// True while code itself sets Active on the check and radio items. In Gtk, changing Active
    /// emits activate, so each handler returns early while this is true; otherwise syncing the menu
    /// would toggle panes or migrate settings.
    /// </summary>
    private bool disableLayoutSignals;

    #endregion

    /// <summary>
    /// One static accelerator group is shared by every instance, because the static AddMenuItem
    /// attaches all shortcuts to it.
    /// </summary>
    private static AccelGroup group = new AccelGroup();

    /// <summary>
    /// Order matters: the pages refresh their buttons first, then page visibility and toggle states
    /// are set, and separators are fixed last because that step depends on which items ended up
    /// visible.
    /// </summary>
    public override void SetControlStates(ConnectionControlStates states)
    {
        // Files
        mnuFile?.RefreshActionButtons(states);
        UIManager.MainMenuManager.EditMenuManager.RefreshSessionTools(states, true);
        UIManager.MainMenuManager.EditMenuManager.RefreshCustomClipboard(states);
        UIManager.MainMenuManager.EditMenuManager.RefreshTemplates(states);

        // Embedded menu
        RefreshActionsMenu(states.Engine);
        mnuEdit?.RefreshActionButtons(states);
        mnuView?.RefreshActionButtons(states);
        mnuAdministration?.RefreshActionButtons(states);
        mnuReports?.RefreshActionButtons(states);
        mnuTools?.RefreshActionButtons(states);
        mnuWindow?.RefreshActionButtons(states);
        mnuHelp?.RefreshActionButtons(states);
        mnuDevTools?.RefreshActionButtons(states);

        // Read after the Administration page was refreshed above, so it reflects the item
        // visibility the states just produced.
        mnuAdministration.Visible = IsAdministrationMenuVisible;
        mnuDevTools.Visible = SystemManager.IsDevelopmentComputer;

        disableLayoutSignals = true;
        try
        {
            // If the saved location matches neither value, neither radio is changed and the group
            // keeps its current selection.
            if (ConnectionManager.DataSource.Context.UserSettings.GlobalSaveLocation == MyAccountSettingsSaveLocation.SaveLocation_DataSource)
            {
                mnuRadioDataSourceSaveLocation.Active = true;
            }
            else if (ConnectionManager.DataSource.Context.UserSettings.GlobalSaveLocation == MyAccountSettingsSaveLocation.SaveLocation_Local)
            {
                mnuRadioLocalSaveLocation.Active = true;
            }

            mnuToggleNavigation.Active = OptionManager.Options.ShowSessionSectionPane;
            mnuToggleDashboard.Active = OptionManager.Options.ShowDashboardSectionPane;
            // Thumbnails count as shown only when the overview exists, is currently a child of the
            // main tab container and is visible. The option store is not consulted, so this
            // reflects the live layout.
            mnuToggleThumbnails.Active = EmbeddedViewManager.ThumbnailOverview != null && EmbeddedViewManager.MainTabContainer.Children.Contains(EmbeddedViewManager.ThumbnailOverview) && EmbeddedViewManager.ThumbnailOverview.Visible;
            mnuToggleTopBar.Active = OptionManager.Options.ShowTopSectionPane;
            mnuToggleStatusBar.Active = OptionManager.Options.ShowStatusBar;
        }
        finally
        {
            // The reset sits in finally so an exception while reading settings cannot leave every
            // layout handler permanently disabled.
            disableLayoutSignals = false;
        }

        // Make sure we hide/show separators that could end up having 2 in a row or at the start/end.
        if (mnuFile.Submenu is Menu menu1)
        {
            WidgetUtils.SetSeparatorStates(menu1);
        }

        if (mnuEdit.Submenu is Menu menu2)
        {
            WidgetUtils.SetSeparatorStates(menu2);
        }

        if (mnuView.Submenu is Menu menu3)
        {
            WidgetUtils.SetSeparatorStates(menu3);
        }

        if (mnuAdministration.Submenu is Menu menu4)
        {
            WidgetUtils.SetSeparatorStates(menu4);
        }

        if (mnuReports.Submenu is Menu menu5)
        {
            WidgetUtils.SetSeparatorStates(menu5);
        }

        if (mnuTools.Submenu is Menu menu6)
        {
            WidgetUtils.SetSeparatorStates(menu6);
        }

        if (mnuWindow.Submenu is Menu menu7)
        {
            WidgetUtils.SetSeparatorStates(menu7);
        }

        if (mnuHelp.Submenu is Menu menu8)
        {
            WidgetUtils.SetSeparatorStates(menu8);
        }

        if (mnuDevTools.Submenu is Menu menu9)
        {
            WidgetUtils.SetSeparatorStates(menu9);
        }
    }

    /// <summary>
    /// The submenu is rebuilt on every call: any previous menu is destroyed and detached, then
    /// replaced with a fresh one from the embedded view.
    /// </summary>
    private void RefreshActionsMenu(ConnectionEngine engine)
    {
        // Destroying and then clearing Submenu releases the old menu's widgets before a new one is
        // attached, so repeated refreshes do not pile up detached menus.
        if (mnuActions.Submenu is Menu oldMenu)
        {
            oldMenu.Destroy();
            oldMenu.Dispose();
            mnuActions.Submenu = null;
        }

        var embeddedView = EmbeddedViewManager.CurrentEmbeddedView;
        // With no embedded view there is nothing to act on, so the whole Actions page is hidden,
        // not left with an empty submenu.
        if (embeddedView == null)
        {
            mnuActions.Visible = false;
        }
        else
        {
            mnuActions.Submenu = embeddedView.GetEmbeddedMenu();
            mnuActions.Visible = true;
        }
    }

    /// <summary>
    /// True only if at least one non-separator item on the page is visible. A page with no buttons,
    /// or with only separators and hidden items, gives false and the page is hidden.
    /// </summary>
    private bool IsAdministrationMenuVisible => mnuAdministration.ActionButtons.Any(b => b.Widget is not SeparatorMenuItem && b.Widget.Visible);

    #region Menu builder

    /// <summary>
    /// Creates an empty page with its own Menu so items can be added one by one. File uses this
    /// because its sections are built by hand.
    /// </summary>
    private static MainMenuItem AddMenuPage(string label)
    {
        return new()
        {
            Label = label,
            Visible = true,
            Sensitive = true,
            Submenu = new Menu()
        };
    }

    /// <summary>
    /// Turns a button's DropDownItems into a page. Each inner array is one group, with a separator
    /// between consecutive groups and none before the first; for example, three groups give items,
    /// separator, items, separator, items. A null button yields a null page.
    /// </summary>
    private static MainMenuItem CreateMenuPage(ControlActionButton item)
    {
        if (item == null)
        {
            return null;
        }

        var menuPage = new MainMenuItem
        {
            Label = item.Text,
            Visible = true,
            Sensitive = true,
            Submenu = new Menu()
        };

        // The page's own button is linked to the page widget, just like the item buttons.
        item.Widget = menuPage;
        for (var i = 0; i < item.DropDownItems.Length; i++)
        {
            if (i != 0) // leading separators are implicit, such as in Edit, View, Tools, etc.
            {
                AddMenuSeparator(menuPage);
            }

            foreach (var childrenItem in item.DropDownItems[i])
            {
                AddMenuItem(menuPage, childrenItem);
            }
        }

        return menuPage;
    }

    /// <summary>
    /// Builds one item for a page and adds it. The widget type follows ControlType: Toggle gives a
    /// CheckMenuItem, Radio a RadioMenuItem, and anything else a MainMenuItem with the small ribbon
    /// image. Items whose page has no Menu submenu, and null buttons, are skipped silently.
    /// </summary>
    private static void AddMenuItem(MainMenuItem menuPageItem, ControlActionButton item)
    {
        if (menuPageItem?.Submenu is not Menu menu || item == null)
        {
            return;
        }

        MenuItem menuItem = item.ControlType switch
        {
            ControlType.Toggle => new CheckMenuItem(item.Text) { Name = item.Name, Visible = true, Sensitive = true },
            ControlType.Radio  => new RadioMenuItem(item.Text) { Name = item.Name, Visible = true, Sensitive = true },
            _ => new MainMenuItem
            {
                Label = item.Text,
                Image = new Image((Pixbuf)item.RibbonSmallImage)
            },
        };

        // Only the default MainMenuItem case can carry nested items. Each group is added through
        // this same method recursively, with the same separator-between-groups rule, so nesting
        // can go to any depth.
        if (menuItem is MainMenuItem pageItem)
        {
            if (item.DropDownItems is { Length: > 0 })
            {
                pageItem.Submenu = new Menu { Visible = true, Sensitive = true };
                for (var i = 0; i < item.DropDownItems.Length; i++)
                {
                    if (i != 0) // leading separators are implicit, such as in Edit, View, Tools, etc.
                    {
                        AddMenuSeparator(pageItem);
                    }

                    foreach (var childrenItem in item.DropDownItems[i])
                    {
                        AddMenuItem(pageItem, childrenItem);
                    }
                }
            }
        }

        // Shortcuts
        var shortcut = item.ActionState != null ? Client.Managers.ShortcutManager.Shortcuts.FirstOrDefault(s => s.ActionState == item.ActionState) : null;

        // A key of zero means no key is assigned, so no accelerator is added.
        if (shortcut != null && shortcut.Key > 0)
        {
            // The accelerator emits the item's activate signal, and AccelFlags.Visible makes the
            // key combination appear next to the label.
            menuItem.AddAccelerator("activate", group, new AccelKey(shortcut.Key, shortcut.Modifier, AccelFlags.Visible));
        }

        // Recording the widget on the button and the button on the page is what lets
        // RefreshActionButtons and IsAdministrationMenuVisible reach this item later.
        item.Widget = menuItem;
        menuPageItem.ActionButtons.Add(item);
        menu.Add(menuItem);
    }

    /// <summary>
    /// Builds a GLib menu-model entry with the button's small image as its icon and appends it to
    /// the model page. The item is marked insensitive through its "sensitive" attribute.
    /// </summary>
    private static void AddMenuItem(GLib.Menu menuPage, ControlActionButton item)
    {
        var menuItem = new GLib.MenuItem(item.Text, null)
        {
            Icon = (GLib.IIcon)item.RibbonSmallImage.ToPixbuf()
        };

        menuItem.SetAttributeValue("sensitive", new GLib.Variant(false));
        menuPage.AppendItem(menuItem);
    }

    /// <summary>
    /// Adds nothing when the item has no Menu submenu, so it is safe to call with pages built by
    /// either builder.
    /// </summary>
    private static void AddMenuSeparator(MenuItem menuPageItem)
    {
        if (menuPageItem?.Submenu is not Menu menu)
        {
            return;
        }

        menu.Add(new SeparatorMenuItem { Visible = true, Sensitive = true });
    }

    /// <summary>
    /// Like AddMenuItem, but always creates a CheckMenuItem and skips shortcuts, images and nested
    /// items.
    /// </summary>
    private static void AddToggleMenuItem(MainMenuItem menuPageItem, ControlActionButton item)
    {
        if (menuPageItem?.Submenu is not Menu menu || item == null)
        {
            return;
        }

        var menuItem = new CheckMenuItem
        {
            Label = item.Text,
            Visible = true,
            Sensitive = true
        };

        item.Widget = menuItem;
        menuPageItem.ActionButtons.Add(item);
        menu.Add(menuItem);
    }

    #endregion

    #region Menu pages

    private void InitializeAdministrationMenu()
    {
        mnuAdministration = CreateMenuPage(UIManager.MainMenuManager.MnuAdmin);
        MainMenu.Append(mnuAdministration);
    }

    private void InitializeActionsMenu()
    {
        // Starts hidden; RefreshActionsMenu shows it once an embedded view exists.
        mnuActions = new MenuItem(UIResources.lblActions)
        {
            Visible = false,
            Sensitive = true
        };

        MainMenu.Append(mnuActions);
    }

    private void InitializeEditMenu()
    {
        // Unlike the other pages, Edit gets its button built here, with its groups supplied by the
        // edit menu manager.
        var item = new ControlActionButton(ControlType.Button, true)
        {
            Name         = "mnuEdit",
            Text         = UIResources.lblEdit,
            DropDownItems = UIManager.MainMenuManager.EditMenuManager.Menus,
        };

        mnuEdit = CreateMenuPage(item);
        MainMenu.Add(mnuEdit);
    }

    private void InitializeFileMenu()
    {
        // Each section ends with a separator except Quit. Separators that end up adjacent or at an
        // edge are hidden later by SetSeparatorStates.
        mnuFile = AddMenuPage(UIResources.lblFile);
        InitializeFileLockSection();
        InitializeFileOnlineSection();
        InitializeFileDataSourcesSection();
        InitializeFileImportExportSection();
        InitializeFilePreferencesSection();
        InitializeFileQuitSection();
        MainMenu.Append(mnuFile);
    }

    private void InitializeFileLockSection()
    {
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuGoOnline);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuGoOffline);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuLockApplication);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuMyDataSourceInfo);
        AddMenuSeparator(mnuFile);
    }

    private void InitializeFileOnlineSection()
    {
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuRDMO);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuRDMOBackup);
        AddMenuSeparator(mnuFile);
    }

    private void InitializeFileDataSourcesSection()
    {
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuRefresh);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuLogOffDataSource);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuDataSources);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuMyAccountInfo);

        // Relies on the two save-location buttons having been built as radio items by the
        // AddMenuItem calls above; otherwise the as cast gives null.
        mnuRadioLocalSaveLocation = UIManager.MainMenuManager.MnuLocalSaveLocation.Widget as RadioMenuItem;
        mnuRadioDataSourceSaveLocation = UIManager.MainMenuManager.MnuDataSourceSaveLocation.Widget as RadioMenuItem;
        // Putting both radios in one group makes them mutually exclusive, so activating one turns
        // the other off.
        mnuRadioDataSourceSaveLocation.Group = [mnuRadioDataSourceSaveLocation, mnuRadioLocalSaveLocation];

        mnuRadioLocalSaveLocation.Activated += OnToggleLocalSaveLocation;
        mnuRadioDataSourceSaveLocation.Activated += OnToggleDataSourceSaveLocation;

        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuChangeMasterKey);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuManageMasterkey);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuChangePassword);

        AddMenuSeparator(mnuFile);
    }

    private void InitializeFileImportExportSection()
    {
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuImport);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuExport);
        AddMenuSeparator(mnuFile);
    }

    private void InitializeFilePreferencesSection()
    {
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuTemplates);
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuOptions);
        AddMenuSeparator(mnuFile);
    }

    private void InitializeFileQuitSection()
    {
        AddMenuItem(mnuFile, UIManager.MainMenuManager.MnuExit);
    }

    private void InitializeHelpMenu()
    {
        mnuHelp = CreateMenuPage(UIManager.MainMenuManager.MnuHelp);
        MainMenu.Append(mnuHelp);
    }

    private void InitializeDevToolsMenu()
    {
        mnuDevTools = CreateMenuPage(UIManager.MainMenuManager.MnuDevTools);
        MainMenu.Append(mnuDevTools);
    }

    private void InitializeReportsMenu()
    {
        mnuReports = CreateMenuPage(UIManager.MainMenuManager.MnuReports);
        MainMenu.Append(mnuReports);
    }

    private void InitializeToolsMenu()
    {
        mnuTools = CreateMenuPage(UIManager.MainMenuManager.MnuTools);
        MainMenu.Append(mnuTools);
    }

    private void InitializeViewMenu()
    {
        mnuView = CreateMenuPage(UIManager.MainMenuManager.MnuView);
        MainMenu.Append(mnuView);
    }

    private void InitializeWindowMenu()
    {
        mnuWindow = CreateMenuPage(UIManager.MainMenuManager.MnuWindow);

        // The check widgets are taken from buttons whose widgets must already exist, which is why
        // these lookups follow CreateMenuPage.
        mnuToggleNavigation = UIManager.MainMenuManager.MnuToggleNavigation.Widget as CheckMenuItem;
        mnuToggleNavigation.Activated += OnToggleNavigation;

        mnuToggleDashboard = UIManager.MainMenuManager.MnuToggleDashboard.Widget as CheckMenuItem;
        mnuToggleDashboard.Activated += OnToggleDashboard;

        mnuToggleThumbnails = UIManager.MainMenuManager.MnuThumbnail.Widget as CheckMenuItem;
        mnuToggleThumbnails.Activated += OnToggleThumbnails;

        mnuToggleTopBar = UIManager.MainMenuManager.MnuLayoutTopBar.Widget as CheckMenuItem;
        mnuToggleTopBar.Activated += OnToggleTopBar;

        mnuToggleStatusBar = UIManager.MainMenuManager.MnuLayoutStatusBar.Widget as CheckMenuItem;
        mnuToggleStatusBar.Activated += OnToggleStatusBar;

        MainMenu.Append(mnuWindow);
    }

    #endregion

    #region Signals

    /// <summary>
    /// Saves the new dashboard visibility in the options before opening or closing it, so the
    /// choice persists. Opening also refreshes the dashboard for the current UI engine.
    /// </summary>
    private void OnToggleDashboard(object sender, EventArgs args)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        var menuItem = (CheckMenuItem)sender;

        OptionManager.Options.ShowDashboardSectionPane = menuItem.Active;
        OptionManager.SaveOptions();

        if (menuItem.Active)
        {
            EmbeddedViewManager.OpenDashboard();
            EmbeddedViewManager.RefreshDashboard(EngineCurrencyManager.CurrentUIEngine, UIManager.FrmMain);
        }
        else
        {
            EmbeddedViewManager.CloseDashboard();
        }
    }

    /// <summary>
    /// The main form does the toggling; the item's Active state is not read here, and
    /// SetControlStates later aligns the check with the saved option.
    /// </summary>
    private void OnToggleNavigation(object sender, EventArgs args)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        UIManager.FrmMain.ToggleNavigation();
    }

    private void OnToggleStatusBar(object sender, EventArgs e)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        UIManager.FrmMain.ToggleStatusBar();
    }

    /// <summary>
    /// Unlike the dashboard, nothing is saved here. SetControlStates derives this check from
    /// whether the overview is actually shown.
    /// </summary>
    private void OnToggleThumbnails(object sender, EventArgs args)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        var menuItem = (CheckMenuItem)sender;

        if (menuItem.Active)
        {
            EmbeddedViewManager.OpenThumbnailOverview();
        }
        else
        {
            EmbeddedViewManager.CloseThumbnailOverview();
        }
    }

    private void OnToggleTopBar(object sender, EventArgs args)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        UIManager.FrmMain.ToggleMenu();
    }

    /// <summary>
    /// Nothing happens when account settings are disabled by policy, when there is no data-source
    /// engine or data source, or when the data source lacks database account settings. Because both
    /// grouped radios emit activate on a switch, the Active check keeps the one being turned off
    /// from acting, and migration runs only when the location really changes.
    /// </summary>
    private void OnToggleDataSourceSaveLocation(object sender, EventArgs args)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        if (PolicyManager.Policy.DisableMyAccountSettings
            || EngineCurrencyManager.DataSourceEngine?.DataSource == null
            || !EngineCurrencyManager.DataSourceEngine.DataSource.SupportDatabaseAccountSettings)
        {
            return;
        }

        if (mnuRadioDataSourceSaveLocation.Active && ConnectionManager.DataSource.Context.UserSettings.GlobalSaveLocation != MyAccountSettingsSaveLocation.SaveLocation_DataSource)
        {
            MyAccountSettingsManager.MigrateData(MyAccountSettingsSaveLocation.SaveLocation_DataSource);
        }
    }

    /// <summary>
    /// Same guards as the data-source handler, but moving settings to local storage first asks for
    /// confirmation.
    /// </summary>
    private void OnToggleLocalSaveLocation(object sender, EventArgs args)
    {
        if (disableLayoutSignals)
        {
            return;
        }

        if (PolicyManager.Policy.DisableMyAccountSettings
            || EngineCurrencyManager.DataSourceEngine?.DataSource == null
            || !EngineCurrencyManager.DataSourceEngine.DataSource.SupportDatabaseAccountSettings)
        {
            return;
        }

        if (mnuRadioLocalSaveLocation.Active && ConnectionManager.DataSource.Context.UserSettings.GlobalSaveLocation != MyAccountSettingsSaveLocation.SaveLocation_Local)
        {
            var confirmed = UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToSaveYourSettingsLocally);

            if (confirmed)
            {
                MyAccountSettingsManager.MigrateData(MyAccountSettingsSaveLocation.SaveLocation_Local);
            }
            else
            {
                // On refusal the data-source radio is switched back while the guard is set, so its
                // handler does not start a migration to the data source.
                disableLayoutSignals = true;
                mnuRadioDataSourceSaveLocation.Active = true;
                disableLayoutSignals = false;
            }
        }
    }

    #endregion
}
