/*
 * Builds the main window's AppKit toolbar out of application menu items and hands it to AppKit
 * through a nested toolbar delegate. Each menu item is wrapped in a button, a segmented control or
 * a custom item, and placed in a shared list together with its group and default flags. Initialize
 * must fill that list before it creates the delegate, because the delegate's constructor takes its
 * allowed and default identifier sets from the list at that moment. Buttons reuse the menu items'
 * target and action, and some bind their enabled and hidden state to the menu items, so menu state
 * drives toolbar state. The toolbar's NeedsUpdate event makes the main menu manager refresh that
 * state, and user notifications go to an activity view shown in the toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Daldevel.Messaging;
using Daldevel.RemoteDesktopManager.Consts;
using Daldevel.RemoteDesktopManager.Controls.FilterView;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client;
using Core;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager.Decorators
{
    public class ToolbarControlDecorator : BaseControlDecorator
    {
        /// <summary>
        /// Answers AppKit's toolbar queries from the decorator's _items list. The allowed and
        /// default identifier arrays are computed once, in the constructor, so items added to
        /// _items later are neither allowed nor shown by default.
        /// </summary>
        class ToolbarDelegate : NSToolbarDelegate
        {
            string[] _allowedToolbarItemIdentifiers;
            string[] _defaultToolbarItemIdentifiers;
            ToolbarControlDecorator _toolbarControlDecorator;

            public ToolbarDelegate(ToolbarControlDecorator toolbarControlDecorator)
            {
                _toolbarControlDecorator = toolbarControlDecorator;

                // The allowed set is every item's identifier plus the system space and
                // flexible-space identifiers. Those two have no ToolbarItem entry but are needed
                // because flexible spaces go between groups in the default layout.
                List<string> allowedItemIdentifiers = new List<string>(from item in _toolbarControlDecorator._items select item.ItemIdentifier)
                {
                    (string)AppkitConstants.NSToolbarSpaceItemIdentifier,
                    (string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier,
                };

                _allowedToolbarItemIdentifiers = allowedItemIdentifiers.ToArray();

                List<string> defaultItemIdentifiers = new List<string>();

                // GroupBy keeps groups in the order each group key first appears, and items keep
                // their list order inside a group. The default layout therefore follows the order
                // of the calls in AddAllToolbarItems.
                var groups = (from item in _toolbarControlDecorator._items where item.Default select item).GroupBy(item => item.Group).ToArray();

                for(int i = 0; i < groups.Length; i++)
                {
                    defaultItemIdentifiers.AddRange(from item in groups[i] select item.ItemIdentifier);

                    // A flexible space follows every group except the last, and also follows a
                    // last group that holds a single item. The trailing-space check below strips
                    // any space left at the end. Example with groups A(a1,a2) and B(b1): a1 a2
                    // flex b1 flex becomes a1 a2 flex b1.
                    if (groups[i].Count() == 1 || i != groups.Length - 1)
                    {
                        defaultItemIdentifiers.Add((string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier);
                    }
                        
                }

                if (defaultItemIdentifiers.LastOrDefault() == (string)AppkitConstants.NSToolbarFlexibleSpaceItemIdentifier)
                {
                    defaultItemIdentifiers.RemoveAt(defaultItemIdentifiers.Count - 1);
                }

                _defaultToolbarItemIdentifiers = defaultItemIdentifiers.ToArray();
            }

            public override string[] AllowedItemIdentifiers(NSToolbar toolbar)
            {
                return _allowedToolbarItemIdentifiers;
            }

            public override string[] DefaultItemIdentifiers(NSToolbar toolbar)
            {
                return _defaultToolbarItemIdentifiers;
            }

            public override void DidRemoveItem(NSNotification notification)
            {
            }
            
            /// <summary>
            /// Recomputed on every call, so it reflects the Selectable flags currently in _items.
            /// Selectable is set only through the isFilter arguments.
            /// </summary>
            public override string[] SelectableItemIdentifiers(NSToolbar toolbar)
            {
                return (from item in _toolbarControlDecorator._items where item.Selectable select item.ItemIdentifier).ToArray();        
            }
            
            public override void WillAddItem(NSNotification notification)
            {

            }

            /// <summary>
            /// Returns the prebuilt NSToolbarItem for the identifier, so the same instance is
            /// returned each time AppKit asks. An identifier with no entry in _items gives null.
            /// </summary>
            public override NSToolbarItem WillInsertItem(NSToolbar toolbar, string itemIdentifier, bool willBeInserted)
            {
                var toolbarItem = (from item in _toolbarControlDecorator._items where item.ItemIdentifier == itemIdentifier select item).FirstOrDefault();

                if (toolbarItem != null)
                {
                    return toolbarItem.Item;
                }

                return null;
            }
        }

        /// <summary>
        /// Pairs an NSToolbarItem with the layout data the delegate reads. Group separates the
        /// default layout with flexible spaces, Default puts the item in the default set, and
        /// Selectable puts it in the selectable set.
        /// </summary>
        class ToolbarItem
        {
            public bool Default { get; set; }
            public string Group { get; set; }
            /// <summary>
            /// Read from Item, so Item must be set before the delegate or any query reads the
            /// identifier; a null Item throws here.
            /// </summary>
            public string ItemIdentifier
            {
                get
                {
                    return Item.Identifier;
                }
            }
            public NSToolbarItem Item { get; set; }
            public bool Selectable { get; set; }
        }

        bool _groupedControlsEnabled;
        /// <summary>
        /// The WillChangeValue and DidChangeValue calls in the setter notify key-value observers of
        /// the exported key, so bindings to "groupedControlsEnabled" see each assignment.
        /// </summary>
        [Export("groupedControlsEnabled")]
        public bool GroupedControlsEnabled
        {
            get
            {
                return _groupedControlsEnabled;
            }
            set
            {
                WillChangeValue("groupedControlsEnabled");
                _groupedControlsEnabled = value;
                DidChangeValue("groupedControlsEnabled");
            }
        }

        bool _navigationToggleRight;
        /// <summary>
        /// Both navigation toggle controls bind their hidden state to this key, one directly and
        /// one negated. Setting it therefore swaps which toggle is visible. Initialize sets it from
        /// the NavigationToggleLocation option.
        /// </summary>
        [Export("navigationToggleRight")]
        public bool NavigationToggleRight
        {
            get
            {
                return _navigationToggleRight;
            }

            set
            {
                WillChangeValue("navigationToggleRight");
                _navigationToggleRight = value;
                DidChangeValue("navigationToggleRight");
            }
        }

        private NSToolbar _toolbar;
        public NSToolbar Toolbar
        {
            get
            {
                return _toolbar;
            }
            private set
            {
                _toolbar = value;
            }
        }

        /// <summary>
        /// Filled by the Add methods and read by the delegate. Its order decides the default
        /// layout, and Initialize clears it before it refills it.
        /// </summary>
        List<ToolbarItem> _items = new List<ToolbarItem>();
        /// <summary>
        /// Created once per decorator, 400 by 25, and reused as the view of the activity item each
        /// time Initialize rebuilds the items.
        /// </summary>
        IDEActivityView _activityView = new IDEActivityView(new CGRect(0, 0, 400, 25), LCDPanelView.LCDPanelViewStyle.Classic, null, NSTextAlignment.Center);

        public ToolbarControlDecorator() : base()
        {
            // From construction on, every user notification is forwarded to the activity view,
            // even before Initialize has built a toolbar.
            Kernel.UserNotificationService.AddObserver(UpdateNotificationBar);
        }

#region Items Creation
        /// <summary>
        /// Makes a fixed 38 by 24 push button that sends the menu item's action to its target, with
        /// the item text as tooltip. Equal min and max sizes stop the toolbar from resizing it. The
        /// menu item itself is the menu form used in text mode and the overflow menu. Unlike
        /// AddMenuToolbarItem, this method binds no enabled or hidden state.
        /// </summary>
        private ToolbarItem AddToolbarItem(IToolStripMenuItem menuitem, string itemId, string group, bool isDefault = false, bool isFilter = false)
        {
            // The cast throws InvalidCastException if the interface instance is not a
            // ToolStripMenuItem.
            ToolStripMenuItem tsMenuitem = (ToolStripMenuItem)menuitem;

            NSButton btn = new NSButton() {
                BezelStyle = NSBezelStyle.TexturedRounded
            };

            btn.SetButtonType(NSButtonType.MomentaryPushIn);
            // The template image is preferred so AppKit can tint it for the toolbar, and the plain
            // image is the fallback.
            btn.Image = (NSImage)(menuitem.TemplateImage ?? menuitem.Image);
            btn.Target = tsMenuitem.Target;
            btn.Action = tsMenuitem.Action;
            btn.ToolTip = tsMenuitem.Text;
            btn.SetFrameSize(new CGSize(38, 24));

            NSToolbarItem item = new NSToolbarItem(itemId)
            {
                View = btn,
                MinSize = btn.Frame.Size,
                MaxSize = btn.Frame.Size,
                MenuFormRepresentation = tsMenuitem
            };

            return new ToolbarItem()
            {
                Item = item,
                Group = group,
                Default = isDefault,
                Selectable = isFilter
            };
        }

        /// <summary>
        /// Makes one segment per menu item, each 38 points wide, so one item gives 38 by 24 and
        /// three give 114 by 24. The segment index equals the index into menuitems, which the click
        /// handler relies on.
        /// </summary>
        private ToolbarItem AddSegmentedToolbarItem(IToolStripMenuItem[] menuitems, string itemId, string group, string menuformrep, bool isDefault = false, bool isFilter = false, bool trackBySelection = false)
        {
            NSSegmentedControl segmentedControl = new NSSegmentedControl();
            segmentedControl.SegmentStyle = NSSegmentStyle.TexturedRounded;
            segmentedControl.SegmentCount = menuitems.Length;
            segmentedControl.Identifier = itemId;
            // SelectAny keeps segments switched on between clicks, which suits toggles; Momentary
            // lets each segment act like a push button.
            segmentedControl.TrackingMode = trackBySelection ? NSSegmentSwitchTracking.SelectAny : NSSegmentSwitchTracking.Momentary;
            segmentedControl.SetFrameSize(new CGSize(38 * menuitems.Length, 24));

            NSMenu segmentedMenu = new NSMenu(menuformrep);

            for(int i = 0; i < menuitems.Length; i++)
            {
                var menuitem = menuitems[i];
                ToolStripMenuItem entrymenuitem = (ToolStripMenuItem)menuitem;
                // A copy goes into the overflow submenu because an NSMenuItem can belong to only
                // one menu. The bindings below keep the copy's enabled, hidden, title and image in
                // step with the original.
                ToolStripMenuItem submenuitem = entrymenuitem.Copy() as ToolStripMenuItem;

                submenuitem.Bind("enabled", entrymenuitem, "enabled", ObjectHelper.NSDictionaryEmpty);
                submenuitem.Bind("hidden", entrymenuitem, "hidden", ObjectHelper.NSDictionaryEmpty);
                submenuitem.Bind("title", entrymenuitem, "title", ObjectHelper.NSDictionaryEmpty);
                submenuitem.Bind("image", entrymenuitem, "image", ObjectHelper.NSDictionaryEmpty);

                segmentedMenu.AddItem(submenuitem);

                segmentedControl.SetImage((NSImage)(menuitem.TemplateImage ?? menuitem.Image), i);
            }

            segmentedControl.Activated += (object sender, EventArgs e) =>
            {
                NSSegmentedControl control = (NSSegmentedControl)sender;
                // With SelectAny tracking several segments may be on; SelectedSegment is taken as
                // the clicked one, and its index maps directly to menuitems. A lone segment that
                // was switched off gives -1 and is the clicked one.
                nint idx = control.SelectedSegment;

                if (idx < 0 && menuitems.Length == 1)
                {
                    idx = 0;
                }

                ToolStripMenuItem selectedItem = (ToolStripMenuItem)menuitems[idx];

                // The segmented control is passed as sender, so the action runs as if the menu
                // item had been picked from the control.
                selectedItem.PerformAction(control);
            };

            // The overflow menu shows a titled item with a submenu of the copies. Its hidden state
            // is bound to the control's hidden state, so a toggle hidden by navigationToggleRight
            // also vanishes from the overflow menu.
            NSMenuItem menuRepresentation = new NSMenuItem(menuformrep);
            menuRepresentation.Submenu = segmentedMenu;
            menuRepresentation.Bind("hidden", segmentedControl, "hidden", ObjectHelper.NSDictionaryEmpty);

            NSToolbarItem item = new NSToolbarItem(itemId)
            {
                View = segmentedControl,
                MinSize = segmentedControl.Frame.Size,
                MaxSize = segmentedControl.Frame.Size,
                MenuFormRepresentation = menuRepresentation
            };

            return new ToolbarItem()
            {
                Item = item,
                Group = group,
                Default = isDefault,
                Selectable = isFilter
            };
        }

        /// <summary>
        /// Like AddToolbarItem, but it binds the button's enabled and hidden state to the menu
        /// item, so the button follows the menu item's state without extra code.
        /// </summary>
        private ToolbarItem AddMenuToolbarItem(IToolStripMenuItem menuitem, string itemId, string group, bool isDefault = false, bool isFilter = false, bool momentary = false)
        {
            ToolStripMenuItem tsMenuitem = (ToolStripMenuItem)menuitem;

            NSButton btn = new NSButton();
            btn.SetFrameSize(new CGSize(38, 24));
            btn.BezelStyle = NSBezelStyle.TexturedRounded;
            btn.Image = (NSImage)(menuitem.TemplateImage ?? menuitem.Image);

            // With momentary true the button is a toggle that starts in the On state; otherwise it
            // is a plain push-in button.
            if(momentary)
            {
                btn.SetButtonType(NSButtonType.Toggle);
                btn.State = NSCellStateValue.On;
            }
            else
            {
                btn.SetButtonType(NSButtonType.MomentaryPushIn);
            }
            
            btn.Target = tsMenuitem.Target;
            btn.Action = tsMenuitem.Action;
            btn.ToolTip = tsMenuitem.Text;
            btn.Bind("enabled", tsMenuitem, "enabled", ObjectHelper.NSDictionaryEmpty);
            btn.Bind("hidden", tsMenuitem, "hidden", ObjectHelper.NSDictionaryEmpty);

            NSToolbarItem item = new NSToolbarItem(itemId)
            {
                View = btn,
                MinSize = btn.Frame.Size,
                MaxSize = btn.Frame.Size,
                MenuFormRepresentation = tsMenuitem
            };

            return new ToolbarItem()
            {
                Item = item,
                Group = group,
                Default = isDefault,
                Selectable = isFilter
            };
        }

        /// <summary>
        /// Either way the item uses the OpenConnection identifier and the Entry group, so the
        /// layout is the same. Only the menu item it wraps depends on the application mode.
        /// </summary>
        private void AddRDMToolbarItems()
        {
            if (ApplicationManager.IsRemoteDesktopManager)
            {
                _items.Add(AddToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuDefaultOpenConnection, ToolbarIdentifiers.OpenConnection, ToolbarGroups.Entry, true));
            }
            else
            {
                _items.Add(AddToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryView, ToolbarIdentifiers.OpenConnection, ToolbarGroups.Entry, true));
            }
        }

        private void AddNavigationToggleLeftToolbarItem()
        {
            // Hidden while navigationToggleRight is true, so this left-side toggle shows only when
            // the option places the toggle on the left.
            var ti = AddSegmentedToolbarItem(new[] { UIManager.MainMenuManager.MnuToggleNavigation }, ToolbarIdentifiers.NavigationToggleLeft, ToolbarGroups.Entry, UIResources.butNavigation, true, false, true);
            ((NSSegmentedControl)(ti.Item.View)).Bind("hidden", this, "navigationToggleRight", ObjectHelper.NSDictionaryEmpty);
            _items.Add(ti);
        }

        private void AddEditToolbarItems()
        {
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry, ToolbarIdentifiers.NewEntry, ToolbarGroups.Entry, true));
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection, ToolbarIdentifiers.EditEntry, ToolbarGroups.Entry, true));
        }

        private void AddFindQuicklyToolbarItem()
        {
            _items.Add(AddToolbarItem(UIManager.MainMenuManager.MnuFindQuickly, ToolbarIdentifiers.FindQuickly, ToolbarGroups.Entry, true));
        }

        private void AddNavigationToggleRightToolbarItem()
        {
            // Wraps the same menu item as the left toggle, but the negate transformer hides it
            // while navigationToggleRight is false. Exactly one of the two toggles is visible at a
            // time, though both are in the default set.
            var tt = AddSegmentedToolbarItem(new[] { UIManager.MainMenuManager.MnuToggleNavigation }, ToolbarIdentifiers.NavigationToggleRight, ToolbarGroups.Navigation, UIResources.butNavigation, true, false, true);
            ((NSSegmentedControl)(tt.Item.View)).Bind("hidden", this, "navigationToggleRight", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            _items.Add(tt);
        }

        private void AddSearchToolbarItem()
        {
            // With any other option value no search item exists, so ConnectionSearch is in neither
            // the allowed nor the default identifiers.
            if (OptionManager.Options.SearchFieldLocation == SearchFieldLocation.Toolbar)
            {
                DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Rounded;

                DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.Default;
                // Keeps the filter's current width and sets the height to 22 so it fits the
                // toolbar row.
                DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(new CGSize(DecoratorManager.FilterControlDecorator.ConnectionFilter.View.Frame.Width, 22));

                var searchToolbarItem = new ConnectionFilterToolbarItem(ToolbarIdentifiers.ConnectionSearch, DecoratorManager.FilterControlDecorator.ConnectionFilter);

                // A priority of 1000 (high in AppKit's scale) keeps the search field on screen
                // longer than default-priority items when the window is too narrow.
                searchToolbarItem.VisibilityPriority = 1000;

                searchToolbarItem.Label = UIResources.lblSearch;

                ToolbarItem connectionSearchItem = new ToolbarItem()
                {
                    Item = searchToolbarItem,
                    Default = true,
                    Group = ToolbarGroups.Navigation
                };
                _items.Add(connectionSearchItem);
            }
        }

        private void AddAppToolbarItems()
        {
            NSToolbarItem showActivityToolbarItem = new NSToolbarItem(ToolbarGroups.App);
            showActivityToolbarItem.View = _activityView;
            // The activity view may stretch from 350 to 510 points wide and keeps the view's
            // height of 25.
            showActivityToolbarItem.MinSize = new CGSize(350, showActivityToolbarItem.View.Frame.Size.Height);
            showActivityToolbarItem.MaxSize = new CGSize(510, showActivityToolbarItem.View.Frame.Size.Height);
            showActivityToolbarItem.VisibilityPriority = 1000;

            ToolbarItem showActivityIndicatorItem = new ToolbarItem()
            {
                Item = showActivityToolbarItem,
                Default = true,
                Group = ToolbarGroups.App
            };
            _items.Add(showActivityIndicatorItem);

            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.MnuQuickConnect, ToolbarIdentifiers.QuickConnect, ToolbarGroups.App, true));
        }

        private void AddLockToolbarItems()
        {
            // These go to the Navigation group, so in the default layout they follow the search
            // field and come before the right navigation toggle.
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.MnuLockApplication, ToolbarIdentifiers.LockApplication, ToolbarGroups.Navigation, true));
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.MnuShowNotifications, ToolbarIdentifiers.ShowNotifications, ToolbarGroups.Navigation, true));
        }

        private void AddEntryToolbarItem()
        {
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryView, ToolbarIdentifiers.OpenEntryView, ToolbarGroups.Entry, true));
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl, ToolbarIdentifiers.OpenUrl, ToolbarGroups.Entry, true));
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyPassword, ToolbarIdentifiers.CopyPassword, ToolbarGroups.Entry, true));
            _items.Add(AddMenuToolbarItem(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserName, ToolbarIdentifiers.CopyUserName, ToolbarGroups.Entry, true));
        }

        #endregion Items Creation

        /// <summary>
        /// Rebuilds the items and creates a new toolbar and delegate on each call, then installs
        /// them on the window and returns the toolbar. Items must exist before the delegate is
        /// assigned, because the delegate copies their identifiers once, in its constructor.
        /// </summary>
        public NSToolbar Initialize(NSWindow mainWindow)
        {
            // Without this, a second call would add every item again and produce duplicate
            // identifiers in the delegate's arrays.
            _items.Clear();

            AddAllToolbarItems();

            var toolbar = new SimpleToolbar("mainWindowToolbar");
            toolbar.NeedsUpdate += HandleNeedsUpdate;
            Toolbar = toolbar;
            // Users cannot rearrange the toolbar, but AppKit still saves its configuration under
            // the "mainWindowToolbar" identifier.
            Toolbar.AllowsUserCustomization = false;
            Toolbar.AutosavesConfiguration = true;
            Toolbar.DisplayMode = NSToolbarDisplayMode.IconOnly;
            Toolbar.ShowsBaselineSeparator = true;
            Toolbar.Delegate = new ToolbarDelegate(this);

            // Starts enabled only when the lock service reports that the application is unlocked.
            GroupedControlsEnabled = !Kernel.LockService.IsLocked;
            NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.Right;

            nfloat toolbarHeight = (nfloat)0;
            if(mainWindow.Toolbar != null)
            {
                // "Forcefully" save the original title & toolbar height
                toolbarHeight = mainWindow.Frame.Height;
            }

            mainWindow.Toolbar = Toolbar;

            if((mainWindow.StyleMask & NSWindowStyle.FullScreenWindow) != NSWindowStyle.FullScreenWindow)
            {
                // Fix toolbar resorting to the bottom
                if (toolbarHeight > (nfloat)0)
                {
                    // Restores the height saved earlier and moves the origin by the height
                    // difference, so the window's top edge stays put (the origin is bottom-left).
                    // Example: Y 100, current height 780, saved 800 gives Y 80 and height 800,
                    // keeping the top at 880.
                    mainWindow.SetFrame(new CGRect(mainWindow.Frame.X, mainWindow.Frame.Y + (mainWindow.Frame.Height - toolbarHeight), mainWindow.Frame.Width, toolbarHeight), true);
                }
            }

            IntPtr h = Messaging.Messaging.IntPtr_objc_msgSend(Toolbar.Handle, new Selector ("window").Handle); 
            Messaging.Messaging.CGRect_objc_msgSend_stret(out CGRect rectWindow, h, new Selector ("frame").Handle); 

            return Toolbar;
        }

        /// <summary>
        /// The call order sets the default layout. Entry items come first, then the App group
        /// (activity view and quick connect), then the Navigation group (search, lock,
        /// notifications, right toggle). Flexible spaces separate the groups.
        /// </summary>
        private void AddAllToolbarItems()
        {
            AddRDMToolbarItems();
            AddNavigationToggleLeftToolbarItem();
            AddEditToolbarItems();
            AddFindQuicklyToolbarItem();
            AddEntryToolbarItem();
            AddAppToolbarItems();
            AddSearchToolbarItem();
            AddLockToolbarItems();
            AddNavigationToggleRightToolbarItem();
        }

        #region Event Handlers
        private void HandleNeedsUpdate()
        {
            // Update state of controls in the toolbar
            UIManager.MainMenuManager.SetControlStates();
        }

        void UpdateNotificationBar(IUserNotification notif)
        {
            // Only the notification's Message text reaches the activity view.
            _activityView?.PostMessage(new IDEActivityMessage(notif.Message));
        }
        #endregion
	}
}
