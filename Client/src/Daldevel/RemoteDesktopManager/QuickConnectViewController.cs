/*
 * Controller for a quick-connect dialog. On nib load it fills the host combo box from the saved
 * quick-connect history, builds a connection-type pop-up from six fixed types plus session
 * templates, and hooks the dialog's OK button to ConnectToHost. Choosing a menu item stores its
 * Tag string as OptionManager.Options.QuickConnectType and saves options at once, and
 * ConnectToHost later reads that stored value rather than the pop-up. A clear-history button
 * empties both the saved history and the combo box, and Release unhooks that button's handler.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet.Windows;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("QuickConnectViewController")]
    public class QuickConnectViewController : BaseViewController, IToolStripMenuItemContainer
    {
        #region Members

        /// <summary>
        /// Created in code rather than from the nib and handed to the hosting dialog through
        /// AdditionalDialogControls; AwakeFromNib sets its title, style and handler.
        /// </summary>
        private NSButton butClearHistory = new NSButton();

        #endregion

        #region Constructors

        public QuickConnectViewController(nint handle) : base(handle) { }

        [Export("initWithCoder:")]
        public QuickConnectViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named by Resource.QuickConnect in the main bundle.
        /// </summary>
        public QuickConnectViewController() : base(Resource.QuickConnect, NSBundle.MainBundle)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each call builds a new one-element array that holds the same button instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[] { butClearHistory };
            }
        }
        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the nib's
        /// view is not a QuickConnectView.
        /// </summary>
        public QuickConnectView View
        {
            get { return (QuickConnectView)base.View; }
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSComboBox cmbHost { get; set; }

        [Outlet]
        private NSPopUpButton pubConnecType { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private NSTextField Username { get; set; }

        #endregion

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without a DialogHost, the OK title and the BeforeOKClick hook are skipped.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Properties.UIResources.butConnect;
                // Assigned as a method group, so the host receives ConnectToHost's bool result.
                DialogHost.BeforeOKClick = ConnectToHost;
            }

            this.butClearHistory.SetButtonType(NSButtonType.MomentaryPushIn);
            this.butClearHistory.BezelStyle = NSBezelStyle.Rounded;
            this.butClearHistory.Title = UIResources.butClearHistory;

            // Removed again in Release; the subscription and unsubscription must stay paired.
            this.butClearHistory.Activated += OnClearHistory;

            // Needs the pubConnecType outlet, which is connected by the time AwakeFromNib runs.
            this.InitializePopUpButton();

            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = true;

            // Each history entry is converted to NSString and appended in stored order; an empty
            // history leaves the list empty.
            this.cmbHost.Add(OptionManager.Options.QuickConnect.Select(p => p.ToNSString()).ToArray());
        }

        /// <summary>
        /// Takes the same path as BeforeOKClick, so OK behaves the same whichever hook the base
        /// class calls.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            return this.ConnectToHost();
        }

        public NSObject ToNSObject()
        {
            return this;
        }

        /// <summary>
        /// Every menu item is reported as enabled.
        /// </summary>
        public bool ValidateMenuItem(ToolStripMenuItem item)
        {
            return true;
        }

        /// <summary>
        /// Toolbar enablement mirrors ShouldEnable on the matching ToolStripMenuItem, and that same
        /// state is returned.
        /// </summary>
        public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
        {
            item.Enabled = toolStripItem.ShouldEnable();
            return item.Enabled;
        }

        /// <summary>
        /// If the base release returns false, this stops before unhooking; otherwise it detaches
        /// the clear-history handler.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            if (this.butClearHistory != null)
            {
                this.butClearHistory.Activated -= OnClearHistory;
            }

            return true;
        }

        /// <summary>
        /// Clears the persisted history list, saves options, then removes the combo box's list
        /// items; StringValue is not set here.
        /// </summary>
        private void OnClearHistory(object sender, EventArgs e)
        {
            OptionManager.Options.QuickConnect.Clear();
            OptionManager.SaveOptions(false);
            this.cmbHost.RemoveAll();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each item's Tag is the key compared with OptionManager.Options.QuickConnectType: fixed
        /// types use names such as "RDP" or "VNC", and templates use their ID as a string. item
        /// keeps the last match, so if several tags equal the stored value the later one wins; with
        /// no match no item is selected here.
        /// </summary>
        private void InitializePopUpButton()
        {
            var menu = new NSMenu();
            // With automatic enabling off, items keep their own Enabled state instead of being
            // validated through the responder chain.
            menu.AutoEnablesItems = false;
            ToolStripMenuItem item = null;

            var mItem = new ToolStripMenuItem()
            {
                Image = ImageResources.SessionRDPSmall,
                Name = "RDP",
                Text = BusinessResources.ConnectionType_RDPConfigured,
                Tag = "RDP"
            };
            // Every item, fixed or template, routes to OnItemSelected with this controller as
            // target.
            mItem.Command = new Command { Target = this, Handler = OnItemSelected };
            menu.AddItem(mItem);
            if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
            {
                item = mItem;
            }

            mItem = new ToolStripMenuItem()
            {
                Image = ImageResources.SessionWaykSmall,
                Name = "LocalWayk",
                Text = BusinessResources.ConnectionType_Wayk,
                Tag = "LocalWayk"
            };
            mItem.Command = new Command { Target = this, Handler = OnItemSelected };
            menu.AddItem(mItem);
            if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
            {
                item = mItem;
            }

            mItem = new ToolStripMenuItem()
            {
                Image = ImageResources.SessionSshShellSmall,
                Name = "SSHShell",
                Text = BusinessResources.ConnectionType_SSHShell,
                Tag = "SSHShell"
            };
            mItem.Command = new Command { Target = this, Handler = OnItemSelected };
            menu.AddItem(mItem);
            if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
            {
                item = mItem;
            }

            mItem = new ToolStripMenuItem()
            {
                Image = ImageResources.SessionWebBrowserSmall,
                Name = "WebBrowser",
                Text = BusinessResources.ConnectionType_WebBrowser,
                Tag = "WebBrowser"
            };
            mItem.Command = new Command { Target = this, Handler = OnItemSelected };
            menu.AddItem(mItem);
            if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
            {
                item = mItem;
            }

            mItem = new ToolStripMenuItem()
            {
                Image = ImageResources.SessionAppleRemoteDesktopSmall,
                Name = "AppleRemoteDesktop",
                Text = BusinessResources.ConnectionType_AppleRemoteDesktop,
                Tag = "AppleRemoteDesktop"
            };
            mItem.Command = new Command { Target = this, Handler = OnItemSelected };
            menu.AddItem(mItem);
            if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
            {
                item = mItem;
            }

            mItem = new ToolStripMenuItem()
            {
                Image = ImageResources.SessionVNCSmall,
                Name = "VNC",
                Text = BusinessResources.ConnectionType_VNC,
                Tag = "VNC"
            };
            mItem.Command = new Command { Target = this, Handler = OnItemSelected };
            menu.AddItem(mItem);
            if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
            {
                item = mItem;
            }

            menu.AddItem(new ToolStripSeparator());

            // Only templates passing IsSessionType(c, false) are listed, and ToArray snapshots
            // them before the loop. Example: a stored type of "VNC" selects the sixth fixed item
            // unless a template's ID string also equals "VNC".
            foreach (var t in Kernel.TemplateService.Templates.Where(c => Kernel.ConnectionDefinitionService.IsSessionType(c, false)).ToArray())
            {
                mItem = new ToolStripMenuItem(TemplateManager.GetTemplateName(t));
                mItem.Tag = t.ID.ToString();
                mItem.Image = Kernel.ImageService.GetSmallImage(t);
                mItem.Command = new Command { Target = this, Handler = OnItemSelected };
                menu.AddItem(mItem);

                if (OptionManager.Options.QuickConnectType == (string)mItem.Tag)
                {
                    item = mItem;
                }
            }

            // The whole menu is replaced, so a second call rebuilds every item.
            this.pubConnecType.Menu = menu;

            if (item != null)
                this.pubConnecType.SelectItem(item);
        }

        /// <summary>
        /// An empty host returns false without connecting. The connection type comes from saved
        /// options, which OnItemSelected updates on each pick, not from the pop-up's current state.
        /// </summary>
        private bool ConnectToHost()
        {
            var hostname = this.cmbHost.StringValue;
            var username = this.Username.StringValue;
            var password = this.pvPassword.Value;

            if (string.IsNullOrEmpty(hostname))
            {
                return false;
            }

            // Embedded when the DefaultOpenEmbedded option is set, otherwise Default.
            var connectionMode = OptionManager.Options.DefaultOpenEmbedded ? OpenConnectionMode.Embedded : OpenConnectionMode.Default;

            // The password is passed as a SecureString, and QuickConnect's bool result becomes
            // this method's result.
            if (!QuickConnectManager.QuickConnect(new QuickConnectParameter()
            {
                HostName = hostname,
                UserName = username,
                Password = password.ToSecureString(),
                QuickConnectType = OptionManager.Options.QuickConnectType,
                ConnectionMode = connectionMode
            }))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes and nulls each outlet, skipping any that are already null, so a repeated call
        /// does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (cmbHost != null)
            {
                cmbHost.Dispose();
                cmbHost = null;
            }

            if (pubConnecType != null)
            {
                pubConnecType.Dispose();
                pubConnecType = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (Username != null)
            {
                Username.Dispose();
                Username = null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Objective-C selector that the menu commands target; it forwards to the managed overload
        /// with empty event args.
        /// </summary>
        [Export("OnItemSelected:")]
        void OnItemSelected(NSObject sender)
        {
            this.OnItemSelected(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Only senders that implement IToolStripMenuItem and carry a string Tag change the option.
        /// The choice is saved at once, so it persists even if no connection follows.
        /// </summary>
        void OnItemSelected(object sender, EventArgs e)
        {
            var item = sender as IToolStripMenuItem;

            if (item != null)
            {
                if (item.Tag is string)
                {
                    OptionManager.Options.QuickConnectType = (string)item.Tag;
                    OptionManager.SaveOptions(false);
                }
            }
        }

        #endregion

        #region Actions

        [Action("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {
            // Passes the view's window when there is one, else null; a null result leaves the host
            // text unchanged.
            var result = Kernel.UIService.SelectHost(this.View.Window != null ? this.View.Window.ToIWindow() : null);

            if (result != null)
            {
                this.cmbHost.StringValue = result;
            }
        }

        #endregion
    }
}
