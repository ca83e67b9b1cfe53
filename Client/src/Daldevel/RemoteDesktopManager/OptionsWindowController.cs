/*
 * Runs the preferences window: a toolbar switches between section controllers, and the chosen
 * section's view is shown in a container view. AwakeFromNib installs a window delegate, builds the
 * ordered section list, records the widest view, and creates the toolbar. Each section's title is
 * its toolbar item identifier. Clicking an item calls ToolbarChanged, which first lets the user
 * save or revert the section being left. It then swaps the new view in and resizes the window.
 * Closing the window goes through the same save prompt, then refreshes the main form and saves
 * options. AdvancedPreferencesView is a view class registered for use from a nib.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.MMTabBar;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.Business;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Exposes the class to the Objective-C runtime under this name so the nib can instantiate it.
    /// </summary>
    [Register("OptionsWindowController")]
    public class OptionsWindowController : BaseWindowController,IOptionForm
    {
        #region Properties

        [Outlet]
        private Client.Controls.RDMBaseView containerView { get; set; }

        /// <summary>
        /// Disposes the outlet-bound container view and clears the reference, so a second call does
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.containerView != null)
			{
				containerView.Dispose();
				containerView = null;
			}
        }

        /// <summary>
        /// True when the string form of the restart-relevant options differs from the snapshot
        /// taken when the window was created.
        /// </summary>
        public bool RestartRequired { get { return RestartOptions.ToString() != RestartOptions.Current.ToString(); } }

        /// <summary>
        /// Ordered section list. Its order is the toolbar order and the first entry is shown
        /// initially. Titles are looked up with Single, so they must be unique.
        /// </summary>
        private readonly List<BasePreferencesViewController> _items = new List<BasePreferencesViewController>();
        /// <summary>
        /// Casts the base window, so the nib's window must be an OptionsWindow.
        /// </summary>
        public new OptionsWindow Window { get { return (OptionsWindow)base.Window; } }

        protected RestartOptions RestartOptions { get; set; }
       

		#endregion

		#region Inherited Methods
		
        #endregion
		
        #region Constructors
		
        /// <summary>
        /// Runtime constructors for a native handle or nib decoding; neither sets RestartOptions.
        /// </summary>
        public OptionsWindowController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OptionsWindowController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the window from the OptionsWindow nib and snapshots the current restart options
        /// for RestartRequired.
        /// </summary>
        public OptionsWindowController(int index) : base(Resources.OptionsWindow)
        {
            this.RestartOptions = RestartOptions.Current;
        }
        #endregion

        #region NSWindowDelegate

        /// <summary>
        /// Routes window events back to the controller's private members.
        /// </summary>
        class OptionsWindowDelegate : NSWindowDelegate
        {
            readonly OptionsWindowController _controller;

            public OptionsWindowDelegate(OptionsWindowController controller)
            {
                _controller = controller;
            }

            /// <summary>
            /// Returning false keeps the window open when the user cancels or when applying or
            /// reverting the section fails.
            /// </summary>
            public override bool WindowShouldClose(NSObject sender)
            {
                return _controller.AskForSave();
            }

            public override void WillClose(NSNotification notification)
            {
                _controller.WindowClosingAction();
            }

            /// <summary>
            /// Lets every section refresh itself each time the window becomes key again.
            /// </summary>
            public override void DidBecomeKey(NSNotification notification)
            {
                _controller._items.ForEach(i => i.UpdateWhenWindowIsKey());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: _maxwidth must be set before InitializeToolbar, because it immediately
        /// calls ToolbarChanged, which sizes the window from _maxwidth.
        /// </summary>
        public override void AwakeFromNib()
        {
            Window.Delegate = new OptionsWindowDelegate(this);
            // Each paged section gets a title, an icon and its sub-pages. On Big Sur or later the
            // icon is a system symbol; otherwise it is a bundled image.
            _items.Add(new PagedPreferencesViewController(Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral, SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur ? BigSurHelper.GetSystemSymbol("gearshape") : (NSImage)ImageResources.PreferencesGeneralSettingsLarge, new GeneralGeneralPreferencesViewController(), new ApplicationStartGeneralPreferencesViewController(), new ApplicationCloseGeneralPreferencesViewController(), new NotificationGeneralPreferencesViewController(), new ProxyGeneralPreferencesViewController(), new QuickConnectGeneralPreferencesViewController(), new CustomVariablesGeneralPreferencesViewController()));
            _items.Add(new PagedPreferencesViewController(Daldevel.RemoteDesktopManager.Properties.UIResources.gbUserInterface, SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur ? BigSurHelper.GetSystemSymbol("macwindow") : (NSImage)ImageResources.PreferencesUserInterfaceLarge, new UserInterfaceUserInterfacePreferencesViewController(), new ContextMenuUserInterfacePreferencesViewController(), new ClipboardUserInterfacePreferencesViewController(), new DashboardUserInterfacePreferencesViewController(), new FavoritesUserInterfacePreferencesViewController(), new KeyboardUserInterfacePreferencesViewController(), new TrayiconUserInterfacePreferencesViewController(), new FilterUserInterfacePreferencesViewController(), new ShortcutUserInterfacePreferencesViewController(), new TabBarUserInterfacePreferencesViewController(), new TitleBarUserInterfacePreferencesViewController(), new TreeViewUserInterfacePreferencesViewController()));
            _items.Add(new PagedPreferencesViewController(Daldevel.RemoteDesktopManager.Properties.UIResources.gbTypes, SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur ? BigSurHelper.GetSystemSymbol("gamecontroller") : (NSImage)ImageResources.PreferencesRootLarge, new SessionTypeSessionTypePreferencesViewController(), new ScreenConnectSessionTypePreferencesViewController(), new CredentialsSessionTypePreferencesViewController(), new RDPSessionTypePreferencesViewController(),  new SyntaxHighLightingTerminalTypePreferenceViewController(), new TerminalSessionTypePreferencesViewController(), new VPNPreferencesViewController(), new WaykSessionTypePreferencesViewController(), new OtherSessionTypePreferencesViewController()));
            _items.Add(new BrowserExtensionsPreferencesViewController());
            _items.Add(new SecurityPreferencesViewController());
            _items.Add(new PagedPreferencesViewController(Daldevel.RemoteDesktopManager.Properties.UIResources.gbTools, SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur ? BigSurHelper.GetSystemSymbol("wrench.and.screwdriver") : (NSImage)ImageResources.PreferencesToolboxLarge, new ToolsToolsPreferencesViewController(), new RemoteManagementToolsPreferencesViewController()));
            _items.Add(new DaldevelAccountPreferencesViewController());
            _items.Add(new AdvancedPreferencesViewController());
            SetControllerWidth();
            InitializeToolbar();

            base.AwakeFromNib();
        }

        /// <summary>
        /// Keeps the window's top edge fixed and centers it horizontally at the shared width.
        /// Example: window at X=100, Y=200, 600×500, _maxwidth 700, newHeight 100 gives height 400,
        /// x = 100 + (600−700)/2 = 50, y = 200 + (500−400) = 300, so the top stays at 700.
        /// </summary>
        private CGRect TranslateFrame(nfloat newHeight)
        {
            var curWidth = _maxwidth;
            var curHeight = Window.Frame.Height - newHeight;
            var xPos = Window.Frame.X + (Window.Frame.Width - curWidth) / 2;
            var yPos = Window.Frame.Y + (Window.Frame.Height - curHeight);
            return new CGRect(xPos, yPos, curWidth, curHeight); 
        }
        
        /// <summary>
        /// Shared width for every section. It starts at 0 and is raised once by SetControllerWidth
        /// to the widest section view.
        /// </summary>
        private nfloat _maxwidth = 0;
        
        /// <summary>
        /// Set max width for the toolbar options.
        /// </summary>
        private void SetControllerWidth()
        {
            foreach (var i in _items)
            {
                if(_maxwidth < i.View.Frame.Width)
                    _maxwidth = i.View.Frame.Width;
            }
        }

        /// <summary>
        /// Looks up the section currently shown via _previousTitle. Only if it has changes is the
        /// user asked. OK applies, None reverts, and Cancel or a false result from apply or revert
        /// returns false.
        /// </summary>
        private bool AskForSave()
        {
            var currentController = _items.SingleOrDefault(i => i.Title == _previousTitle);
            if (currentController != null && currentController.HasChanges)
            {
                //There are changes in the current section, ask user if he want to save.
                var dr = DialogHelper.RunAlert(NSAlertStyle.Warning, string.Format(UIResources.SaveChangesQuestion, _previousTitle), UIResources.WarningAboutSaveChanges, UIResources.Save, UIResources.DontSave);

                Func<bool> delFunc = null;
                //Save
                if (dr == DialogResult.OK)
                    delFunc = currentController.ApplyChanges;

                //Don't Save
                else if (dr == DialogResult.None)
                    delFunc = currentController.RevertChanges;

                if (dr == DialogResult.Cancel || delFunc.Invoke() == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// When the user refuses to leave, the toolbar selection is put back on the previous
        /// section. Otherwise the new section is shown and becomes the new _previousTitle.
        /// </summary>
        void ToolbarChanged()
        {
            if (!AskForSave())
            {
                toolbar.SelectedItemIdentifier = _previousTitle;
                return; 
            }

            // Single throws unless exactly one section has the selected identifier.
            var controller = _items.Single(i => i.Title == toolbar.SelectedItemIdentifier);
            Window.Title = controller.Title;
            ChangeControllerEx(controller);
            _previousTitle = toolbar.SelectedItemIdentifier;
        }

        NSToolbar toolbar = null;
        OptionsToolbarDelegate controllerEx = null;
        /// <summary>
        /// _previousTitle is set to the first section before calling ToolbarChanged. AskForSave
        /// then inspects that section, and ToolbarChanged shows it.
        /// </summary>
        void InitializeToolbar()
        {
            controllerEx = new OptionsToolbarDelegate(_items);
            controllerEx.ToolbarChangedEvent += ToolbarChanged;
            toolbar = new NSToolbar("OptionTool")
            {
                AllowsUserCustomization = false,
                Delegate = controllerEx,
                SelectedItemIdentifier = _items.First().Title
            };

            _previousTitle = toolbar.SelectedItemIdentifier;
            Window.Toolbar = toolbar;

            ToolbarChanged();
        }

        /// <summary>
        /// Does nothing while the window is locked or while the application itself is closing.
        /// Otherwise it notifies each section, then refreshes the main form's window, locations,
        /// toolbar and connection view.
        /// </summary>
        void WindowClosingAction()
        {
            if (Window.Locked) { return; }

            if (ActionManager.IsClosing == false)
            {
                _items.ForEach(i => i.OnClose());

                UIManager.FrmMain.ReinitializeWindow();
                UIManager.FrmMain.UpdateDataSourceAndRepositoryLocation();
                UIManager.FrmMain.UpdateNavigationTabLocation();
                UIManager.FrmMain.SetToolbarItemsVisibility();
                ((IConnectionSource)UIManager.FrmMain).RefreshView(true);

                //Save here, we don't want to ask a second time user if he know that he will need to restart.
                OptionManager.SaveOptions(false);
            }
        }

        /// <summary>
        /// sizeDiff is measured before the old view is popped. Example: a 400-high container and a
        /// 300-high new view give 100, so the window shrinks by 100. In the pop callback the window
        /// is resized with animation, the controller gets WillAppear, and then its view is pushed.
        /// </summary>
        void ChangeControllerEx(BasePreferencesViewController controller)
        {
            nfloat sizeDiff = containerView.Frame.Height - controller.View.Frame.Height;
            this.containerView.PopChildView(Client.Controls.RDMChildViewAnimationEffect.None, () =>
            {
                this.Window.SetFrame(TranslateFrame(sizeDiff), true, true);
                controller.WillAppear();
                containerView.PushChildView(controller.View);
            });

        }

        /// <summary>
        /// Title, and thus toolbar identifier, of the section currently displayed.
        /// </summary>
        private string _previousTitle;

        /// <summary>
        /// Supplies toolbar items built from the section controllers, using their titles as
        /// identifiers.
        /// </summary>
        class OptionsToolbarDelegate : NSToolbarDelegate
        {
            public event Action ToolbarChangedEvent;
            IEnumerable<BasePreferencesViewController> _itemControllers;
            readonly List<NSToolbarItem> _items = new List<NSToolbarItem>();

            public OptionsToolbarDelegate(IEnumerable<BasePreferencesViewController> itemControllers)
            {
                _itemControllers = itemControllers;
            }

            /// <summary>
            /// Rebuilt on every call from the shared section list. Allowed, default and selectable
            /// identifiers are identical, so every section appears and can be selected.
            /// </summary>
            string[] ControllerTitles { get { return _itemControllers.Select(c => c.Title).ToArray(); } }

            public override string[] AllowedItemIdentifiers(NSToolbar toolbar)
            {
                return ControllerTitles;
            }

            public override string[] DefaultItemIdentifiers(NSToolbar toolbar)
            {
                return ControllerTitles;
            }

            public override void DidRemoveItem(NSNotification notification)
            {
            }

            public override string[] SelectableItemIdentifiers(NSToolbar toolbar)
            {
                return ControllerTitles;
            }

            public override void WillAddItem(NSNotification notification)
            {
            }

            /// <summary>
            /// Reuses an item already created for the identifier. Otherwise it builds one from the
            /// matching section's title and icon and caches it.
            /// </summary>
            public override NSToolbarItem WillInsertItem(NSToolbar toolbar, string itemIdentifier, bool willBeInserted)
            {
                NSToolbarItem item = _items.FirstOrDefault(i => i.Identifier == itemIdentifier);
                if (item == null)
                {
                    var controller = _itemControllers.Single(i => i.Title == itemIdentifier);

                    item = new NSToolbarItem(controller.Title) { Image = controller.Icon, Label = controller.Title };
                    // Activation only raises the event; the handler reads the toolbar's
                    // SelectedItemIdentifier to find the section.
                    item.Activated += (sender, e) => ToolbarChangedEvent?.Invoke();
                    _items.Add(item);
                }

                return item;
            }

        }
        #endregion

    }



    /// <summary>
    /// Nib-registered view with only the runtime constructors.
    /// </summary>
    [Register("AdvancedPreferencesView")]
    public class AdvancedPreferencesView : BaseView
	{
        #region Constructors

        public AdvancedPreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AdvancedPreferencesView(NSCoder coder) : base(coder)
        {
        }

		#endregion

		#region Properties

		#endregion

		#region Inherited Methods

		void ReleaseDesignerOutlets()
		{

        }
        #endregion
    }

}
