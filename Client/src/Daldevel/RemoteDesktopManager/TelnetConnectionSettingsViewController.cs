/*
 * Builds a tabbed Telnet settings editor in code, with no nib. LoadView creates an NSTabView with
 * one tab per _tabPages entry and binds each tab controller to this controller's ConnectionModel.
 * Selecting a tab resizes the preferred size to match that tab. On OK, a connection whose type is
 * not Putty has its Putty settings reset to fixed values and is accepted without checks. A Putty
 * connection runs the base check and every tab's check, and its session name is cleared if all
 * pass. Release is passed on to each tab controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public class TelnetConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Label and controller pairs. Only the descriptor constructor fills this array; LoadView,
        /// AdjustViewSize, OnBeforeOKClick and Release all read it.
        /// </summary>
        private readonly TabPage<BaseSettingsViewController>[] _tabPages;

        public TelnetConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TelnetConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The nib name is empty because the view is built in LoadView.
        /// </summary>
        public TelnetConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            _tabPages = new []
            {
                new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new TelnetGeneralTabViewController(descriptor))
            };
        }

        private ConnectionType ConnectionType => ConnectionModel.Connection.ConnectionType;

        public override void LoadView()
        {
            View = new BaseView();

            _mainControl = new NSTabView();
            // The tab view fills the new BaseView and resizes with it.
            _mainControl.Frame = View.Frame;
            _mainControl.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            _mainControl.DidSelect += (o, e) =>
            {
                AdjustViewSize();
            };

            nfloat maxHeight = 0, maxWidth = 0;
            _tabPages.ForEach(tp =>
            {
                var newTab = new NSTabViewItem { Label = tp.Label };

                if (tp.ViewController != null)
                {
                    // The binding comes before reading View, because loading a tab's view runs its
                    // AwakeFromNib, and TelnetGeneralTabViewController reads ConnectionModel
                    // there.
                    tp.ViewController.Bind(nameof(ConnectionModel), this, nameof(ConnectionModel), null);
                    newTab.View = tp.ViewController.View;

                    if (newTab.View.Frame.Height > maxHeight)
                    {
                        maxHeight = newTab.View.Frame.Height;
                    }

                    if (newTab.View.Frame.Width > maxWidth)
                    {
                        maxWidth = newTab.View.Frame.Width;
                    }
                }
            
                _mainControl.Add(newTab);
            });

            View.AddSubview(_mainControl);
        }

        private NSTabView _mainControl;
        private void AdjustViewSize()
        {
            // The page is found by label. Single throws if no page, or more than one page, has the
            // selected tab's label, so labels must be unique.
            var selectedTab = _tabPages.Single(page => page.Label == _mainControl.Selected.Label);
            // The same padding as the PuTTY editor: 20 is added to the width and 46 to the height.
            View.PreferredSize = new CGSize(selectedTab.ViewController.View.PreferredSize.Width + 20, selectedTab.ViewController.View.PreferredSize.Height + 46);
        }

        public override bool OnBeforeOKClick()
        {
            // Not a Putty connection: the Putty fields are overwritten with fixed values (for
            // example ScriptingDelay 500, ProxyPort 3128, TerminalName VT100). The method then
            // returns true without running the base or tab checks.
            if (ConnectionType != ConnectionType.Putty)
            {
                ConnectionModel.Connection.Putty.UseSession = true;
                ConnectionModel.Connection.Putty.PortFowardingList = new List<string>();
                ConnectionModel.Connection.Putty.SessionLoginName = string.Empty;
                ConnectionModel.Connection.Putty.SessionHost = string.Empty;
                ConnectionModel.Connection.Putty.SessionPort = 0;
                ConnectionModel.Connection.Putty.SafePassword = string.Empty;
                ConnectionModel.Connection.Putty.SafeSessionPassword = string.Empty;
                ConnectionModel.Connection.Putty.PortFowarding = string.Empty;
                ConnectionModel.Connection.Putty.Other = string.Empty;
                ConnectionModel.Connection.Putty.LoginName = string.Empty;
                ConnectionModel.Connection.Putty.Host = string.Empty;
                ConnectionModel.Connection.Putty.ScriptingDelay = 500;
                ConnectionModel.Connection.Putty.Host = string.Empty;
                ConnectionModel.Connection.Putty.Port = 0;

                //Proxy part
                ConnectionModel.Connection.Putty.SafeProxyPassword = string.Empty;
                ConnectionModel.Connection.Putty.ProxyUserName = string.Empty;
                ConnectionModel.Connection.Putty.ProxyDomain = string.Empty;
                ConnectionModel.Connection.Putty.ProxyUrl = string.Empty;
                ConnectionModel.Connection.Putty.ProxyPort = 3128;
                ConnectionModel.Connection.Putty.ProxyType = TelnetProxyType.None;
                ConnectionModel.Connection.Putty.ProxyBypassOnLocal = false;

                ConnectionModel.Connection.Putty.TelnetEncoding = string.Empty;
                ConnectionModel.Connection.Putty.AutoWrap = TelnetAutoWrapMode.On;
                ConnectionModel.Connection.Putty.BackspaceWrap = TelnetAutoWrapMode.On;
                ConnectionModel.Connection.Putty.TerminalName = "VT100";
                ConnectionModel.Connection.Putty.NewLineSequence = TelnetNewLineSequence.Default;
                ConnectionModel.Connection.Putty.CursorKeyMode = TelnetCursorKeyMode.Default;
                ConnectionModel.Connection.Putty.BackspaceSequence = TelnetBackspaceSequence.Default;
                ConnectionModel.Connection.Putty.HomeEndKeysMode = TelnetHomeEndKeysMode.Default;
                ConnectionModel.Connection.Putty.FunctionKeysMode = TelnetFunctionKeysMode.Default;
                ConnectionModel.Connection.Putty.ShowRibbonRecordingButton = true;

                return true;
            }
            
            // Putty path: the base result and each tab's result are combined, and all of them must
            // be true.
            var retValue = base.OnBeforeOKClick();
            // The &= keeps calling every tab's check even after one fails. Each tab's own clearing
            // of fields therefore still runs.
            _tabPages.ForEach(tabPage =>
            {
                retValue &= tabPage.ViewController.OnBeforeOKClick();
            });

            if (!retValue)
            {
                return false;
            }

            // The session name is cleared only when every check passed.
            ConnectionModel.Putty.SessionName = null;

            return retValue;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _tabPages.ForEach(tabPage =>
            {
                // Tab controllers that are null are skipped.
                tabPage.ViewController?.Release();
            });

            return true;
        }
    }
}
