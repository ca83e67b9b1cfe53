/*
 * Hosts remote-connection views in a macOS window detached from the main window. Initialize builds
 * a splitable tab container, and WindowDidLoad places it inside an NSSplitView that fills the
 * window's content view. Tab adds, removals, splits and selection are forwarded to that container,
 * while MdiChildren and EmbeddedViews walk every tab container it holds, lazily. A nested window
 * delegate handles close, full-screen and key-window events: it marks the controller closed, stops
 * a modal session started by StartModal, and switches tab-bar visibility. Setting Title raises
 * TitleChanged and copies the text to the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.ObjectModel;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("UndockedContainerWindowController")]
    public class UndockedContainerWindowController : BaseWindowController, IFormConnectionContainer, IUndockedContainer, ISplitableForm , ITabHost
    {
        #region Variables

        private Image _image;
        private bool _isOpenModal = false;
        [NonSerialized]
        private bool _isRecording = false;
        private SplitableTabContainerViewController _splitableTabContainer;
        [NonSerialized]
        private bool _terminated = false;
        private string _title;
        public event EventHandler TitleChanged;
        /// <summary>
        /// Null-propagation gives null when there is no active container or tab; a non-null tab
        /// view that is not an IForm makes the cast throw InvalidCastException.
        /// </summary>
        public override IForm ActiveMdiChild => (IForm)SplitableTabContainer?.ActiveTabContainer?.ActiveTabView;
        public override NSButton ActiveMdiChildButton => SplitableTabContainer?.ActiveTabContainer?.ActiveTabButton;
        public bool CanClose => true;
        public bool Closed { get; private set; }
        public Connection Connection { get; private set; }
        public string CustomTitle { get; set; }
        /// <summary>
        /// Takes the first embedded view found in tab order, or null when no tab carries one.
        /// </summary>
        public IEmbeddedView EmbeddedView => EmbeddedViews.FirstOrDefault();
        /// <summary>
        /// Yields lazily and re-walks the containers on every enumeration; only tab items whose
        /// Identifier is an IEmbeddedContainerView contribute, so other tabs are skipped.
        /// </summary>
        public IEnumerable<IEmbeddedView> EmbeddedViews
        {
            get
            {
                foreach (var tabContainer in SplitableTabContainer.GetAllTabContainers())
                {
                    foreach (var tab in tabContainer.TabBarView.TabView.Items)
                    {
                        if (tab.Identifier is IEmbeddedContainerView embeddedContainer) yield return embeddedContainer.EmbeddedView;
                    }
                }
            }
        }
        public bool FullScreen { get; set; }
        /// <summary>
        /// Reads always give string.Empty and writes are discarded.
        /// </summary>
        public string GroupTab { get => string.Empty; set { } }
        public Image Image
        {
            get { return _image; }
            set
            {
                // Key-value observing notifications use the key "myImage", so only observers bound
                // to that key see the change; the constructors assign _image directly and send no
                // notification.
                WillChangeValue("myImage");
                _image = value;
                DidChangeValue("myImage");
            }
        }
        public bool IsBroadcasting { get; set; } = false;
        public bool IsConnected { get; set; }
        public bool IsProcessing { get; set; }
        /// <summary>
        /// Every tab view of every container is cast to IForm, so a tab view of another type throws
        /// when the enumeration reaches it.
        /// </summary>
        public override IEnumerable<IForm> MdiChildren
        {
            get
            {
                foreach (var tabContainer in SplitableTabContainer.GetAllTabContainers())
                {
                    foreach (var tab in tabContainer.TabViews)
                    {
                        yield return (IForm)tab;
                    }
                }
            }
        }
        public bool ReadOnly { get; set; }
        public bool ShouldResizeToPreferredSizeOnShown { get; set; } = false;
        public SplitableTabContainerViewController SplitableTabContainer => _splitableTabContainer;
        public string StandardTitle { get => Title; set => Title = value; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                TitleChanged?.Invoke(this, EventArgs.Empty);
                UpdateTitle();
            }
        }

        public NSView View => Window.ContentView;
        public new UndockedContainerWindow Window => (UndockedContainerWindow)base.Window;

        /// <summary>
        /// Adds the tab bar height of the first tab container only while that bar is visible. With
        /// HideForSingleTab true and one tab, the offset stays 0; with two tabs and a bar 25 high,
        /// the result is the base height plus 25.
        /// </summary>
        public override CGSize WindowDecorationSize
        {
            get
            {
                nfloat viewTabBarOffset = 0;

                var tabContainer = SplitableTabContainer.GetAllTabContainers().FirstOrDefault();

                if (tabContainer != null && (!tabContainer.TabBarView.HideForSingleTab || tabContainer.TabBarView.TabView.Items.Length > 1))
                {
                    viewTabBarOffset = tabContainer.TabBarView.Frame.Size.Height;
                }

                return new CGSize(base.WindowDecorationSize.Width, base.WindowDecorationSize.Height + viewTabBarOffset);
            }
        }

        #endregion

        #region Constructors
        
        // Called when created from unmanaged code
        public UndockedContainerWindowController(IntPtr handle) : base(handle)
        {
            
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public UndockedContainerWindowController(NSCoder coder) : base(coder)
        {
        
        }

        #endregion

        #region Constructors
		/// <summary>
		/// Loads the "UndockedContainerWindow" nib and starts with the application icon as Image.
		/// </summary>
		public UndockedContainerWindowController() : base("UndockedContainerWindow")
		{
			_image = NSApplication.SharedApplication.ApplicationIconImage.ToImage();
            UpdateUI();
		}

        /// <summary>
        /// Also records the connection being shown and whether it is already connected.
        /// </summary>
        public UndockedContainerWindowController(Connection connection, bool isConnected)
            : base("UndockedContainerWindow")
        {
			_image = NSApplication.SharedApplication.ApplicationIconImage.ToImage();
            Connection = connection;
            IsConnected = isConnected;
            UpdateUI();
        }
        #endregion


        #region Designer Outlets and Actions

        [Outlet]
        NSTitlebarAccessoryViewController taActionsAccessory { get; set; }
        
        [Action("mnuNewWorkspaceClick:")]
        private void mnuNewWorkspaceClick(NSObject sender)
        {
            // Each link in the chain is null-checked, so the click does nothing when the menu
            // item, command or handler is absent.
            Kernel.MainMenuManager.MnuWorkspacesCreate?.Command?.Handler?.Invoke(sender, EventArgs.Empty);
        }

        void ReleaseDesignerOutlets()
        {
            if (taActionsAccessory != null)
            {
                taActionsAccessory.Dispose();
                taActionsAccessory = null;
            }
        }


        /// <summary>
        /// The titlebar accessory is attached only in the Remote Desktop Manager application mode.
        /// The shown handler is subscribed here so the preferred-size resize can run when the
        /// window first appears.
        /// </summary>
        public override void AwakeFromNib()
        {
            if (Kernel.ApplicationService.IsRemoteDesktopManager)
            {
                taActionsAccessory.LayoutAttribute = NSLayoutAttribute.Right;
                Window.AddTitlebarAccessoryViewController(taActionsAccessory);
            }

            OnWindowShown += _undockedContainerWindow_OnWindowShown;
            
            Window.Center();
            
            base.AwakeFromNib();
        }

        #endregion

		#region Methods

		/// <summary>
		/// _splitableTabContainer is only assigned here, and WindowDidLoad and all the forwarding
		/// methods dereference it. The inner tab container resizes with its parent in both
		/// directions.
		/// </summary>
		protected override void Initialize()
        {
            base.Initialize();

            TabContainerViewController mainTabContainer = new TabContainerViewController(false, isRemote: true, canChangeShowTabBar: true);
            mainTabContainer.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            _splitableTabContainer = new SplitableTabContainerViewController(mainTabContainer);
            Window.SplitableTabContainer = _splitableTabContainer;
        }

        #region IUndockedContainer

        
        public void AddTab(BaseViewController view, bool atStart = false)
        {
            _splitableTabContainer.AddNewTab(view, atStart);
        }

        public void Collapse()
        {
        }

        public void Expand()
        {
        }

        /// <summary>
        /// A form that is not an NSViewController is passed on as null.
        /// </summary>
        public override void ActivateMdiChild(IForm form)
        {
            _splitableTabContainer.SelectTab(form as NSViewController);
        }

        private void UpdateTitle()
        {
            Window.Title = Title;
        }

        public bool LoadPlacement(string id)
        {
            return false;
        }

        public void NotifyPinnedClose()
        {
        }

        public BaseWindowController ToForm() => this;

        public void RefreshToolTip(bool force = false)
        {
        }

        public void RemoveTab(BaseViewController view, bool batch = false)
        {
            _splitableTabContainer.RemoveTab(view, batch);
        }

        public void SplitTabView(EmbeddedContainerViewController embeddedView, bool vertically = true)
        {
            _splitableTabContainer.Split(embeddedView, vertically);
        }

        public void SplitTabView(bool vertically = true)
        {
            _splitableTabContainer.SplitActive(vertically);
        }

        /// <summary>
        /// RunModalForWindow blocks until StopModal is called. CloseModal, run from WillClose, ends
        /// the session, and _isOpenModal makes sure StopModal is only called for a session started
        /// here. The modal result is not used.
        /// </summary>
        public void StartModal()
        {
            _isOpenModal = true;
            var result = NSApplication.SharedApplication.RunModalForWindow(Window);
        }

        /// <summary>
        /// Returns at once on repeat calls. The delegate is cleared through Kernel.UIService.Invoke
        /// so that the change happens on the UI thread and window callbacks stop reaching this
        /// controller.
        /// </summary>
        public void Terminate()
        {
            if (_terminated) return;

            Kernel.UIService.Invoke(() =>
            {
                Window.Delegate = null;
            });

            _terminated = true;
        }

        public void Toggle()
        {
        }

        public void ToggleEmbedded()
        {
        }

        public void ToggleFullScreen()
        {
            Window.ToggleFullScreen(null);
        }

        public void ToggleFullWorkAreaScreen()
        {
        }

        /// <summary>
        /// Reads always return false; a written value is only kept in _isRecording.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return false;
            }

            set
            {
                this._isRecording = value;
            }
        }

        #endregion

        /// <summary>
        /// FullScreenPrimary lets the window enter native full screen, which triggers the
        /// delegate's full-screen callbacks. The split view is stacked top to bottom (IsVertical
        /// false), starts at the content view's size, autoresizes, and holds the tab container's
        /// view as its only subview.
        /// </summary>
        public override void WindowDidLoad()
        {
            base.WindowDidLoad();

            Window.Delegate = new UndockedContainerWindowControllerDelegate(this);

            Window.CollectionBehavior |= NSWindowCollectionBehavior.FullScreenPrimary;

            NSSplitView splitView = new NSSplitView();
            // The delegate returns false from ShouldAdjustSize, which tells NSSplitView not to
            // resize this subview when the split view itself changes size.
            splitView.Delegate = new UndockedSplitViewDelegate();
            splitView.Frame = Window.ContentView.Frame;
            splitView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            splitView.IsVertical = false;
            splitView.AddSubview(_splitableTabContainer.View);
            Window.ContentView.AddSubview(splitView);
        }

        /// <summary>
        /// When enabled, resizes the window to the active tab's preferred size and keeps its center
        /// fixed. Nothing happens if there is no active container or the preferred size is zero.
        /// </summary>
        private void _undockedContainerWindow_OnWindowShown(object sender, EventArgs e)
        {
            if (ShouldResizeToPreferredSizeOnShown)
            {              
                if (_splitableTabContainer == null || _splitableTabContainer.ActiveTabContainer == null)
                {
                    return;
                }

                var preferredSize = _splitableTabContainer.ActiveTabContainer.ActiveTabViewPreferredSize;


                if (preferredSize != ObjectHelper.NSZeroSize)
                {
                    nfloat windowWidth = preferredSize.Width;
                    nfloat windowHeight = preferredSize.Height;

                    if (OptionManager.Options.ShowTabsOnUndockedWindows)
                    {
                        if ((Window.StyleMask & NSWindowStyle.FullScreenWindow) != NSWindowStyle.FullScreenWindow)
                        {
                            // Leaves room for the tab bar, except when the window is already full
                            // screen.
                            windowHeight += 25;
                        }
                    }
                    
                    CGSize windowSize = new CGSize(windowWidth + WindowChromeSize.Width, windowHeight + WindowChromeSize.Height);

                    // Centers the new frame on the old one. For example, x 100 and width 800
                    // shrinking to width 600 gives x = 100 + (800 - 600) / 2 = 200; y is computed
                    // the same way.
                    nfloat xPos = this.Window.Frame.X + ((this.Window.Frame.Width - windowSize.Width) / 2);
                    nfloat yPos = this.Window.Frame.Y + ((this.Window.Frame.Height - windowSize.Height) / 2);
                    
                    Window.SetFrame(new CGRect(xPos, yPos, windowSize.Width, windowSize.Height), true, true);
                }
            }
        }

        /// <summary>
        /// Terminate runs only when the base release succeeds; otherwise false is passed on and the
        /// window delegate stays in place.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release()) return false;

            Terminate();

            return true;
        }

        private void UpdateUI()
        {
        }


        private void CloseModal()
        {
            if (this._isOpenModal)
            {
                this._isOpenModal = false;
                NSApplication.SharedApplication.StopModal();
            }
        }

        #endregion

        #region Window Delegate

        /// <summary>
        /// Keeps a reference to the owning controller so it can reach its private members, such as
        /// CloseModal, Closed and _splitableTabContainer.
        /// </summary>
        private class UndockedContainerWindowControllerDelegate : NSWindowDelegate
        {
            private readonly UndockedContainerWindowController _controller;

            public UndockedContainerWindowControllerDelegate(UndockedContainerWindowController controller)
            {
                _controller = controller;
            }

            public override void WillClose(NSNotification notification)
            {
                // Avoid closing while locked
                if (_controller.Window.Locked) return;

                // Stops the modal session before the controller is marked closed and its embedded
                // views are closed.
                _controller.CloseModal();
                _controller.Closed = true;

                // The controller always implements IFormConnectionContainer, so this test only
                // supplies the typed reference.
                if (_controller is IFormConnectionContainer conCon)
                {
                    EmbeddedViewManager.Close(conCon);
                }
            }

            public override void DidExitFullScreen(NSNotification notification)
            {
                // Restores single-tab hiding from the undocked-tabs option, read here from
                // Kernel.OptionService, while the resize on show reads OptionManager.Options.
                _controller._splitableTabContainer.GetAllTabContainers().ForEach(x => x.TabBarView.HideForSingleTab = !Kernel.OptionService.ShowTabsOnUndockedWindows);
                _controller.FullScreen = false;
            }

            public override void DidEnterFullScreen(NSNotification notification)
            {
                // In full screen the tab bar is hidden whenever there is just one tab, whatever
                // the option says.
                _controller._splitableTabContainer.GetAllTabContainers().ForEach(x => x.TabBarView.HideForSingleTab = true);
                _controller.FullScreen = true;
            }

            public override void WillEnterFullScreen(NSNotification notification)
            {
            }

            public override void WillExitFullScreen(NSNotification notification)
            {
            }

            /// <summary>
            /// Whichever window becomes key has its controller made the active MDI host, provided
            /// that controller is an ISplitableForm.
            /// </summary>
            public override void DidBecomeKey(NSNotification notification)
            {
                if (!(notification.Object is NSWindow window)) return;
                if (!(window.WindowController is ISplitableForm form)) return;
                EmbeddedViewManager.ActiveMdiHost = form;
            }
        }

        #endregion

        #region NSSplitView Delegate

        private class UndockedSplitViewDelegate : NSSplitViewDelegate
        {
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return false;
            }
        }

        #endregion
    }
}
