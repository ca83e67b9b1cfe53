/*
 * Hosts the Telnet settings editor as a tab view built in code, with a single General tab whose
 * controller gets this controller's ConnectionModel through a binding. On OK, connection types
 * other than Telnet have many Putty fields reset to fixed values and are accepted without
 * validation. Telnet runs base validation and each tab's validation, then clears the session name.
 * Release is forwarded to each tab controller. Selecting a tab recomputes this view's preferred
 * size from the selected tab.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager
{
    public class TelnetConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Properties
        /// <summary>
        /// Read from the model on every access, so ConnectionModel must be set before
        /// OnBeforeOKClick runs.
        /// </summary>
        private ConnectionType ConnectionType => this.ConnectionModel.Connection.ConnectionType;
        /// <summary>
        /// Set only by the descriptor constructor; the handle and coder constructors leave it null.
        /// </summary>
        private readonly TabPage<BaseSettingsViewController>[] _tabPages;

        private NSTabView _tabViewTab;
        #endregion

        #region Constructors
        public TelnetConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TelnetConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The empty nib name goes with LoadView building the view in code.
        /// </summary>
        public TelnetConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            _tabPages = new[]
            {
                new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new TelnetGeneralTabViewController(descriptor))
            };
        }

        #endregion

        public override void LoadView()
        {
            // A new BaseView replaces nib loading; the tab view below takes its frame and resizes
            // with it.
            View = new BaseView();

#region Layout and CreatePage

            _tabViewTab = new NSTabView()
            {
                Frame = View.Frame,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
            };

            _tabViewTab.DidSelect += (sender, e) =>
            {
                // Resize the view when switching tab
                ResizeView();
            };

            nfloat tabHeight = 0, tabWidth = 0;
            _tabPages.ForEach(pg =>
            {
                var ti = new NSTabViewItem();
                ti.Label = pg.Label;
                // A page without a controller still gets a tab, but that tab has no content view.
                if (pg.ViewController != null)
                {
                    // The binding comes before reading View, because reading View loads the
                    // child's view, so the model is already in place when that load runs.
                    pg.ViewController.Bind(nameof(ConnectionModel), this, nameof(ConnectionModel));
                    ti.View = pg.ViewController.View;

                    if (ti.View.Frame.Height > tabHeight)
                        tabHeight = ti.View.Frame.Height;
                    if (ti.View.Frame.Width > tabWidth)
                        tabWidth = ti.View.Frame.Width;
                }

                _tabViewTab.Add(ti);
            });

            View.AddSubview(_tabViewTab);

            #endregion
        }

        public override bool OnBeforeOKClick()
        {
            // This test and the one below compare the same connection type. For any type other
            // than Telnet both blocks run in order, and the second empties Host again before
            // returning.
            if (this.ConnectionType != ConnectionType.Telnet)
            {
                // Ssh tunnel
                this.ConnectionModel.Connection.Putty.UseSession = true;
                // A new empty list replaces any earlier forwarding entries, not just clearing
                // them.
                this.ConnectionModel.Connection.Putty.PortFowardingList = new List<string>();
                this.ConnectionModel.Connection.Putty.SessionLoginName = string.Empty;
                this.ConnectionModel.Connection.Putty.SessionHost = string.Empty;
                this.ConnectionModel.Connection.Putty.SessionPort = 0;
                this.ConnectionModel.Connection.Putty.SafePassword = string.Empty;
                this.ConnectionModel.Connection.Putty.SafeSessionPassword = string.Empty;
                this.ConnectionModel.Connection.Putty.PortFowarding = string.Empty;
                this.ConnectionModel.Connection.Putty.Other = string.Empty;
                this.ConnectionModel.Connection.Putty.LoginName = string.Empty;
                this.ConnectionModel.Connection.Putty.Host = string.Empty;
                this.ConnectionModel.Connection.Putty.ScriptingDelay = 500;
            }

            if (this.ConnectionModel.Connection.ConnectionType != ConnectionType.Telnet)
            {
                this.ConnectionModel.Connection.Putty.Host = string.Empty;
                this.ConnectionModel.Connection.Putty.Port = 0;
                this.ConnectionModel.Connection.Putty.SafeProxyPassword = string.Empty;
                this.ConnectionModel.Connection.Putty.ProxyUserName = string.Empty;
                this.ConnectionModel.Connection.Putty.ProxyDomain = string.Empty;

                this.ConnectionModel.Connection.Putty.ProxyUrl = string.Empty;
                this.ConnectionModel.Connection.Putty.ProxyPort = 3128;
                this.ConnectionModel.Connection.Putty.ProxyType = TelnetProxyType.None;
                this.ConnectionModel.Connection.Putty.ProxyBypassOnLocal = false;
                this.ConnectionModel.Connection.Putty.TelnetEncoding = string.Empty;
                this.ConnectionModel.Connection.Putty.AutoWrap = TelnetAutoWrapMode.Off;
                this.ConnectionModel.Connection.Putty.BackspaceWrap = TelnetAutoWrapMode.Off;
                this.ConnectionModel.Connection.Putty.TerminalName = "VT100";
                this.ConnectionModel.Connection.Putty.NewLineSequence = TelnetNewLineSequence.Default;
                this.ConnectionModel.Connection.Putty.CursorKeyMode = TelnetCursorKeyMode.Default;
                this.ConnectionModel.Connection.Putty.BackspaceSequence = TelnetBackspaceSequence.Default;
                this.ConnectionModel.Connection.Putty.HomeEndKeysMode = TelnetHomeEndKeysMode.Default;
                this.ConnectionModel.Connection.Putty.FunctionKeysMode = TelnetFunctionKeysMode.Default;

                this.ConnectionModel.Connection.Putty.ShowRibbonRecordingButton = true;

                // Returns without calling base or any tab's OnBeforeOKClick, so no validation runs
                // for these types.
                return true;
            }
            else
            {
                // Telnet
                var shouldClose = base.OnBeforeOKClick();
                // The & operator does not short-circuit, so every tab validates even after one
                // fails, and any false makes the result false.
                _tabPages.ForEach(pg => { shouldClose &= pg.ViewController.OnBeforeOKClick();});
                if (!shouldClose)
                    return false;

                // The session name is cleared only once every check has passed.
                this.ConnectionModel.Putty.SessionName = null;
                return shouldClose;
            }
        }

        public override bool Release()
        {
            // If base refuses, the tab controllers are not released at all.
            if (!base.Release())
                return false;

            _tabPages.ForEach(pg =>
            {
                var vc = pg.ViewController;

                if (vc == null)
                    return;

                // Each child's result is ignored; true is returned even if a tab refuses.
                var released = vc.Release();
            });

            return true;
        }

        #region CustomMethods
        private void ResizeView()
        {
            // Tabs are matched by label, so labels must be unique and Single throws if none or
            // several match.
            var selectedTabPage = _tabPages.Single(pg => pg.Label == _tabViewTab.Selected.Label);

            // Adds fixed padding to the selected tab's size: a 400 by 300 tab view gives a
            // preferred size of 420 by 346.
            View.PreferredSize = new CGSize {
                Width = selectedTabPage.ViewController.View.PreferredSize.Width + 20,
                Height = selectedTabPage.ViewController.View.PreferredSize.Height + 46
            };
        }
        #endregion
    }
}
