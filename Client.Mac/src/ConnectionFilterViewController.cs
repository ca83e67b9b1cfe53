/*
 * Runs the search field that filters the main form's connection list. Typing restarts a debounce
 * timer. When it fires, SyncFiltering runs on the UI thread. If the Enter-only option is set,
 * typing is ignored and Enter filters at once. SyncFiltering copies the trimmed text to the main
 * form and applies the filter. It can restore the earlier selection when the filter is cleared. It
 * then shows or closes a popover of results, depending on whether the navigation pane is hidden.
 * While that popover is shown, Up and Down arrow keys move the selection in the results tree.
 * Initialize wires the timer and popover, and LoadView builds the field, its menu and its
 * container view.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using ObjCRuntime;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionFilterViewController")]
    public class ConnectionFilterViewController : BaseViewController
    {
        readonly FilterMenuManager filterMenuManager = new FilterMenuManager();

        readonly NSSearchField searchField = new NSSearchField(new CGRect(0, 0, 200, 22));

        readonly NSPopover popover = new NSPopover();

        readonly NavigationSearchResultViewController searchResultViewController = new NavigationSearchResultViewController();

        /// <summary>
        /// Starts at 300 ms. Each keystroke resets it to the configured filter interval, but never
        /// to less than 300 ms.
        /// </summary>
        readonly Timer searchDelayTimer = new Timer(300);

        bool popoverCanBecomeFirstResponder;

        public ConnectionFilterViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionFilterViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionFilterViewController()
        {
        }

        public NSTextFieldBezelStyle BezelStyle
        {
            get
            {
                return searchField.BezelStyle;
            }
            set
            {
                searchField.BezelStyle = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return searchField.Enabled;
            }
            set
            {
                searchField.Enabled = value;
            }
        }

        public string Filter
        {
            get
            {
                // Returns trimmed text, so a field holding only spaces counts as empty in
                // SyncFiltering.
                return searchField.StringValue.Trim();
            }
            set
            {
                // Compares against the raw, untrimmed text, so setting a trimmed copy of padded
                // text still overwrites the field.
                if (searchField.StringValue == value)
                {
                    return;
                }
                searchField.StringValue = value;
            }
        }

        public NSFocusRingType FocusRingType
        {
            get
            {
                return searchField.FocusRingType;
            }
            set
            {
                searchField.FocusRingType = value;
            }
        }

        /// <summary>
        /// Stays true only while an arrow key moves the selection in the results tree, then goes
        /// back to false.
        /// </summary>
        public bool PopoverCanBecomeFirstResponder { get => popoverCanBecomeFirstResponder; private set => popoverCanBecomeFirstResponder = value; }

        public NavigationSearchResultViewController SearchResultViewController => searchResultViewController;

        [Export("controlTextDidBeginEditing:")]
        public void ControlTextDidBeginEditing(NSNotification notification)
        {
        }

        [Export("controlTextDidChange:")]
        public void ControlTextDidChange(NSNotification notification)
        {
            if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
            {
                return;
            }
            // Stopping before Start restarts the countdown, so a burst of keystrokes leads to one
            // filter pass after the pause. For example, a FilterInterval of 150 gives 300 ms, and
            // 800 gives 800 ms.
            searchDelayTimer.Stop();
            searchDelayTimer.Interval = OptionManager.Options.FilterInterval > 300 ? OptionManager.Options.FilterInterval : 300;
            searchDelayTimer.Start();
        }

        [Export("controlTextDidEndEditing:")]
        public void ControlTextDidEndEditing(NSNotification notification)
        {
        }

        /// <summary>
        /// Returning true tells the field the key was handled. Returning false leaves it to the
        /// field's default handling, which happens to Enter when the Enter-only option is off and
        /// to arrow keys when no popover is shown.
        /// </summary>
        [Export("control:textView:doCommandBySelector:")]
        public bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
        {
            if (commandSelector.Name == "insertNewline:")
            {
                if (OptionManager.Options.FilterTreeListOnlyOnEnterKeySearchOption)
                {
                    SyncFiltering();
                    return true;
                }
            }

            if (commandSelector.Name == "moveDown:")
            {
                if (popover.Shown)
                {
                    PopoverCanBecomeFirstResponder = true;
                    SearchResultViewController.ConnectionTreeViewController.SelectNext(true, View.Window);
                    PopoverCanBecomeFirstResponder = false;
                    return true;
                }
            }

            if (commandSelector.Name == "moveUp:")
            {
                if (popover.Shown)
                {
                    PopoverCanBecomeFirstResponder = true;
                    SearchResultViewController.ConnectionTreeViewController.SelectPrevious(true, View.Window);
                    PopoverCanBecomeFirstResponder = false;
                    return true;
                }
            }
            return false;
        }

        public void Focus()
        {
            if (searchField != null)
            {
                searchField.Window?.MakeFirstResponder(searchField);
            }
        }

        public void FocusFilter()
        {
        }

        public override void LoadView()
        {
            searchField.AutoresizingMask = ObjectHelper.NSViewResizingMaskFill;
            searchField.Cell.PlaceholderString = UIResources.gbSearch;
            searchField.WeakDelegate = this;

            var menu = new NSMenu("Search Menu");

            // Tags 1000 to 1002 are values the search field cell treats specially when it builds
            // its menu from this template. The filter manager's items are appended after them.
            var item = new NSMenuItem("Recent Searches") { Tag = 1002 };
            menu.AddItem(item);

            item = NSMenuItem.SeparatorItem;
            item.Tag = 1000;
            menu.AddItem(item);

            item = new NSMenuItem("Clear Search");
            item.Tag = 1000;
            menu.AddItem(item);

            item = new NSMenuItem("No Recent Searches");
            item.Tag = 1001;
            menu.AddItem(item);

            item = NSMenuItem.SeparatorItem;
            item.Tag = 1000;
            menu.AddItem(item);

            filterMenuManager.Menus.Cast<ToolStripMenuItem>().ForEach(menu.AddItem);

            searchField.Cell.SearchMenuTemplate = menu;

            var view = new BaseView(searchField.Frame);
            // On Big Sur and later, a rounded box is placed behind the field. It is added first,
            // so the field draws on top. For the 200×22 field, its rect is (1, 2, 198, 19).
            if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
            {
               var box = new NSBox(new CGRect(searchField.Frame.X + 1, searchField.Frame.Y + 2, searchField.Frame.Width - 2, searchField.Frame.Height - 3))
                {
                    TitlePosition = NSTitlePosition.NoTitle,
                    BorderType = NSBorderType.LineBorder,
                    BoxType = NSBoxType.NSBoxCustom,
                    FillColor = NSColor.TextBackground,
                    BorderColor = NSColor.TextBackground,
                    AutoresizingMask = ObjectHelper.NSViewResizingMaskFill,
                    CornerRadius = 4
                };
                view.AddSubview(box);
            }
            view.AddSubview(searchField);
            View = view;
        }

        public void SetSize(CGSize size)
        {
            View.SetFrameSize(size);
            // The field is resized along with the container so both keep the same size.
            searchField.Frame = new CGRect(CGPoint.Empty, size);
        }

        protected override void Initialize()
        {
            filterMenuManager.Initialize();

            // System.Timers.Timer raises Elapsed on a pool thread, so SyncFiltering is marshalled
            // to the UI thread. Stopping first means one pause leads to one filter run.
            searchDelayTimer.Elapsed += (_, __) =>
            {
                searchDelayTimer.Stop();
                Kernel.UIService.Invoke(SyncFiltering);
            };

            popover.Animates = false;
            popover.Behavior = NSPopoverBehavior.Transient;
            popover.ContentViewController = SearchResultViewController;

            base.Initialize();
        }

        void SyncFiltering()
        {
            // Nothing is filtered until the main form exists, so keystrokes made earlier are
            // dropped.
            if (!UIManager.MainFormCreated)
            {
                return;
            }

            if (UIManager.FrmMain.Filter != Filter)
            {
                UIManager.FrmMain.Filter = Filter;
            }

            // The selection is captured before ApplyFilter changes the list. Clearing the filter
            // can then reselect it when KeepSelectionOnClearFilter is set.
            var csource = UIManager.FrmMain.CurrentConnectionWithGroup;

            UIManager.FrmMain.ApplyFilter();

            if (string.IsNullOrWhiteSpace(Filter))
            {
                if (OptionManager.Options.KeepSelectionOnClearFilter)
                {
                    UIManager.FrmMain.SelectConnection(csource);
                }
            }
            FilterManager.IsFiltering = false;

            // With the navigation pane hidden, results appear in a popover anchored to a 1-point
            // strip along the view's MinY edge. It shows only for a non-empty filter.
            if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
            {
                if (!popover.Shown)
                {
                    if (!string.IsNullOrEmpty(Filter))
                    {
                        popover.Show(new CGRect(0, 0, View.Frame.Width, 1), View, NSRectEdge.MinYEdge);
                    }
                }
            }
            
            // The popover closes when the pane is visible again or the filter becomes empty,
            // including text made only of spaces.
            if (!DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden || string.IsNullOrEmpty(Filter))
            {
                if (popover.Shown)
                {
                    popover.Close();
                }
            }
        }
    }
}
