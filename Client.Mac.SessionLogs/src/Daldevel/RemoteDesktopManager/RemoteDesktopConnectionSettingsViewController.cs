/*
 * Edits the settings of a Remote Desktop connection on macOS through a tab view with seven pages,
 * each one a child settings controller built from the same type descriptor. LoadView binds every
 * child's ConnectionModel to this controller's connectionModel key, so all tabs read and write one
 * shared model. On OK, OnBeforeOKClick validates this controller and then each tab.
 * SaveConnectionFromControls then copies the model's values into the target Connection, with
 * several groups gated on switches held by the general, programs and connection tabs. Batch
 * editing changes how the type fields load and how the host and port are merged into the Url.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Business;
    using System.Linq;
    using Client;
    using Properties;
    using Foundation;
    using AppKit;
    using CoreGraphics;
    using Daldevel.Utils;

    /// <summary>
    /// The attribute ties this editor to RDPConnectionTypeDescriptor, the same type whose
    /// DefaultPort MergePortInUrl compares against.
    /// </summary>
    [EditorForTypeDescriptor(typeof(Business.RDPConnectionTypeDescriptor))]
    public class RemoteDesktopConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Variables Privées

        /// <summary>
        /// Kept in a field as well as in the page array because SaveConnectionFromControls reads
        /// GatewayEnabled from it.
        /// </summary>
        private readonly RemoteDesktopConnectionConnectionTabViewController _connectionTab;
        /// <summary>
        /// Kept in a field because saving reads LoginEnabled and EditTypeInBatch from it.
        /// </summary>
        private readonly RemoteDesktopConnectionGeneralTabViewController _generalTab;
        /// <summary>
        /// Kept in a field because saving reads AlternateShellEnabled and AfterLoginProgramEnabled
        /// from it.
        /// </summary>
        private readonly RemoteDesktopConnectionProgramsTabViewController _programTab;
        /// <summary>
        /// Page order here sets the order of the tabs in the view, and the order in which pages are
        /// validated and released.
        /// </summary>
        private readonly TabPage<BaseSettingsViewController>[] _tabPages;
        /// <summary>
        /// Created in LoadView, not in the constructor.
        /// </summary>
        private NSTabView _tabView;



        #endregion

        #region Constructeurs

        /// <summary>
        /// The handle and coder constructors leave all tab fields null; only the descriptor
        /// constructor builds the pages.
        /// </summary>
        public RemoteDesktopConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Passes an empty nib name and the main bundle to the base; the tabs are built from the
        /// base's ConnectionTypeDescriptor once the base constructor has run.
        /// </summary>
        public RemoteDesktopConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            // These three controllers are created first so that the same instances go into both
            // the fields and the page array.
            _generalTab = new RemoteDesktopConnectionGeneralTabViewController(ConnectionTypeDescriptor);
            _connectionTab = new RemoteDesktopConnectionConnectionTabViewController(ConnectionTypeDescriptor);
            _programTab = new RemoteDesktopConnectionProgramsTabViewController(ConnectionTypeDescriptor);

            // The display, resources, experience and advanced controllers live only in this array,
            // since saving reads no switch from them.
            _tabPages = new[]
                           {
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbGeneral                  , _generalTab                                                                   )              ,
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbDisplay                  , new RemoteDesktopConnectionDisplayTabViewController(ConnectionTypeDescriptor) )              ,
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbRDPResources             , new RemoteDesktopConnectionResourcesTabViewController(ConnectionTypeDescriptor))              ,
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbPrograms                 , _programTab                                                                   )              ,
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbExperience               , new RemoteDesktopConnectionExperienceTabViewController(ConnectionTypeDescriptor))              ,
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbConnection               , _connectionTab                                                                )              ,
                   new TabPage<BaseSettingsViewController>   (  UIResources.gbAdvanced                 , new RemoteDesktopConnectionAdvancedTabViewController(ConnectionTypeDescriptor))              ,
               };
        }
        #endregion

        /// <summary>
        /// Reads the type from the shared model's connection, not from a Connection passed in, so
        /// OnBeforeOKClick decides by what the model holds.
        /// </summary>
        private ConnectionType ConnectionType => ConnectionModel.Connection.ConnectionType;

        public override void LoadConnectionInControls(Business.Connection connection)
        {
            // The base load runs first; the batch block then overrides the type selection and the
            // Hyper-V and Azure fields.
            base.LoadConnectionInControls(connection);

            // Special processing for batch editing
            if (BatchEdit)
            {
                // Finds the entry in AvailableRDPTypes whose integer Value equals the connection's
                // RDPType cast to int; FirstOrDefault leaves RDPTypeValue null when none matches.
                ConnectionModel.RDPConnection.RDPTypeValue = ConnectionModel.RDPConnection.AvailableRDPTypes.ToManagedArray<global::Client.Scaffolds.EnumValueModel>().FirstOrDefault(cc => cc.Value == (int)connection.RDP.RDPType);

                // These identifiers are copied straight from the loaded connection into the RDP
                // model.
                ConnectionModel.RDPConnection.HyperVInstanceID = connection.RDP.HyperVInstanceID;
                ConnectionModel.RDPConnection.AzureRoleName = connection.RDP.AzureRoleName;
                ConnectionModel.RDPConnection.AzureInstanceID = connection.RDP.AzureInstanceID;
            }
        }

        public override void LoadView()
        {
            // The root view starts with a default frame; its size is set below from the largest
            // tab.
            View = new BaseView();

            _tabView = new NSTabView();
            _tabView.Frame = View.Frame;
            // The tab view resizes with its parent in both directions.
            _tabView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // Running maxima of the tabs' preferred sizes, starting at zero so that a page with no
            // controller adds nothing.
            nfloat maxHeight = 0;
            nfloat maxWidth = 0;

            _tabPages.ForEach(tabPage =>
            {
                var tabItem = new NSTabViewItem();
                // The page's resource label becomes the tab title.
                tabItem.Label = tabPage.Label;

                if (tabPage.ViewController != null)
                {
                    // Binding happens before View is read, so the child controller gets the shared
                    // model before its view is created.
                    tabPage.ViewController.Bind("ConnectionModel".ToNSString(), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
                    var baseView = tabPage.ViewController.View;

                    tabItem.View = baseView;

                    // Width and height are tracked separately: pages of 400x300 and 500x250 give
                    // 500x300, larger than either page.
                    if (baseView.PreferredSize.Height > maxHeight)
                        maxHeight = baseView.PreferredSize.Height;
                    if (baseView.PreferredSize.Width > maxWidth)
                        maxWidth = baseView.PreferredSize.Width;
                }

                // Pages without a controller are still added, as a labelled tab with no view.
                _tabView.Add(tabItem);
            });

            var size = new CGSize(maxWidth, maxHeight);

            // The same size goes to the tab view and the root view, and is stored as PreferredSize
            // for whatever hosts this controller.
            _tabView.SetFrameSize(size);
            View.PreferredSize = size;
            View.SetFrameSize(size);
            View.AddSubview(_tabView);
        }

        public override bool OnBeforeOKClick()
        {
            // Any type other than RDPConfigured clears the model's Url and passes, skipping the
            // base check and every tab check.
            if (ConnectionType != ConnectionType.RDPConfigured)
            {
                ConnectionModel.Url = string.Empty;
                return true;
            }

            bool ok;
            ok = base.OnBeforeOKClick();

            // The &= operator does not short-circuit, so every tab's check runs even after an
            // earlier one has failed.
            _tabPages.ForEach(tabPage =>
            {
                ok &= tabPage.ViewController.OnBeforeOKClick();
            });

            // The host and resolution checks run only once the base and every tab have passed.
            if (!ok)
                return false;

            if (ConnectionEditMode == ConnectionEditMode.Edit)
            {
                // A missing host is reported only in Edit mode; other edit modes skip both checks
                // below.
                if (string.IsNullOrEmpty(ConnectionModel.Host))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheRemoteDesktopHostUrlIsRequired, false);
                    return false;
                }
            }

            if (ConnectionEditMode == ConnectionEditMode.Edit)
            {
                // When ScreenSizeValue is 21, both custom dimensions must be non-zero; 1280 by 0
                // is rejected with the resolution message.
                if (ConnectionModel.ScreenSizeValue.Value == 21)
                {
                    if (ConnectionModel.RDPConnection.CustomWidth == 0 || ConnectionModel.RDPConnection.CustomHeight == 0)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.RemoteDesktopResolutionIsNotValid, false);
                        return false;
                    }
                }
            }
            // ok is true here, since every false result has already returned.
            return ok;
        }

        public override bool Release()
        {
            // If the base refuses to release, the tab controllers are left untouched and false is
            // returned.
            if (!base.Release())
                return false;

            _tabPages.ForEach(tabPage =>
                {
                    // Controllers are released in page order; a null controller is skipped.
                    tabPage.ViewController?.Release();
                });

            return true;
        }

        public override bool SaveConnectionFromControls(Business.Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            // Returns false only when the base save fails; every path after it returns true.
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
                return false;

            // Uses the type passed in, not the model's; a non-configured type clears the Url and
            // leaves the rest of the connection as the base saved it.
            if (connectionType != ConnectionType.RDPConfigured)
            {
                connection.Url = string.Empty;
                return true;
            }

            // Url
            if (!BatchEdit)
            {
                // Outside batch edit, a port typed in the host field, for example srv:3390, wins
                // over RDPPort. ExtractPort's second argument is the result when no port is found,
                // and any result below 1 falls back to RDPPort.
                var port = BusinessHelper.ExtractPort(ConnectionModel.RDPHost.Trim(), -1);
                if (port > 0)
                {
                    // The port is removed from the host and added back through MergePortInUrl, so
                    // a default port is left out of the Url.
                    connection.Url = MergePortInUrl(BusinessHelper.TrimPort(ConnectionModel.RDPHost.Trim()), port);
                }
                else
                {
                    connection.Url = MergePortInUrl(BusinessHelper.TrimPort(ConnectionModel.RDPHost.Trim()), ConnectionModel.RDPPort);
                }
            }
            else if (ConnectionModel.RDPPort >= 0)
            {
                // user is editing in batch mode and put a value for the port
                connection.Url = MergePortInUrl(BusinessHelper.TrimPort(connection.Url), ConnectionModel.RDPPort);
            }

            // Login
            if (_generalTab.LoginEnabled)
            {
                // Credentials are copied only when the general tab enables login; otherwise the
                // connection keeps the ones it already has.
                connection.RDP.UserName = ConnectionModel.Connection.RDP.UserName;
                connection.RDP.Domain = ConnectionModel.Connection.RDP.Domain;
                connection.RDP.Password = ConnectionModel.Connection.RDP.Password;
            }

            // Console
            connection.Console = ConnectionModel.Connection.Console;
            connection.PromptCredentials = ConnectionModel.Connection.PromptCredentials;

            // In batch edit the type and its related fields are written only when the general tab
            // asks to edit the type, so the other connections keep their own type.
            if (!BatchEdit || _generalTab.EditTypeInBatch)
            {
                connection.RDP.RDPType = ConnectionModel.Connection.RDP.RDPType;
                // Each case blanks the other type's identifiers: Azure clears the Hyper-V ID,
                // Hyper-V clears the Azure role name, and Normal clears both. Any other type
                // changes none of them.
                switch (connection.RDP.RDPType)
                {
                    case RDPType.Azure:
                        connection.RDP.HyperVInstanceID = string.Empty;
                        connection.RDP.AzureRoleName = ConnectionModel.Connection.RDP.AzureRoleName;
                        connection.RDP.AzureInstanceID = ConnectionModel.Connection.RDP.AzureInstanceID;
                        break;
                    case RDPType.HyperV:
                        connection.RDP.AzureRoleName = string.Empty;
                        connection.RDP.HyperVInstanceID = ConnectionModel.Connection.RDP.HyperVInstanceID;
                        break;
                    case RDPType.Normal:
                        connection.RDP.HyperVInstanceID = string.Empty;
                        connection.RDP.AzureRoleName = string.Empty;
                        break;
                }

                // The legacy engine flag belongs to the same gated group as the type.
                connection.RDP.UseLegacyRDPEngineMac = ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac;
            }

            // Display
            connection.ScreenSize = ConnectionModel.Connection.ScreenSize;
            // The display, keyboard and resource values below are copied without checking batch
            // mode.
            connection.RDP.Centered = ConnectionModel.Connection.RDP.Centered;
            connection.RDP.CustomWidth = ConnectionModel.Connection.RDP.CustomWidth;
            connection.RDP.CustomHeight = ConnectionModel.Connection.RDP.CustomHeight;
            connection.RDP.ScreenSizingMode = ConnectionModel.Connection.RDP.ScreenSizingMode;
            connection.Span = ConnectionModel.Connection.Span;
            connection.RDP.MultiMonitors = ConnectionModel.Connection.RDP.MultiMonitors;
            connection.RDP.UseWinposstr = ConnectionModel.Connection.RDP.UseWinposstr;
            connection.RDP.AccomodateWindowChromeMac = ConnectionModel.Connection.RDP.UseWinposstr;
            connection.RDP.Winposstr = ConnectionModel.Connection.RDP.Winposstr;
            connection.ScreenColor = ConnectionModel.Connection.ScreenColor;
            connection.RDP.DesktopScalingLevel = ConnectionModel.Connection.RDP.DesktopScalingLevel;
            connection.RDP.DeviceScalingLevel = ConnectionModel.Connection.RDP.DeviceScalingLevel;
            connection.RDP.AccomodateWindowChromeMac = ConnectionModel.Connection.RDP.AccomodateWindowChromeMac;
            connection.SoundHook = ConnectionModel.Connection.SoundHook;
            connection.RDP.AudioCaptureRedirectionMode = ConnectionModel.Connection.RDP.AudioCaptureRedirectionMode;
            connection.RDP.KeyboardLayoutStr = ConnectionModel.Connection.RDP.KeyboardLayoutStr;
            connection.RDP.SendInputAsUnicode = ConnectionModel.Connection.RDP.SendInputAsUnicode;
            connection.RDP.WindowsKeyPassthroughMac = ConnectionModel.Connection.RDP.WindowsKeyPassthroughMac;
            connection.RDP.InvertHungarianCharactersMac = ConnectionModel.Connection.RDP.InvertHungarianCharactersMac;
            connection.RDP.WindowsKeyCutPasteMac = ConnectionModel.Connection.RDP.WindowsKeyCutPasteMac;
            connection.RDP.SendNumLockAfterConnect = ConnectionModel.Connection.RDP.SendNumLockAfterConnect;
            connection.RDP.AlternateKeyMask = ConnectionModel.Connection.RDP.AlternateKeyMask;
            connection.RDP.CommandKeyMask = ConnectionModel.Connection.RDP.CommandKeyMask;
            connection.RDP.ControlKeyMask = ConnectionModel.Connection.RDP.ControlKeyMask;
            connection.RDP.ShiftKeyMask = ConnectionModel.Connection.RDP.ShiftKeyMask;

            //Resources
            connection.UsesPrinters = ConnectionModel.Connection.UsesPrinters;
            connection.UsesSerialPorts = ConnectionModel.Connection.UsesSerialPorts;
            connection.UsesHardDrives = ConnectionModel.Connection.UsesHardDrives;
            connection.RDP.RedirectRootMac = ConnectionModel.Connection.RDP.RedirectRootMac;
            connection.RDP.RedirectHomeMac = ConnectionModel.Connection.RDP.RedirectHomeMac;
            connection.RDP.RedirectDrivesMac = ConnectionModel.Connection.RDP.RedirectDrivesMac;
            // The drive list is copied only when drive redirection is on; otherwise it is set to
            // null.
            if (ConnectionModel.Connection.RDP.RedirectDrivesMac)
            {
                // CommitChanges runs before the list is read from the model; its result is
                // discarded.
                var _ = ConnectionModel.RDPConnection.CommitChanges();
                connection.RDP.RedirectedDrivesMac = ConnectionModel.Connection.RDP.RedirectedDrivesMac;
            }
            else
            {
                connection.RDP.RedirectedDrivesMac = null;
            }
            connection.UsesClipboard = ConnectionModel.Connection.UsesClipboard;
            connection.UsesSmartDevices = ConnectionModel.Connection.UsesSmartDevices;

            // Programs
            if (_programTab.AlternateShellEnabled)
            {
                // With the alternate shell switched off, both the shell and its working directory
                // are saved as empty.
                connection.ShellWorkingDirectory = ConnectionModel.Connection.ShellWorkingDirectory;
                connection.AlternateShell = ConnectionModel.Connection.AlternateShell;
            }
            else
            {
                connection.ShellWorkingDirectory = string.Empty;
                connection.AlternateShell = string.Empty;
            }

            // RemoteApp settings are copied regardless of the alternate shell switch.
            connection.RDP.RemoteApp = ConnectionModel.Connection.RDP.RemoteApp;
            connection.RDP.RemoteApplicationProgram = ConnectionModel.Connection.RDP.RemoteApplicationProgram;
            connection.RDP.RemoteApplicationCmdLine = ConnectionModel.Connection.RDP.RemoteApplicationCmdLine;

            if (!_programTab.AfterLoginProgramEnabled)
            {
                // Clears the value in the shared model itself, so the copy below saves an empty
                // program and the model matches the saved connection.
                ConnectionModel.Connection.RDP.AfterLoginProgram = string.Empty;
            }
            connection.RDP.AfterLoginProgram = ConnectionModel.Connection.RDP.AfterLoginProgram;
            connection.RDP.AfterLoginDelay = ConnectionModel.Connection.RDP.AfterLoginDelay;

            connection.RDP.Compression = ConnectionModel.Connection.RDP.Compression;
            connection.AutoReconnection = ConnectionModel.Connection.AutoReconnection;
            connection.RDP.AutoReconnectionAttempts = ConnectionModel.Connection.RDP.AutoReconnectionAttempts;

            // Experience
            connection.RDP.ConnectionType = ConnectionModel.Connection.RDP.ConnectionType;
            connection.DisableWallpaper = ConnectionModel.Connection.DisableWallpaper;
            connection.FontSmoothing = ConnectionModel.Connection.FontSmoothing;
            connection.DesktopComposition = ConnectionModel.Connection.DesktopComposition;

            connection.DisableBitmapCache = ConnectionModel.Connection.DisableBitmapCache;
            connection.DisableFullWindowDrag = ConnectionModel.Connection.DisableFullWindowDrag;
            connection.DisableMenuAnims = ConnectionModel.Connection.DisableMenuAnims;
            connection.DisableThemes = ConnectionModel.Connection.DisableThemes;
            connection.RDP.CompressionLevel = ConnectionModel.Connection.RDP.CompressionLevel;

            // Gateway
            connection.AuthentificationLevel = ConnectionModel.Connection.AuthentificationLevel;
            // Authentication settings are saved whether or not the gateway is enabled.
            connection.RDP.NetworkLevelAuthentication = ConnectionModel.Connection.RDP.NetworkLevelAuthentication;
            connection.RDP.TlsSecurity = ConnectionModel.Connection.RDP.TlsSecurity;

            // Gateway settings are written only when the connection tab enables the gateway;
            // otherwise the connection keeps its previous gateway values.
            if (_connectionTab.GatewayEnabled)
            {
                connection.RDP.GatewayHostname = ConnectionModel.Connection.RDP.GatewayHostname;
                connection.RDP.PromptCredentialOnce = ConnectionModel.Connection.RDP.PromptCredentialOnce;
                connection.RDP.PingForGateway = ConnectionModel.Connection.RDP.PingForGateway;
                connection.RDP.GatewayCredentialsSource = ConnectionModel.Connection.RDP.GatewayCredentialsSource;
                connection.RDP.GatewayProfileUsageMethod = ConnectionModel.Connection.RDP.GatewayProfileUsageMethod;
                connection.RDP.GatewayUsageMethod = ConnectionModel.Connection.RDP.GatewayUsageMethod;

                // Credentials, the credential connection ID and the transport are copied only when
                // GatewayUseThese is set on the model.
                if (ConnectionModel.RDPConnection.GatewayUseThese)
                {
                    connection.RDP.GatewayUserName = ConnectionModel.Connection.RDP.GatewayUserName;
                    connection.RDP.GatewayDomain = ConnectionModel.Connection.RDP.GatewayDomain;
                    connection.RDP.GatewayPassword = ConnectionModel.Connection.RDP.GatewayPassword;

                    connection.RDP.GatewayCredentialConnectionID = ConnectionModel.Connection.RDP.GatewayCredentialConnectionID;
                    connection.RDP.FreeRDPGatewayTransport = ConnectionModel.Connection.RDP.FreeRDPGatewayTransport;
                }
            }

            // Advanced
            connection.RDP.LoadBalanceInfo = ConnectionModel.Connection.RDP.LoadBalanceInfo;
            // Advanced options are copied without any switch.
            connection.RDP.PreResolveHostname = ConnectionModel.Connection.RDP.PreResolveHostname;

            connection.ApplicationIntegrationMode = ConnectionModel.Connection.ApplicationIntegrationMode;
            connection.RDP.RDPLogOffWhenDisconnecting = ConnectionModel.Connection.RDP.RDPLogOffWhenDisconnecting;
            connection.RDP.RestrictedAdminMode = ConnectionModel.Connection.RDP.RestrictedAdminMode;
            connection.RDP.RenderingEngineMac = ConnectionModel.Connection.RDP.RenderingEngineMac;
            connection.RDP.FreeRDPCodecLevel = ConnectionModel.Connection.RDP.FreeRDPCodecLevel;

            return true;
        }

        protected override void ConnectionEditModeChanged()
        {
            base.ConnectionEditModeChanged();

            // Passes the new mode to every page, so each tab holds the same mode as this
            // controller.
            foreach (var baseTab in _tabPages)
            {
                baseTab.ViewController.ConnectionEditMode = ConnectionEditMode;
            }
        }

        /// <summary>
        /// Merge an url in ip:port and a port value.
        /// </summary>
        /// <param name="url">The connection url.</param>
        /// <param name="port">The port.</param>
        /// <returns>Returns the merged url.</returns>
        private string MergePortInUrl(string url, int port)
        {
            // Ports below 1 and the descriptor's DefaultPort leave the url unchanged: host with
            // 3390 gives host:3390, and host with 0 gives host. In batch edit a RDPPort of 0
            // therefore strips the port from the existing Url, while a negative one skips the
            // merge entirely.
            if (port < 1 || port == RDPConnectionTypeDescriptor.DefaultPort)
                return url;

            // The port follows the url after a colon, as ExtractPort reads it back.
            return url + ":" + port;
        }
    }
}
