/*
 * Edits the Apple Remote Desktop settings of a connection through three tabs, each its own
 * BaseSettingsViewController. The constructor builds the tab pages, and LoadView turns them into
 * an NSTabView sized to the largest tab. Edit mode and IsNew are pushed down to every tab that has
 * a controller. On commit, OnBeforeOKClick lets each tab check its input, and
 * SaveConnectionFromControls copies the VNC fields from ConnectionModel into the target
 * connection, skipping host and credentials in batch edit. The settings tab has its own field
 * because saving reads its display number.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Client.EditorForTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor))]
    public class AppleRemoteDesktopConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Kept apart from _tabPages because SaveConnectionFromControls reads its DisplayValue to
        /// derive the stored display index.
        /// </summary>
        private readonly AppleRemoteDesktopSettingsTabViewController _settingsTabController;
        /// <summary>
        /// Array order is the tab order built in LoadView. Labels must be unique, because
        /// UpdateForTabOnItemSelect finds the selected page by its label.
        /// </summary>
        private readonly Client.TabPage<BaseSettingsViewController>[] _tabPages;
        private NSTabView _tabView;

        #region Constructors

        // Called when created from unmanaged code
        public AppleRemoteDesktopConnectionSettingsViewController(IntPtr handle)
            : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public AppleRemoteDesktopConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public AppleRemoteDesktopConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            // Created before the array so the same instance serves as the settings tab page and
            // stays reachable through _settingsTabController.
            _settingsTabController = new AppleRemoteDesktopSettingsTabViewController(ConnectionTypeDescriptor);

            _tabPages = new[]
            {
                new Client.TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new AppleRemoteDesktopGeneralTabViewController(ConnectionTypeDescriptor)),
                new Client.TabPage<BaseSettingsViewController>(UIResources.gbSettings, _settingsTabController),
                new Client.TabPage<BaseSettingsViewController>(UIResources.gbAdvanced, new AppleRemoteDesktopAdvancedTabViewController(ConnectionTypeDescriptor))
            };
        }

        #endregion

        #region BaseSettingsViewController Overrides

        public override void LoadConnectionInControls(Connection connection)
        {
            base.LoadConnectionInControls(connection);

            // In batch edit the host and credential fields are blanked so no single connection's
            // values show. SaveConnectionFromControls also skips these fields in batch edit, so
            // each connection keeps its own.
            if (BatchEdit)
            {
                ConnectionModel.VNC.Host = string.Empty;
                ConnectionModel.VNC.MsUser = string.Empty;
                ConnectionModel.VNC.MsPassword = string.Empty;
            }
        }

        /// <summary>
        /// Builds the root view and a resizable tab view, and adds one labelled tab item per page.
        /// Both views are sized to the widest width and tallest height among the tab views. For
        /// example, tabs of 400x300 and 450x280 give 450x300.
        /// </summary>
        public override void LoadView()
        {
            View = new Client.BaseView();

            _tabView = new NSTabView
            {
                Frame = View.Frame, AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable
            };
            // Each selection change recomputes the preferred size from the newly selected tab.
            _tabView.DidSelect += (sender, args) => UpdateForTabOnItemSelect();

            nfloat height = 0;
            nfloat width = 0;

            _tabPages.ForEach(x =>
            {
                var item = new NSTabViewItem
                {
                    Label = x.Label
                };

                if (x.ViewController != null)
                {
                    // Binds the tab's IsNew to this controller's IsNew so later changes flow down,
                    // then copies the current value right away.
                    x.ViewController.Bind(nameof(IsNew), this, nameof(IsNew), null);
                    x.ViewController.IsNew = IsNew;

                    // Reading View loads the child controller's view, so its frame is valid for
                    // the size checks below.
                    item.View = x.ViewController.View;

                    if (item.View.Frame.Height > height)
                    {
                        height = item.View.Frame.Height;
                    }

                    if (item.View.Frame.Width > width)
                    {
                        width = item.View.Frame.Width;
                    }
                }

                // A page without a controller still gets a labelled tab with no view, and it does
                // not affect the size.
                _tabView.Add(item);
            });

            var size = new CoreGraphics.CGSize(width, height);
            _tabView.SetFrameSize(size);

            View.PreferredSize = size;
            View.SetFrameSize(size);

            View.AddSubview(_tabView);
        }

        /// <summary>
        /// For non-VNC connection types the VNC fields are reset and true is returned without
        /// asking the tabs. Otherwise the result is the base result ANDed with every tab's
        /// OnBeforeOKClick, so any false gives false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            bool result = base.OnBeforeOKClick();

            if (ConnectionModel.Connection.ConnectionType != ConnectionType.Vnc)
            {
                ConnectionModel.Connection.VNC.Host = string.Empty;
                ConnectionModel.Connection.VNC.Port = 0;
                ConnectionModel.Connection.VNC.Options = string.Empty;
                ConnectionModel.Connection.VNC.VNCType = VNCType.Default;
                ConnectionModel.Connection.VNC.ConfigFileName = string.Empty;

                return true;
            }

            _tabPages.ForEach(x =>
            {
                // The &= operator does not short-circuit, so every tab still runs its check after
                // an earlier one returns false.
                result &= x.ViewController.OnBeforeOKClick();
            });

            return result;
        }

        /// <summary>
        /// Returns false without touching the tabs when the base release fails. Otherwise it
        /// releases every tab that has a controller and returns true, whatever the tabs return.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _tabPages.ForEach(x =>
            {
                BaseSettingsViewController controller = x.ViewController;

                if (controller == null)
                {
                    return;
                }

                controller.Release();
            });


            return true;
        }

        /// <summary>
        /// Returns false if the base save fails, and returns true at once for non-VNC types. In Add
        /// mode an empty host shows an error and returns false, unless batch editing or a host
        /// repository is in use. Edit mode skips that check.
        /// </summary>
        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType,
            string connectionSubType)
        {
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
            {
                return false;
            }

            if (connectionType != ConnectionType.Vnc)
            {
                return true;
            }

            if (ConnectionEditMode == ConnectionEditMode.Add)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Connection.VNC.Host))
                {
                    if (!BatchEdit)
                    {
                        if (!ConnectionModel.UseHostRepository)
                        {
                            Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
                            return false;
                        }
                    }
                }
            }

            // Skipped in batch edit so each connection keeps its own host.
            if (!BatchEdit)
            {
                connection.VNC.Host = ConnectionModel.Connection.VNC.Host;
            }

            connection.VNC.Port = ConnectionModel.Connection.VNC.Port;

            if (!BatchEdit)
            {
                // AutomaticMode is true only for ManualCredentials. In that case user and password
                // are copied; in any other case both are cleared.
                if (AutomaticMode)
                {
                    connection.VNC.MsUser = ConnectionModel.Connection.VNC.MsUser;
                    connection.VNC.MsPassword = ConnectionModel.Connection.VNC.MsPassword;
                }
                else
                {
                    connection.VNC.MsUser = string.Empty;
                    connection.VNC.MsPassword = string.Empty;
                }
            }

            connection.VNC.Scaled = ConnectionModel.Connection.VNC.Scaled;

            connection.VNC.SelectDisplayMode = ConnectionModel.Connection.VNC.SelectDisplayMode;

            connection.VNC.FullScreen = ConnectionModel.Connection.VNC.FullScreen;
            // The settings tab gives a 1-based display number, while the stored index is
            // zero-based: display 1 becomes index 0, and display 3 becomes 2.
            connection.VNC.SelectDisplayIndex = _settingsTabController.DisplayValue - 1;

            connection.VNC.ViewOnly = ConnectionModel.Connection.VNC.ViewOnly;
            connection.VNC.RequestSharedSession = ConnectionModel.Connection.VNC.RequestSharedSession;
            connection.VNC.DisableClipboard = ConnectionModel.Connection.VNC.DisableClipboard;
            connection.VNC.AuthentificationType = ConnectionModel.Connection.VNC.AuthentificationType;
            connection.VNC.ARDSessionSelectRequestType = ConnectionModel.Connection.VNC.ARDSessionSelectRequestType;
            connection.VNC.MouseCursorMode = ConnectionModel.Connection.VNC.MouseCursorMode;
            connection.VNC.EmulateThreeButton = ConnectionModel.Connection.VNC.EmulateThreeButton;
            connection.VNC.SwapMouseButtons = ConnectionModel.Connection.VNC.SwapMouseButtons;
            connection.VNC.PreferredEncoding = ConnectionModel.Connection.VNC.PreferredEncoding;
            connection.VNC.CustomCompressionLevel = ConnectionModel.Connection.VNC.CustomCompressionLevel;
            connection.VNC.JPEGCompressionLevel = ConnectionModel.Connection.VNC.JPEGCompressionLevel;

            connection.VNC.RenderingEngineMac = ConnectionModel.Connection.VNC.RenderingEngineMac;
            
            connection.VNC.ARDAltKeySymbol = ConnectionModel.Connection.VNC.ARDAltKeySymbol;
            connection.VNC.CtrlKeySymbol = ConnectionModel.Connection.VNC.CtrlKeySymbol;
            connection.VNC.ShiftKeySymbol = ConnectionModel.Connection.VNC.ShiftKeySymbol;
            connection.VNC.WindowskeySymbol = ConnectionModel.Connection.VNC.WindowskeySymbol;
            connection.VNC.CommandKeySymbol = ConnectionModel.Connection.VNC.CommandKeySymbol;

            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the new edit mode into every tab so their own Add/Edit behaviour follows this
        /// controller.
        /// </summary>
        protected override void ConnectionEditModeChanged()
        {
            base.ConnectionEditModeChanged();

            foreach (var controller in _tabPages)
            {
                controller.ViewController.ConnectionEditMode = ConnectionEditMode;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the page whose label matches the selected tab item; Single throws if none or
        /// several match. The preferred size becomes that tab's preferred size plus 20 in width and
        /// 46 in height, so 400x300 becomes 420x346.
        /// </summary>
        private void UpdateForTabOnItemSelect()
        {
            var selectedTab = _tabPages.Single(x => x.Label == _tabView.Selected.Label);

            View.PreferredSize =
                new CoreGraphics.CGSize(selectedTab.ViewController.View.PreferredSize.Width + 20,
                    selectedTab.ViewController.View.PreferredSize.Height + 46);
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// False in batch edit. Otherwise true only when CredentialSourceModeValue has a value
        /// equal to ManualCredentials.
        /// </summary>
        private bool AutomaticMode
        {
            get
            {
                if (!BatchEdit)
                {
                    return ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == CredentialSourceMode.ManualCredentials;
                }

                return false;
            }
        }

        #endregion
    }
}
