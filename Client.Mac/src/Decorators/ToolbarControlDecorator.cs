/*
 * Builds the main window's NSToolbar out of existing menu items. Each button, toggle or segmented
 * control copies its target and action from a menu item and binds enabled and state to it, so the
 * menu drives the toolbar's behaviour. Initialize rebuilds _toolbarItems and then creates the
 * toolbar with a Delegate that reads that list, so the list must be complete before the Delegate
 * is constructed. NavigationToggleRight is exported for key-value observing and decides which of
 * two navigation toggles is hidden. Kernel user notifications are posted to one activity view that
 * lives as long as the decorator.
 */
using System;
using AppKit;
using CoreGraphics;
using System.Linq;
using System.Collections.Generic;
using Client.Classes;
using Client.Controls;
using Core;
using Core.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Foundation;
using MainForm = Daldevel.RemoteDesktopManager.GlobalManager;

namespace Daldevel.RemoteDesktopManager.Decorators
{
    /// <summary>
    ///  Controls the toolbar (both display toolbar and lock toolbar). Only one should be displayed at any time
    /// </summary>
    public class ToolbarControlDecorator : BaseControlDecorator
    {
        #region Member Variables

        /// <summary>
        /// Backing fields for the KVO-exported properties. Assign through the properties so
        /// observers are notified.
        /// </summary>
        bool _GroupedControlsEnabled;
        bool _NavigationToggleRight;

        /// <summary>
        /// Filled by BuildToolbarItems in build order, which also fixes the group and default
        /// order. Delegate reads it through internal access.
        /// </summary>
        internal readonly List<ToolbarItemInfo> _toolbarItems = new List<ToolbarItemInfo>();
        /// <summary>
        /// Created once per decorator and reused by every Initialize call, so notifications posted
        /// before or between toolbar rebuilds land in the same view.
        /// </summary>
        readonly IDEActivityView _activityView = new IDEActivityView(new CGRect(0, 0, 400, 25), LCDPanelView.LCDPanelViewStyle.Classic);
        
        #endregion

        #region Constructor

        public ToolbarControlDecorator()
        {
            // Registered at construction, before any toolbar exists. Messages reach _activityView
            // whether or not it is in a toolbar yet.
            Kernel.UserNotificationService.AddObserver(NotificationReceived);
        }

        #endregion

        #region Properties

        /// <summary>
        ///  We have to use the ExportAttribute so that this property can be observed
        ///  through key-value observing
        /// </summary>
        [Export("groupedControlsEnabled")]
        public bool GroupedControlsEnabled
        {
            get { return _GroupedControlsEnabled; }
            set
            {
                // Notifies key-value observers of groupedControlsEnabled. Writing the field
                // directly would skip this.
                WillChangeValue("groupedControlsEnabled");
                _GroupedControlsEnabled = value;
                DidChangeValue("groupedControlsEnabled");
            }
        }

        [Export("navigationToggleRight")]
        public bool NavigationToggleRight
        {
            get { return _NavigationToggleRight; }
            set
            {
                // The will/did pair lets the hidden bindings on the two navigation toggles see the
                // change. Setting the field directly would leave them stale.
                WillChangeValue("navigationToggleRight");
                _NavigationToggleRight = value;
                DidChangeValue("navigationToggleRight");
            }

        }

        public NSToolbar Toolbar { get; private set; }


        #endregion

        #region Methods

        public NSToolbar Initialize(NSWindow mainWindow)
        {
            // Clearing first lets Initialize run again without duplicating items.
            _toolbarItems.Clear();
            BuildToolbarItems();
            var toolbar = new SimpleToolbar("RemoteDesktopManager");
            // Refreshing menu states also updates the toolbar, because its controls are bound to
            // those menu items.
            toolbar.NeedsUpdate += ToolbarNeedsUpdate;
            Toolbar = toolbar;
            Toolbar.AllowsUserCustomization = false;
            Toolbar.AutosavesConfiguration = true;
            Toolbar.DisplayMode = NSToolbarDisplayMode.Icon;
            Toolbar.ShowsBaselineSeparator = true;
            // Must follow BuildToolbarItems, because the Delegate constructor copies the allowed
            // and default identifiers from _toolbarItems at this moment.
            Toolbar.Delegate = new Delegate(this);
            
            // A locked application starts with grouped controls disabled.
            GroupedControlsEnabled = !Kernel.LockService.IsLocked;
            // Picks which navigation toggle is visible; see the hidden bindings in
            // ToggleNavigationToolBar and ToggleNavigationLeftToolBar.
            NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.Right;
            // Calling this method will cause the titlebar height to increase when setting the Toolbar property. This is a safeguard to ensure that resets the window size
            // to the correct value
            var preHeight = (nfloat)0;
            // preHeight stays zero on the first call, when the window has no toolbar, so the
            // resize below runs only when an existing toolbar is replaced.
            if (mainWindow.Toolbar != null)
            {
                preHeight = mainWindow.Frame.Height;
            }
            mainWindow.Toolbar = Toolbar;
            // No resize is attempted while the window is in full-screen mode.
            if ((mainWindow.StyleMask & NSWindowStyle.FullScreenWindow) != NSWindowStyle.FullScreenWindow)
            {
                if (preHeight > 0)
                {
                    // Restores the old height while keeping the top edge fixed. For example, y 100
                    // and height 622 after the swap with preHeight 600 gives y 122 and height 600,
                    // with the top still at 722.
                    mainWindow.SetFrame(new CGRect(mainWindow.Frame.X, mainWindow.Frame.Y + (mainWindow.Frame.Height - preHeight), mainWindow.Frame.Width, preHeight), true);
                }
            }

            var toolbarView = Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(Toolbar.Handle, new ObjCRuntime.Selector("_toolbarView").Handle);
            CGRect toolbarViewFrame;
            Daldevel.Messaging.Messaging.CGRect_objc_msgSend_stret(out toolbarViewFrame, toolbarView, new ObjCRuntime.Selector("frame").Handle);

            return Toolbar;
        }

        /// <summary>
        /// Builds a regular button toolbar element using a ToolripMenuItem
        /// </summary>
        /// <returns>The native toolbar item.</returns>
        /// <param name="item">ToolStripMenuItem</param>
        /// <param name="id">Identifier.</param>
        /// <param name="group">Group.</param>
        /// <param name="defItem">If set to <c>true</c> def item.</param>
        /// <param name="selectableItem">If set to <c>true</c> selectable item.</param>
        ToolbarItemInfo BuildToolbarItem(IToolStripMenuItem item, string id, string group, bool defItem = false, bool selectableItem = false)
        {
            // The cast to the concrete ToolStripMenuItem provides Target, Action, Text and
            // binding. For any other IToolStripMenuItem type templateItem is null and the Target
            // access below throws.
            var templateItem = (item as ToolStripMenuItem);
            var button = new NSButton
            {
                BezelStyle = NSBezelStyle.RegularSquare,
                Image = item.TemplateImage == null ? item.Image.ToNSImage() : item.TemplateImage.ToNSImage(),
            };
            button.SetButtonType(NSButtonType.MomentaryPushIn);
            // Clicking the button sends the same action to the same target as choosing the menu
            // item.
            button.Target = templateItem.Target;
            button.Action = templateItem.Action;
            // REMDM-1058 : override tooltip since the menu item remove the & and DRM-1138 : tooltip not consumed
            button.ToolTip = templateItem.Text;
            // Every button is 38 by 24 points, and equal MinSize and MaxSize keep the toolbar item
            // at exactly that size.
            button.SetFrameSize(new CGSize(38, 24));
            // The menu item itself becomes the menu form, which AppKit uses when the toolbar item
            // is shown as a menu entry, such as in the overflow menu.
            var toolbarItem = new NSToolbarItem(id)
            {
                View = button,
                MinSize = button.Frame.Size,
                MaxSize = button.Frame.Size,
                MenuFormRepresentation = templateItem
            };

            // mandatory for having a mouse down 
            button.Bind(new NSString("enabled"), templateItem, new NSString("enabled"), null);
            
            return new ToolbarItemInfo()
            {
                Item = toolbarItem,
                Group = group,
                Default = defItem,
                Selectable = selectableItem
            };
        }

        /// <summary>
        /// Builds a segmented control toolbar element using several ToolStripMenuItems
        /// </summary>
        /// <returns>The native toolbar item.</returns>
        /// <param name="items">ToolStripMenuItems</param>
        /// <param name="id">Identifier.</param>
        /// <param name="group">Group.</param>
        /// <param name="groupLabel">Label of the menu representation.</param>
        /// <param name="defItem">If set to <c>true</c> def item.</param>
        /// <param name="selectableItem">If set to <c>true</c> selectable item.</param>
        /// <param name="alwaysSelected">If set to <c>true</c> always selected.</param>
        ToolbarItemInfo BuildSegmentedToolbarItem(IToolStripMenuItem[] items, string id, string group, string groupLabel, bool defItem = false, bool selectableItem = false, bool alwaysSelected = false)
        {
            var templateItem = items;
            // One segment per template item, each 38 points wide. Three items give a 114 by 24
            // control.
            var gouverme = new NSSegmentedControl();
            gouverme.SegmentStyle = NSSegmentStyle.Automatic;
            gouverme.SegmentCount = templateItem.Length;
            gouverme.Identifier = id;
            // alwaysSelected true gives momentary tracking, so no segment stays highlighted after
            // a click. False keeps one segment selected.
            gouverme.TrackingMode = !alwaysSelected ? NSSegmentSwitchTracking.SelectOne : NSSegmentSwitchTracking.Momentary;
            gouverme.SetFrameSize(new CGSize(38 * templateItem.Length, 24));
            var menu = new NSMenu(groupLabel);
            //REMDM-1064 Modified the way the menu is created so it doesn't reparent the same menu item at each launch
            for (int i = 0; i < templateItem.Length; i++)
            {
                IToolStripMenuItem item = templateItem[i];
                var templateItem1 = (item as ToolStripMenuItem);
                // A copy goes into the submenu rather than the template itself, so the template
                // keeps its place in the main menu. The bindings keep the copy's title, enabled
                // flag, image and state in step with the template.
                var subMenuItem = (templateItem1.Copy() as ToolStripMenuItem);

                subMenuItem.Bind(new NSString("title"), templateItem1, new NSString("title"), null);
                subMenuItem.Bind(new NSString("enabled"), templateItem1, new NSString("enabled"), null);

                subMenuItem.Bind(new NSString("image"), templateItem1, new NSString("image"), null);

                subMenuItem.Bind(new NSString("state"), templateItem1, new NSString("state"), null);

                menu.AddItem(subMenuItem);

                gouverme.SetImage(item.TemplateImage == null ? item.Image.ToNSImage() : item.TemplateImage.ToNSImage(), i);
            }

            gouverme.Activated += (sender, e) =>
            {
                var segControl = (NSSegmentedControl)sender;
                // The segment index maps directly to the template array, so clicking segment 1
                // runs templateItem[1]'s action with the control as sender.
                var selectedSegment = segControl.SelectedSegment;
                ((ToolStripMenuItem)templateItem[selectedSegment]).PerformAction(segControl);
            };

            var itemMenu = new NSMenuItem(groupLabel);
            itemMenu.Submenu = menu;
            // The menu form is enabled exactly when the segmented control is.
            itemMenu.Bind(new NSString("enabled"), gouverme, new NSString("enabled"), null);
            
            var toolbarItem = new NSToolbarItem(id)
            {
                View = gouverme,
                MinSize = gouverme.Frame.Size,
                MaxSize = gouverme.Frame.Size,
                MenuFormRepresentation = itemMenu
            };

            return new ToolbarItemInfo()
            {
                Item = toolbarItem,
                Group = group,
                Default = defItem,
                Selectable = selectableItem
            };
        }

        /// <summary>
        /// Builds a toggle button toolbar element using a ToolStripMenuItem
        /// </summary>
        /// <returns>The native toolbar item.</returns>
        /// <param name="item">ToolStripMenuItem</param>
        /// <param name="id">Identifier.</param>
        /// <param name="group">Group.</param>
        /// <param name="defItem">If set to <c>true</c> def item.</param>
        /// <param name="selectableItem">If set to <c>true</c> selectable item.</param>
        ToolbarItemInfo BuildToggleToolbarItem(IToolStripMenuItem item, string id, string group, bool defItem = false, bool selectableItem = false, bool alwaysSelected = false)
        {
            var templateItem = (item as ToolStripMenuItem);
            var button = new NSButton();

            button.SetFrameSize(new CGSize(38, 24));
            button.BezelStyle = NSBezelStyle.RegularSquare;
            button.Image = item.TemplateImage == null ? item.Image.ToNSImage() : item.TemplateImage.ToNSImage();
            
            // An always-selected toggle starts as an on/off button in the on state. The state
            // binding below then follows the menu item's state.
            if (alwaysSelected)
            {
                button.SetButtonType(NSButtonType.OnOff);
                button.State = NSCellStateValue.On;
            }
            else
            {
                button.SetButtonType(NSButtonType.MomentaryPushIn);
            }
            button.Target = templateItem.Target;
            button.Action = templateItem.Action;
            // REMDM-1058 : override tooltip since the menu item remove the & and DRM-1138 : tooltip not consumed
            button.ToolTip = templateItem.Text;
            button.Bind(new NSString("enabled"), templateItem, new NSString("enabled"), null);
            // Besides enabled, the button's state follows the menu item, so a checked menu item
            // shows as a pressed button.
            button.Bind(new NSString("state"), templateItem, new NSString("state"), null);
            var toolbarItem = new NSToolbarItem(id)
            {
                View = button,
                MinSize = button.Frame.Size,
                MaxSize = button.Frame.Size,
                MenuFormRepresentation = templateItem
            };

            return new ToolbarItemInfo()
            {
                Item = toolbarItem,
                Group = group,
                Default = defItem,
                Selectable = selectableItem
            };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Call order sets the order of items, and so of groups, in the default toolbar:
        /// ChangeViewGroup first, then Activity, then ToggleNavigationGroup.
        /// </summary>
        void BuildToolbarItems()
        {
            AddEntryChangeViewToolbar();
            ToggleNavigationToolBar();
            NewEntryOrEditEntryToolbar();
            FindQuicklyToolbar();
            AddEntryButtonGroupToolbar();
            AddActivityIndicatorToolbar();
            AddQuickConnectToolbar();
            AddSearchFieldToolbar();
            AddApplicationLockToolbar();
            AddShowNotificationToolbar();
            ToggleNavigationLeftToolBar();
        }         

        void AddEntryChangeViewToolbar()
        {
            // Both branches use the id mnuDefaultOpenConnection, so the toolbar slot is the same
            // whichever menu item backs it.
            if (ApplicationManager.IsRemoteDesktopManager)
            {
                // Opens a connection (only if one is selected)
                _toolbarItems.Add(BuildToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuDefaultOpenConnection, "mnuDefaultOpenConnection", "ChangeViewGroup", true, false));
            }
            else
            {
                // Go to the data Entry View
                _toolbarItems.Add(BuildToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuDataEntryView, "mnuDefaultOpenConnection", "ChangeViewGroup", true, false));
            }
        }

        void FindQuicklyToolbar()
        {
            // Find quickly menu item
            _toolbarItems.Add(BuildToolbarItem(MainForm.MainMenuManager.MnuFindQuickly, "mnuFindQuickly", "ChangeViewGroup", true, false));
        }

        void NewEntryOrEditEntryToolbar()
        {
            // Add new entry
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuAddEntry, "mnuAddEntry", "ChangeViewGroup", true, false));
            // Edit entry
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuEditConnection, "mnuDefaultEditEntry", "ChangeViewGroup", true, false));
        }

        void ToggleNavigationToolBar()
        {
            // Toggle navigation
            var item = BuildSegmentedToolbarItem(new IToolStripMenuItem[] { MainForm.MainMenuManager.MnuToggleNavigation }, "mnuToggleNavigation", "ChangeViewGroup", UIResources.butNavigation, true, false, true);
            // BuildSegmentedToolbarItem always sets an NSSegmentedControl as the view, so this
            // cast yields the control.
            var segmentedControl = item.Item.View as NSSegmentedControl;
            // With no transformer, this toggle is hidden while NavigationToggleRight is true,
            // which leaves the one from ToggleNavigationLeftToolBar visible.
            segmentedControl.Bind(new NSString("hidden"), this, "navigationToggleRight", ObjectHelper.NSDictionaryEmpty);
            _toolbarItems.Add(item);
        }

        void ToggleNavigationLeftToolBar()
        {
            // Toggle navigation
            var item = BuildSegmentedToolbarItem(new IToolStripMenuItem[] { MainForm.MainMenuManager.MnuToggleNavigation }, "mnuToggleNavigation2", "ToggleNavigationGroup", UIResources.butNavigation, true, false, true);
            var segmentedControl = item.Item.View as NSSegmentedControl;
            // The negate transformer inverts the value, so this toggle is hidden while
            // NavigationToggleRight is false. Exactly one of the two toggles shows at a time.
            segmentedControl.Bind(new NSString("hidden"), this, "navigationToggleRight", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            _toolbarItems.Add(item);
        }

        void AddSearchFieldToolbar()
        {
            // When the search field is placed elsewhere no filter item is added, so
            // ToggleNavigationGroup holds three items instead of four.
            if (OptionManager.Options.SearchFieldLocation == SearchFieldLocation.MainWindow)
            {
                DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Rounded;
                DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.Default;
                // Forces the height to 22 points while keeping the field's current width.
                DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(new CGSize(DecoratorManager.FilterControlDecorator.ConnectionFilter.View.Frame.Width, 22));

                var searchField = new ConnectionFilterToolbarItem("Filter", DecoratorManager.FilterControlDecorator.ConnectionFilter);
                searchField.Label = UIResources.lblSearch;
                // 1000 is AppKit's high visibility priority, so the field is among the last items
                // moved to the overflow menu when space runs short.
                searchField.VisibilityPriority = 1000;
                var searchFieldInfo = new ToolbarItemInfo()
                {
                    Item = searchField,
                    Default = true,
                    Group = "ToggleNavigationGroup"
                };
                _toolbarItems.Add(searchFieldInfo);
            }
        }

        void AddActivityIndicatorToolbar()
        {
            var activityToolbarItem = new NSToolbarItem("Activity");
            activityToolbarItem.View = _activityView;
            // The 400-point view may shrink to 350 or grow to 510 points wide. Its height stays at
            // the view's 25 points.
            activityToolbarItem.MinSize = new CGSize(350, activityToolbarItem.View.Frame.Size.Height);
            activityToolbarItem.MaxSize = new CGSize(510, activityToolbarItem.View.Frame.Size.Height);
            activityToolbarItem.VisibilityPriority = 1000;


            var activityItemInfo = new ToolbarItemInfo()
            {
                Item = activityToolbarItem,
                Default = true,
                Group = "Activity"
            };

            _toolbarItems.Add(activityItemInfo);
        }

        void AddQuickConnectToolbar()
        {
            // Quick Connect menu item
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.MnuQuickConnect, "mnuQuickConnect", "Activity", true, false));
        }

        void AddApplicationLockToolbar()
        {
            // Lock application menu item
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.MnuLockApplication, "mnuLockApplication", "ToggleNavigationGroup", true, false));
        }

        void AddShowNotificationToolbar()
        {
            // Show notifications menu item
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.MnuShowNotifications, "mnuShowNotifications", "ToggleNavigationGroup", true, false));
        }

        /// <summary>
        /// When the application is not RemoteDesktopManager, MnuDataEntryView also backs
        /// mnuDefaultOpenConnection, so one menu item drives two toolbar buttons.
        /// </summary>
        void AddEntryButtonGroupToolbar()
        {
            // Consult Menu - Data entry
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuDataEntryView, "mnuDataEntryView", "ChangeViewGroup", true, false));

            // Consult Menu - Open URL
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl, "mnuDataEntryOpenUrl", "ChangeViewGroup", true, false));

            // Consult Menu - Copy Password
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuDataEntryCopyPassword, "mnuDataEntryCopyPassword", "ChangeViewGroup", true, false));

            // Consult Menu - Copy Name
            _toolbarItems.Add(BuildToggleToolbarItem(MainForm.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserName, "mnuDataEntryCopyUserName", "ChangeViewGroup", true, false));
        }

        /// <summary>
        /// Watch notification from Kernel service and post them in the activity indicator
        /// </summary>
        /// <param name="notification">Notification.</param>
        void NotificationReceived(IUserNotification notification)
        {
            // Only the notification's message text is shown.
            _activityView?.PostMessage(new IDEActivityMessage(notification.Message));
        }

        void ToolbarNeedsUpdate()
        {
            // Runs on SimpleToolbar's NeedsUpdate. Menu state changes reach the toolbar through
            // the enabled and state bindings.
            MainForm.MainMenuManager.SetControlStates();
        }

        #endregion
    }
}
