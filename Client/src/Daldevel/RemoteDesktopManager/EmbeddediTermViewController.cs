/*
 * Hosts a native terminal session inside an embedded tab. The session's view is added or removed
 * as the native container reports session status changes. Each contextual menu item, whether
 * clicked or triggered by its key shortcut, sends the item's Name as a message to the native
 * container, and size changes are forwarded as "PaneViewChildrenSizeChanged". Connect expects
 * _nativeContainer to exist already; Reconnect disposes it and calls Setup before connecting
 * again. Teardown runs from Release: the frameSize observer is removed first, then Terminate
 * releases the timer, event handlers and container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.iTerm;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Newtonsoft.Json;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public partial class EmbeddediTermViewController : BaseEmbeddedViewController, IBroadcastableTerminal
    {
        #region Variables

        /// <summary>
        /// Holds the NSObject that exposes the broadcastData: selector, keeping it alive as long as
        /// the controller.
        /// </summary>
        private ContainerProxy _proxy;
        /// <summary>
        /// Connection mode passed back into Setup when Reconnect rebuilds the session.
        /// </summary>
        private OpenConnectionMode _currentOpenConnectionMode;
        private NativeContainer _nativeContainer;
        /// <summary>
        /// Guards Terminate so the timer, event handlers and native container are released only
        /// once, even if Terminate is reached more than once; base.Terminate still runs on every
        /// call.
        /// </summary>
        private bool _isTerminated;
        private static readonly string iTermSettingsPath;
        private static readonly string iTermSettingsPlistName = "iTerm_Preferences.plist";
        /// <summary>
        /// Resolved from the main bundle resource "iterm" with no extension; PathForResource gives
        /// null if that resource is absent.
        /// </summary>
        private static readonly string iTermSettingsFullPath;
        /// <summary>
        /// Five-second timer that closes the tab after the session terminates, armed only when
        /// auto-close on disconnect is enabled.
        /// </summary>
        private readonly System.Timers.Timer _lateCloseTimer;
        /// <summary>
        /// Rebuilt on every access, with only Visible items kept, in this fixed order;
        /// Handle_DidPerformKeyEquivalent fires the first item whose key and modifiers match, so
        /// the order settles any overlap.
        /// </summary>
        public override IEnumerable<IToolStripMenuItem> ContextualActions => new List<IToolStripMenuItem> { this.copyMenuItem, this.clearScreenMenuItem, this.selectAllMenuItem, this.clearBufferMenuItem, this.pasteMenuItem, this.sendCtrlCMenuItem, this.sendCtrlDMenuItem, this.resetMenuItem, this.sendCtrlZMenuItem, this.forkMenuItem }.Where(t => t.Visible).ToArray();
        private readonly IToolStripMenuItem forkMenuItem;
        private readonly IToolStripMenuItem sendCtrlCMenuItem;
        private readonly IToolStripMenuItem sendCtrlDMenuItem;
        private readonly IToolStripMenuItem sendCtrlZMenuItem;
        private readonly IToolStripMenuItem clearScreenMenuItem;
        private readonly IToolStripMenuItem resetMenuItem;
        private readonly IToolStripMenuItem copyMenuItem;
        private readonly IToolStripMenuItem pasteMenuItem;
        private readonly IToolStripMenuItem clearBufferMenuItem;
        private readonly IToolStripMenuItem selectAllMenuItem;

        #endregion
        #region Constructors

        static EmbeddediTermViewController()
        {
            iTermSettingsPath = "iterm";
            iTermSettingsFullPath = NSBundle.MainBundle.PathForResource(iTermSettingsPath, null);
        }

        /// <summary>
        /// Reading View here makes NSViewController load its view, so LoadView runs (creating the
        /// RDMBaseView and its frameSize observer) before these handlers are attached.
        /// </summary>
        public EmbeddediTermViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult) 
        {
            View.DidEndLiveResize += View_DidEndLiveResize;
            this.View.DidPerformKeyEquivalent += Handle_DidPerformKeyEquivalent;
            _proxy = new ContainerProxy(this);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
            // marshals the close to the main thread.
            this._lateCloseTimer = new System.Timers.Timer(5000);
            this._lateCloseTimer.Enabled = false;// timer stopped at startup
            this._lateCloseTimer.Elapsed += this.lateCloseTimer_Elapsed;
            // Every item shares menuItemClicked, which sends the item's Name to the native
            // container, so Name is the command the native side acts on.
            this.copyMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = copyMenuItemName, Text = copyMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "C", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask };
            this.clearScreenMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = clearScreenMenuItemName, Text = clearScreenMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "k", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask };
            this.selectAllMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = selectAllMenuItemName, Text = selectAllMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "e", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask };
            this.clearBufferMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = clearBufferMenuItemName, Text = clearBufferMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "K", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask };
            this.pasteMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = pasteMenuItemName, Text = pasteMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "v", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask };
            this.sendCtrlCMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = sendCtrlCMenuItemName, Text = sendCtrlCMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "c", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask };
            // The Ctrl+D and fork items both use "d" and differ only in modifiers (Command alone
            // versus Command+Option), so the exact-mask match keeps them apart.
            this.sendCtrlDMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = sendCtrlDMenuItemName, Text = sendCtrlDMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "d", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask };
            this.resetMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = resetMenuItemName, Text = resetMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "-", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask };
            // No key equivalent, so Ctrl+Z is sent only by choosing the menu item.
            this.sendCtrlZMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = sendCtrlZMenuItemName, Text = sendCtrlZMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked } };
            this.forkMenuItem = new ToolStripMenuItem { LargeImage = ImageResources.RibbonKeyboardRedirectSmall, Name = forkMenuItemName, Text = forkMenuItemText, Command = new Command { Target = this, Handler = menuItemClicked }, KeyEquivalent = "d", KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask };
        }

        #endregion
        #region Properties

        /// <summary>
        /// Returns null instead of throwing once the underlying view is disposed, so teardown code
        /// checks for null before using it.
        /// </summary>
        public new RDMBaseView View
        {
            get
            {
                try
                {
                    return (RDMBaseView)base.View;
                }
                catch (ObjectDisposedException e)
                {
                    LogManager.LogSilentError(e);
                    return null;
                }
            }
            set
            {
                base.View = value;
            }
        }

        protected System.Timers.Timer LateCloseTimer => this._lateCloseTimer;

        #endregion
        #region Methods
        /// <summary>
        /// Empty options dictionary; Connect passes a dictionary built from it, so the native
        /// container gets no connection options.
        /// </summary>
        private NSDictionary ClearDictionary = new NSDictionary();
        /// <summary>
        /// Sets IsProcessing before connecting; sessionStatusChanged clears it when the native side
        /// reports a status. On any exception the tab is closed and false returned, and focus is
        /// given only after a successful connect.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                EmbeddedContainer.IsProcessing = true;
                this._nativeContainer.Connect(NSDictionary.FromDictionary(this.ClearDictionary));
            }
            catch (Exception e)
            {
                this.Close();
                LogManager.LogDebug(e);
                return false;
            }

            this._nativeContainer.Focus();

            return true;
        }

        public override void Disconnecting()
        {
            base.Disconnecting();
            // Removes this terminal from broadcasting so it no longer takes part in input
            // broadcast once disconnecting starts.
            TerminalBroadcastManager.UnregisterTerminal(this);
        }

        public override void LoadView()
        {
            View = new RDMBaseView();
            View.BackgroundColour = ColorConstants.DefaultBackground;
            View.Text = (NSString)"Terminal";

            View.PreventDrawingWithSubViews = false;
            // Registered with context IntPtr.Zero; Release removes it with the same key path and
            // context before teardown.
            View.AddObserver(this, (NSString)"frameSize", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// During a live resize the size message is skipped for each frame and sent once by
        /// View_DidEndLiveResize; outside a live resize each frameSize change is sent at once.
        /// Other key paths and objects go to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, nint context)
        {
            if (keyPath == (NSString)"frameSize")
            {
                if (observed == View)
                {
                    if (!View.InLiveResize)
                    {
                        this._nativeContainer.SendMessage("PaneViewChildrenSizeChanged");
                    }
                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// Disconnects and disposes the current container before Setup builds a new one from the
        /// stored connection and mode. IsProcessing is cleared on both the success and the failure
        /// path, and a failure also closes the tab.
        /// </summary>
        public override void Reconnect()
        {
            try
            {
                EmbeddedContainer.IsProcessing = true;
                this._nativeContainer.Disconnect();
                this._nativeContainer.Dispose();
                bool setup = Setup(Connection, _currentOpenConnectionMode);
                bool connected = Connect();
                EmbeddedContainer.IsProcessing = false;
            }
            catch (Exception e)
            {
                EmbeddedContainer.IsProcessing = false;
                Close();
                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// Writes raw bytes straight into the native session; this is the IBroadcastableTerminal
        /// entry for input.
        /// </summary>
        public void SendInput(NSData data)
        {
            this._nativeContainer.SendInput(data);
        }

        public override void SetControlStates(Connection currentConnection)
        {
            // Paste is enabled only when the native container answers true to the "paste" query.
            this.pasteMenuItem.Enabled = this._nativeContainer.SendMessageBool("paste");
        }

        /// <summary>
        /// Unhooks the view events first, then stops and disposes the timer so it cannot close the
        /// tab later. The container is disconnected before its status handler is removed and before
        /// it is disposed.
        /// </summary>
        public override void Terminate()
        {
            if(!_isTerminated)
            {
                var view = View;
                if (view != null)
                {
                    view.DidEndLiveResize -= View_DidEndLiveResize;
                    view.DidPerformKeyEquivalent -= Handle_DidPerformKeyEquivalent;
                }
                this._lateCloseTimer.Stop();
                this._lateCloseTimer.Elapsed -= this.lateCloseTimer_Elapsed;
                this._lateCloseTimer.Dispose();
                this._nativeContainer.Disconnect();
                RemoveOperationEvents();
                this._nativeContainer.Dispose();
                _isTerminated = true;
            }
            
            base.Terminate();
        }

        /// <summary>
        /// Does nothing further if the base class declines to release. The observer is removed
        /// while the view still exists, then Terminate tears down the session.
        /// </summary>
        public override bool Release()
        {
            if(!base.Release())
            {
                return false;
            }

            if (View != null)
            {
                View.RemoveObserver(this, (NSString)"frameSize", IntPtr.Zero);
            }

            Terminate();

            return true;
        }
        /// <summary>
        /// Packs an NSColor's red, green and blue components under rgbR, rgbG and rgbB; pure red
        /// gives rgbR 1, rgbG 0, rgbB 0.
        /// </summary>
        private NSDictionary CreateNSDictionaryForColor(NSColor color)
        {
            return NSDictionary.FromObjectsAndKeys(new NSObject[] { NSNumber.FromNFloat(color.RedComponent), NSNumber.FromNFloat(color.GreenComponent), NSNumber.FromNFloat(color.BlueComponent) }, new NSObject[] { (NSString)"rgbR", (NSString)"rgbG", (NSString)"rgbB" });
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Sizes the session view to fill the host bounds and lets it track width and height
        /// changes, then tells the native side to lay out at the new size.
        /// </summary>
        private void AddNativeView()
        {
            this._nativeContainer.SessionView.Frame = View.Bounds;
            this._nativeContainer.SessionView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            View.AddSubview(this._nativeContainer.SessionView);
            this._nativeContainer.SendMessage("PaneViewChildrenSizeChanged");
        }

        private void lateCloseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disabled first so the timer fires once rather than repeating every five seconds.
            this.LateCloseTimer.Enabled = false;

            // Pinned embedded tabs stay open after the session ends; other tabs close on the main
            // thread.
            if(this.Connection.PinEmbeddedMode != DefaultBoolean.Yes)
            {
                new NSObject().InvokeOnMainThread(() => this.ConnectionResult?.Close());    
            }
        }

        /// <summary>
        /// Exported so Objective-C menu actions can call it by selector; a sender that is not a
        /// ToolStripMenuItem is ignored.
        /// </summary>
        [Export("mnuSendMessageFromName_Click:")]
        void Handle_MenuClicked(NSObject sender)
        {
            var menu = sender as ToolStripMenuItem;
            if(menu != null)
            {
                this._nativeContainer.SendMessage(menu.Name);
            }
        }

        private void menuItemClicked(object sender, EventArgs e)
        {
            Handle_MenuClicked(sender as NSObject);
        }

        /// <summary>
        /// CREATED inserts the session view and TERMINATED removes it; any other status only clears
        /// IsProcessing, which every status change does.
        /// </summary>
        private void sessionStatusChanged(object sender, EventArgs e)
        {
            switch (this._nativeContainer.SessionStatus)
            {
                case SessionStatus.CREATED:
                    {
                        this.AddNativeView();
                        break;
                    }
                case SessionStatus.TERMINATED:
                    {
                        this.RemovedTerminatedSession();

                        // With auto-close on, the tab closes about five seconds after termination
                        // unless the connection is pinned.
                        if (OptionManager.Options.AutoCloseTabOnDisconnect)
                        {
                            if(this.LateCloseTimer != null)
                            {
                                this.LateCloseTimer.Enabled = true;
                            }
                        }
                        break;
                    }
            }

            if (EmbeddedContainer != null)
            {
                EmbeddedContainer.IsProcessing = false;
            }
        }

        private void RemovedTerminatedSession()
        {
            this._nativeContainer.SessionView.RemoveFromSuperview();
        }

        private void AddOperationEvents()
        {
            this._nativeContainer.SessionStatusChanged += sessionStatusChanged;
        }

        private void RemoveOperationEvents()
        {
            this._nativeContainer.SessionStatusChanged -= sessionStatusChanged;
        }

        /// <summary>
        /// Maps true to "serial" and false to "ssh".
        /// </summary>
        private NSString GetConnectionMode(bool isSerial)
        {
            if (isSerial)
            {
                return (NSString)"serial";
            }

            return (NSString)"ssh";
        }

        /// <summary>
        /// Sends the single deferred size notification that ObserveValue skips while a live resize
        /// is in progress.
        /// </summary>
        private void View_DidEndLiveResize()
        {
            this._nativeContainer.SendMessage("PaneViewChildrenSizeChanged");
        }

        private bool Handle_DidPerformKeyEquivalent(NSEvent theEvent)
        {
            // Masking with DeviceIndependentModifierFlagsMask and clearing AlphaShiftKeyMask drops device-specific and Caps Lock
            // bits so an exact match against a menu item's mask is possible.
            var modifierKeys = theEvent.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask & ~NSEventModifierMask.AlphaShiftKeyMask;
            // Matches both the unmodified key and the exact modifier set; for example, Command+K
            // gives "k" with the Command mask and selects the clear-screen item.
            var menuItems = ContextualActions.Where(t => t.KeyEquivalent == theEvent.CharactersIgnoringModifiers && t.KeyEquivalentModifierMask == modifierKeys);

            if (menuItems.FirstOrDefault() != null)
            {
                // Runs the first match's handler as a click would and returns true so the key
                // event is consumed; with no match it returns false and the event goes on.
                menuItems.First().Command.Handler(menuItems.First(), EventArgs.Empty);
                return true;
            }
            return false;
        }

        #endregion
        #region Nested Types

        /// <summary>
        /// Gives the native side an Objective-C object whose broadcastData: passes terminal data,
        /// with this controller as its source, to TerminalBroadcastManager.
        /// </summary>
        private class ContainerProxy : NSObject
        {
            private readonly EmbeddediTermViewController _controller;

            public ContainerProxy(EmbeddediTermViewController controller)
            {
                this._controller = controller;
            }

            [Export("broadcastData:")]
            private void BroadcastData(NSData data)
            {
                TerminalBroadcastManager.Broadcast(data, this._controller);
            }
        }

        #endregion
    }
}
