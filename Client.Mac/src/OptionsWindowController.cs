/*
 * Builds and runs the preferences window, in which each toolbar button shows one page of settings.
 * AwakeFromNib fills an ordered list of page controllers, some grouping sub-pages, sizes the
 * window to the widest page and builds a toolbar whose item identifiers are the page titles. A
 * click on a toolbar item goes through ToolbarDelegateCustom's Change event to
 * VerifyChangeTheCurrent, which asks whether to keep unsaved edits on the current page before
 * swapping views. The nameId field holds the title of the page on screen, shared by the switch and
 * close paths. On close, every page's OnClose runs, the main form is refreshed and the options are
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Window class tied to the nib by its registered name; both native construction paths run the
    /// same Initialize hook.
    /// </summary>
    [Register("OptionsWindow")]
    public class OptionsWindow : Client.BaseWindow
    {
        public OptionsWindow(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public OptionsWindow(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
    }

    /// <summary>
    /// Only the constructor taking an index snapshots the restart options, so RestartRequired
    /// depends on the window being created through it.
    /// </summary>
    [Register("OptionsWindowController")]
    public class OptionsWindowController : Client.BaseWindowController, IOptionForm
    {
        #region Fields

        private Client.Controls.RDMBaseView _containerView;

        /// <summary>
        /// Title of the page on screen, and also its toolbar identifier; it stays on the old title
        /// while a switch is being confirmed, so the old selection can be restored.
        /// </summary>
        private string nameId;
        private NSToolbar _toolbar;
        private  ToolbarDelegateCustom _toolbarDelegate;
        /// <summary>
        /// Largest view width over all pages, computed once by SetMaxWidth; every resize uses it as
        /// the window width.
        /// </summary>
        private nfloat _windowMaxWidth;
        /// <summary>
        /// Snapshot of RestartOptions.Current taken at construction, compared later to tell if a
        /// restart-affecting option changed.
        /// </summary>
        private RestartOptions _restartOptions;
        /// <summary>
        /// Order here is the toolbar order, and titles must be unique because lookups by title use
        /// Single.
        /// </summary>
        private readonly List<BasePreferencesViewController> preferencesViewControllers = new List<BasePreferencesViewController>();

        #endregion

        #region Constructors

        public OptionsWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OptionsWindowController(NSCoder coder) : base(coder)
        {
        }

        public OptionsWindowController(int index) : base("OptionsWindowController")
        {
            // Taken before any page can change options, so the snapshot reflects the state the
            // window opened with.
            this.RestartOptions = RestartOptions.Current;

        }

        #endregion

        #region Properties

        [Outlet]
        private Client.Controls.RDMBaseView containerView
        {
            get => this._containerView;
            set => this._containerView = value;
        }

        /// <summary>
        /// Disposes the container view and clears the field so a later call finds null and does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.containerView != null)
            {
                this.containerView.Dispose();
                this.containerView = null;
            }
        }

        /// <summary>
        /// Compares string forms rather than the objects, so two separately built option sets with
        /// the same values count as equal.
        /// </summary>
        public bool RestartRequired => this.RestartOptions.ToString() != RestartOptions.Current.ToString();

        public new OptionsWindow Window => (OptionsWindow)base.Window;

        public Client.BaseWindowController ToForm() => this;

        protected RestartOptions RestartOptions { get => _restartOptions; set => _restartOptions = value; }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            // The delegate is set first so close and key-window events reach this controller.
            Window.Delegate = new Delegate(this);

            // Each group shows a system symbol on Big Sur and later, and a bundled image on older
            // systems.
            preferencesViewControllers.Add(
                new PagedPreferencesViewController(Properties.UIResources.gbGeneral,
                    Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSBigSur
                        ? Client.BigSurHelper.GetSystemSymbol("GeneralSymbolName", null)
                        : (NSImage)ImageResources.PreferencesGeneralSettingsLarge,
                    new BasePreferencesViewController[]
                {
                    new  GeneralGeneralPreferencesViewController(),
                    new ApplicationStartGeneralPreferencesViewController(),
                    new ApplicationCloseGeneralPreferencesViewController(),
                    new NotificationGeneralPreferencesViewController(),
                    new ProxyGeneralPreferencesViewController(),
                    new QuickConnectGeneralPreferencesViewController(),
                    new CustomVariablesGeneralPreferencesViewController(),
                }));

            preferencesViewControllers.Add(
                new PagedPreferencesViewController(Properties.UIResources.gbUserInterface,
                    Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSBigSur
                        ? Client.BigSurHelper.GetSystemSymbol("UserInterfaceSymbolName", null)
                        : (NSImage)ImageResources.PreferencesUserInterfaceLarge,
                    new BasePreferencesViewController[]
                {
                    new UserInterfaceUserInterfacePreferencesViewController(),
                    new ContextMenuUserInterfacePreferencesViewController(),
                    new ClipboardUserInterfacePreferencesViewController(),
                    new DashboardUserInterfacePreferencesViewController(),
                    new FavoritesUserInterfacePreferencesViewController(),
                    new KeyboardUserInterfacePreferencesViewController(),
                    new TrayiconUserInterfacePreferencesViewController(),
                    new FilterUserInterfacePreferencesViewController(),
                    new ShortcutUserInterfacePreferencesViewController(),
                    new TabBarUserInterfacePreferencesViewController(),
                    new TitleBarUserInterfacePreferencesViewController(),
                    new TreeViewUserInterfacePreferencesViewController(),

                }));

            preferencesViewControllers.Add(
                new PagedPreferencesViewController(Properties.UIResources.gbTypes,
                    Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSBigSur
                        ? Client.BigSurHelper.GetSystemSymbol("TypesSymbolName", null)
                        : (NSImage)ImageResources.PreferencesRootLarge,
                    new BasePreferencesViewController[]
                {
                    new SessionTypeSessionTypePreferencesViewController(),
                    new ScreenConnectSessionTypePreferencesViewController(),
                    new CredentialsSessionTypePreferencesViewController(),
                    new RDPSessionTypePreferencesViewController(),
                    new SyntaxHighLightingTerminalTypePreferenceViewController(),
                    new TerminalSessionTypePreferencesViewController(),
                    new VPNPreferencesViewController(),
                    new WaykSessionTypePreferencesViewController(),
                    new OtherSessionTypePreferencesViewController()
                }));


            // Single pages are added directly; grouped ones are wrapped in
            // PagedPreferencesViewController.
            preferencesViewControllers.Add(new BrowserExtensionsPreferencesViewController());

            preferencesViewControllers.Add(new SecurityPreferencesViewController());


            preferencesViewControllers.Add(
                new PagedPreferencesViewController(Properties.UIResources.gbTools,
                    Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSBigSur
                        ? Client.BigSurHelper.GetSystemSymbol("ToolsSymbolName", null)
                        : (NSImage)ImageResources.PreferencesToolboxLarge,
                    new BasePreferencesViewController[]
                {
                    new ToolsToolsPreferencesViewController(),
                    new RemoteManagementToolsPreferencesViewController(),
                    
                }));

            preferencesViewControllers.Add(new DaldevelAccountPreferencesViewController());
            
            preferencesViewControllers.Add(new AdvancedPreferencesViewController());

            // Must run before InitToolbar, since InitToolbar shows the first page and the resize
            // reads _windowMaxWidth.
            SetMaxWidth();

            InitToolbar();

            // The base runs last, after the toolbar and delegate are in place.
            base.AwakeFromNib();
        }

        /// <summary>
        /// Returns a frame whose top edge stays where it is, reducing the height by the given
        /// amount and centring the fixed width on the old frame. For example, with frame x 100, y
        /// 100, width 800, height 600, a max width of 700 and height 200, the result is x 150, y
        /// 300, width 700, height 400, so the top stays at 700.
        /// </summary>
        private CGRect GetNewSize(nfloat height)
        {
            nfloat newSheetWidth = _windowMaxWidth;
            nfloat newSheetHeight = Window.Frame.Height - height ;

            nfloat newSheetXOrigin = Window.Frame.X +
                                     ((Window.Frame.Width - newSheetWidth) / 2);

            nfloat newSheetYOrigin = Window.Frame.Y + (Window.Frame.Height - newSheetHeight) ;


            return new CGRect(newSheetXOrigin, newSheetYOrigin, newSheetWidth, newSheetHeight);
        }

        /// <summary>
        /// Reading each View loads it, so all page views exist once this returns; the field only
        /// grows, starting from zero.
        /// </summary>
        private void SetMaxWidth()
        {
            foreach (var preferencesViewController in preferencesViewControllers)
            {
                var viewWidth = preferencesViewController.View.Frame.Width;
                if (_windowMaxWidth < viewWidth)
                {
                    _windowMaxWidth = viewWidth;
                }
            }
        }

        /// <summary>
        /// Returns true when the page named by nameId has no pending edits or the user applied or
        /// reverted them with success. Returns false on Cancel or when the chosen apply or revert
        /// reports failure, which vetoes the switch or the close.
        /// </summary>
        private bool ConfirmSaveChangesIfNeeded()
        {
            var optionForm = preferencesViewControllers.Single(x => x.Title == this.nameId);
            if (optionForm.HasChanges)
            {
                var result = DialogHelper.RunAlert(NSAlertStyle.Warning,
                    string.Format(Properties.UIResources.OptionWindow_ClosingAlert_Message, this.nameId),
                    Properties.UIResources.label_Yes, Properties.UIResources.label_No, Properties.UIResources.msg_Cancel);

                Func<bool> action = null;

                // OK means apply and None means revert; Cancel leaves action unset, and the
                // short-circuit below returns false before it is called.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    action = optionForm.ApplyChanges;
                }
                else if (result == System.Windows.Forms.DialogResult.None)
                {
                    action = optionForm.RevertChanges;
                }

                if (result == System.Windows.Forms.DialogResult.Cancel || action() == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs when a toolbar item is clicked and once at start-up; the toolbar has already moved
        /// to the new item, while nameId still names the old page.
        /// </summary>
        private void VerifyChangeTheCurrent()
        {
            if (!this.ConfirmSaveChangesIfNeeded())
            {
                // The switch was refused, so the toolbar selection goes back to the page that is
                // still shown.
                this._toolbar.SelectedItemIdentifier = this.nameId;
            }
            else
            {
                var newOptionForm = preferencesViewControllers.Single(x => x.Title == this._toolbar.SelectedItemIdentifier);

                this.Window.Title = newOptionForm.Title;
                this.SelectTabByIndex(newOptionForm);
                // Updated last, so both the resize and the title change happen while nameId still
                // names the old page.
                this.nameId = this._toolbar.SelectedItemIdentifier;
            }
        }

        /// <summary>
        /// Builds the toolbar with the first page selected, then shows that page through the same
        /// path as a click.
        /// </summary>
        private void InitToolbar()
        {
            _toolbarDelegate = new ToolbarDelegateCustom(preferencesViewControllers);
            _toolbarDelegate.Change += () => this.VerifyChangeTheCurrent();
            _toolbar = new NSToolbar("SettingsToolbar")
            {
                AllowsUserCustomization = false,
                Delegate = _toolbarDelegate,
                SelectedItemIdentifier = preferencesViewControllers.First().Title
            };
            
            // With nameId equal to the selection, the first VerifyChangeTheCurrent checks the
            // first page for edits and then shows it.
            nameId = _toolbar.SelectedItemIdentifier;
            Window.Toolbar = _toolbar;

            VerifyChangeTheCurrent();
        }

        /// <summary>
        /// Called when the window is closing; it does nothing while the window is locked or the
        /// application is shutting down.
        /// </summary>
        private void ApplySettings()
        {
            if (Window.Locked)
            {
                return;
            }

            if (!ActionManager.IsClosing)
            {
                // Every page gets OnClose, not only the visible one, before the main form reads
                // the new options.
                this.preferencesViewControllers.ForEach(x => x.OnClose());

                GlobalManager.MainForm.ReinitializeWindow();
                GlobalManager.MainForm.UpdateDataSourceAndRepositoryLocation();
                GlobalManager.MainForm.UpdateNavigationTabLocation();
                GlobalManager.MainForm.SetToolbarItemsVisibility();
                ((IConnectionSource)GlobalManager.MainForm).RefreshView(true);
                

                // Saving comes after the main form has been updated with the new options.
                OptionManager.SaveOptions(false);
                
            }
        }

        /// <summary>
        /// Swaps the container's view for the page's view and resizes the window by the difference
        /// between the container height and the page height. For example, with a container 500 high
        /// and a page 300 high, the height is 200, so a window 600 high becomes 400 and the
        /// container fits the page.
        /// </summary>
        private void SelectTabByIndex(BasePreferencesViewController viewController)
        {
            // Measured before the pop, while the container still has its current size.
            var height = this.containerView.Frame.Height - viewController.View.Frame.Height;
            this.containerView.PopChildView(Client.Controls.RDMChildViewAnimationEffect.None,
                () =>
                {
                    // The resize runs in the pop callback, after the old view is gone and before
                    // the new one is pushed.
                    this.Window.SetFrame(GetNewSize(height), true, true);
                    viewController.WillAppear();
                    this.containerView.PushChildView(viewController.View, Client.Controls.RDMChildViewAnimationEffect.None, () => { });
                });
        }
        #endregion
        /// <summary>
        /// Forwards window events to the controller: the close check may veto, the close applies
        /// settings, and becoming key lets every page refresh.
        /// </summary>
        private class Delegate : NSWindowDelegate
        {
            private readonly OptionsWindowController _controller;
            public Delegate(OptionsWindowController controller)
            {
                _controller = controller;
            }
            /// <summary>
            /// Returning false keeps the window open, for example when the user picks Cancel in the
            /// unsaved-changes alert.
            /// </summary>
            public override bool WindowShouldClose(NSObject sender)
            {
                return _controller.ConfirmSaveChangesIfNeeded();
            }

            public override void WillClose(NSNotification notification)
            {
                _controller.ApplySettings();
            }

            public override void DidBecomeKey(NSNotification notification)
            {
                
                _controller.preferencesViewControllers.ForEach(x => x.UpdateWhenWindowIsKey());
            }
        }
        /// <summary>
        /// Supplies toolbar items built from the page list; every item is allowed, default and
        /// selectable, and each is identified by its page title.
        /// </summary>
        private class ToolbarDelegateCustom : NSToolbarDelegate
        {
            private readonly IEnumerable<BasePreferencesViewController> _viewControllers;

            internal event Action Change;

            /// <summary>
            /// Cache of items already built, so a repeated request for an identifier returns the
            /// same item and it does not subscribe to Activated a second time.
            /// </summary>
            private readonly List<NSToolbarItem> _items = new List<NSToolbarItem>();


            public ToolbarDelegateCustom(IEnumerable<BasePreferencesViewController> viewControllers)
            {
                this._viewControllers = viewControllers;
            }

            /// <summary>
            /// Rebuilt from the page list on each call, so it follows that list's order.
            /// </summary>
            private string[] toolbarIdentifiersList => this._viewControllers.Select(x=>x.Title).ToArray();

            public override string[] AllowedItemIdentifiers(NSToolbar toolbar)
            {
                return toolbarIdentifiersList;
            }

            public override string[] DefaultItemIdentifiers(NSToolbar toolbar)
            {
                return toolbarIdentifiersList;
            }

            public override void DidRemoveItem(NSNotification notification)
            {
                Debug.WriteLine($"{nameof(DidRemoveItem)}: {notification.Name}");
            }

            public override string[] SelectableItemIdentifiers(NSToolbar toolbar)
            {
                return toolbarIdentifiersList;
            }

            public override void WillAddItem(NSNotification notification)
            {
                Debug.WriteLine($"{nameof(WillAddItem)}: {notification.Name}");
            }

            /// <summary>
            /// Finds the page whose title matches the identifier, uses its icon and title, and
            /// wires the click to raise Change.
            /// </summary>
            public override NSToolbarItem WillInsertItem(NSToolbar toolbar, string itemIdentifier, bool willBeInserted)
            {
                var item = _items.FirstOrDefault(x => x.Identifier == itemIdentifier);

                if (item == null)
                {
                    var newOptionForm = _viewControllers.Single(x => x.Title == itemIdentifier);

                    item = new NSToolbarItem(newOptionForm.Title)
                    {
                        Image = newOptionForm.Icon,
                        Label = newOptionForm.Title
                    };

                    item.Activated += (sender, e) =>
                    {
                        // Change is null-checked, so an item clicked before anyone subscribes does
                        // nothing.
                        this.Change?.Invoke();
                    };
                   

                    _items.Add(item);
                }

                return item;
            }
            
        }
    }
}
