/*
 * Edits the RDP settings of a connection through seven tab controllers, all built around the same
 * ConnectionTypeDescriptor and listed in tabs in display order. LoadView shows them in an
 * NSTabView that is sized to the largest preferred width and the largest preferred height found
 * among the tab views. On OK, OnBeforeOKClick validates the base controller and every tab, then
 * checks the host and a custom resolution in edit mode. SaveConnectionFromControls then copies the
 * values from ConnectionModel.Connection onto the target connection and builds its Url from host
 * and port. For any type other than RDP, both methods only clear the Url.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The general, programs and connection tabs are kept in fields because
    /// SaveConnectionFromControls reads their LoginEnabled, EditTypeInBatch, AlternateShellEnabled,
    /// AfterLoginProgramEnabled and GatewayEnabled flags. The other four tabs can be reached only
    /// through tabs.
    /// </summary>
    [EditorForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
    public  class RemoteDesktopConnectionSettingsViewController : BaseSettingsViewController
    {
        readonly RemoteDesktopConnectionConnectionTabViewController vc_connection_tab;
        readonly RemoteDesktopConnectionGeneralTabViewController vc_general_tab;
        readonly RemoteDesktopConnectionProgramsTabViewController vc_programs_tab;
        /// <summary>
        /// Only the descriptor constructor fills these fields. The IntPtr and NSCoder constructors
        /// leave them at their defaults.
        /// </summary>
        readonly TabPage<BaseSettingsViewController>[] tabs;
        NSTabView tabview;

        public RemoteDesktopConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        /// <summary>
        /// Each tab controller receives the same ConnectionTypeDescriptor instance that this
        /// controller holds.
        /// </summary>
        public RemoteDesktopConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, NSBundle.MainBundle )
        {
            vc_general_tab = new RemoteDesktopConnectionGeneralTabViewController(this.ConnectionTypeDescriptor);
            vc_connection_tab = new RemoteDesktopConnectionConnectionTabViewController(this.ConnectionTypeDescriptor);
            vc_programs_tab = new RemoteDesktopConnectionProgramsTabViewController(this.ConnectionTypeDescriptor);

            // LoadView adds the tabs in this order, so the order of the array is the order shown
            // on screen.
            this.tabs = new TabPage<BaseSettingsViewController>[]
            {
                new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, this.vc_general_tab),
                new TabPage<BaseSettingsViewController>(UIResources.gbDisplay, new RemoteDesktopConnectionDisplayTabViewController(this.ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbRDPResources, new RemoteDesktopConnectionResourcesTabViewController(this.ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbPrograms, this.vc_programs_tab),
                new TabPage<BaseSettingsViewController>(UIResources.gbExperience, new RemoteDesktopConnectionExperienceTabViewController(this.ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbConnection, this.vc_connection_tab),
                new TabPage<BaseSettingsViewController>(UIResources.gbAdvanced, new RemoteDesktopConnectionAdvancedTabViewController(this.ConnectionTypeDescriptor))
            };
        }

        /// <summary>
        /// OnBeforeOKClick uses this to tell RDP from any other type. SaveConnectionFromControls
        /// uses its connectionType parameter instead.
        /// </summary>
        ConnectionType ConnectionType => this.ConnectionModel.Connection.ConnectionType;

        #region Public Methods

        public override void LoadView ()
        {
            // The view is built in code rather than loaded from a nib; the base constructor was
            // given an empty nib name.
            this.View = new BaseView();

            this.tabview = new NSTabView();
            // This frame is only a starting value, because the tab view is resized once every tab
            // has been measured.
            this.tabview.Frame = this.View.Frame;
            this.tabview.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // These hold the running maximum of the preferred sizes. If no tab has a view
            // controller, both stay at zero and the content size is 0×0.
            nfloat height = 0, width = 0;

            this.tabs.ForEach(x =>
            {
                NSTabViewItem tab = new NSTabViewItem();
                tab.Label = x.Label;

                if (x.ViewController != null)
                {
                    x.ViewController.Bind(nameof(NSTabViewItem.View).ToNSString(), this, nameof(NSTabViewItem.View), ObjectHelper.NSDictionaryEmpty);

                    var view = x.ViewController.View;
                    tab.View = view;

                    // Width and height are taken as maxima separately, so they can come from
                    // different tabs. For example, tabs preferring 400×300 and 350×420 give a
                    // content size of 400×420.
                    if (view.PreferredSize.Height > height)
                    {
                        height = view.PreferredSize.Height;
                    }

                    if (view.PreferredSize.Width > width)
                    {
                        width = view.PreferredSize.Width;
                    }
                }

                this.tabview.Add(tab);
            });
              
            // The same size is given to the tab view, to the root view's PreferredSize and to the
            // root view's frame. Anything that reads PreferredSize therefore sees the size of the
            // largest tab.
            var contentSize = new CoreGraphics.CGSize( width, height);
            this.tabview.SetFrameSize(contentSize);
            this.View.PreferredSize = contentSize;
            this.View.SetFrameSize(contentSize);

            this.View.AddSubview(this.tabview);
        }
         
        public override bool OnBeforeOKClick ()
        {
            // A type other than RDP is accepted straight away with an empty Url, and none of the
            // tab validation runs.
            if (this.ConnectionType != ConnectionType.RDP)
            {
                this.ConnectionModel.Url = string.Empty;
                return true;
            }

            bool valid = base.OnBeforeOKClick();
            // The non-short-circuit &= makes every tab's OnBeforeOKClick run even after an earlier
            // check has failed. If the base check returns false, all seven tabs still validate,
            // but the overall result stays false.
            this.tabs.ForEach(x => valid &= x.ViewController.OnBeforeOKClick());
            if (!valid)
            {
                return false;
            }

            // The host is required only in Edit mode, and only when the host repository is not in
            // use.
            if (this.ConnectionEditMode == ConnectionEditMode.Edit)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Host))
                {
                    if (!this.ConnectionModel.UseHostRepository)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
                        return false;
                    }
                }
            }

            if (this.ConnectionEditMode == ConnectionEditMode.Edit)
            {
                // A custom screen size needs a width and a height that are both non-zero. For
                // example, Custom with 1024×0 is rejected and an error is shown.
                if (this.ConnectionModel.ScreenSizeValue.Value == (int)Business.ConnectionScreenSize.Custom)
                {
                    if (this.ConnectionModel.RDPConnection.CustomWidth == 0 || this.ConnectionModel.RDPConnection.CustomHeight == 0)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.RemoteDesktopResolutionIsNotValid);
                        return false;
                    }
                }
            }


            // Every failing path has already returned, so valid is true at this point.
            return valid;
        }

        public override bool Release()
        {
            // If the base refuses to release, the tabs are left as they are. Tab controllers are
            // released only after the base has succeeded.
            if (!base.Release())
            {
                return false;
            }

            // The null-conditional call skips a tab whose view controller is null.
            this.tabs.ForEach(x => x.ViewController?.Release());

            return true;
        }

        /// <summary>
        /// Values are always read from this.ConnectionModel.Connection and written to the
        /// connection that was passed in, so the target can be a different object from the one the
        /// controls edit.
        /// </summary>
        public override bool SaveConnectionFromControls(Business.Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
            {
                return false;
            }

            // For a type other than RDP, the only change beyond the base save is an empty Url.
            if (connectionType != ConnectionType.RDP)
            {
                connection.Url = string.Empty;
                return true;
            }

            // In a single edit, the Url is rebuilt from RDPHost. A port that ExtractPort finds in
            // the trimmed host text, when greater than zero, takes precedence over RDPPort. Either
            // way the host part is passed through TrimPort before ComputeUrl joins it with the
            // chosen port.
            if (!BatchEdit)
            {
                int portFormat = BusinessHelper.ExtractPort(ConnectionModel.RDPHost.Trim());
                if (portFormat > 0) //Allow host:port format
                {
                    connection.Url = ComputeUrl(BusinessHelper.TrimPort(ConnectionModel.RDPHost.Trim()), portFormat);
                }
                else
                {
                    connection.Url = ComputeUrl(BusinessHelper.TrimPort(ConnectionModel.RDPHost.Trim()), ConnectionModel.RDPPort);
                }
            }
            else
            {
                // In batch edit, the existing Url keeps its host and is given the batch port only
                // when RDPPort is zero or more. A negative RDPPort leaves the Url untouched.
                // RDPPort 0 makes ComputeUrl return the bare host, which drops any port.
                if (ConnectionModel.RDPPort >= 0)
                {
                    connection.Url = ComputeUrl(BusinessHelper.TrimPort(connection.Url), ConnectionModel.RDPPort);
                }
            }

            // When login is disabled on the general tab, the target keeps its own user name,
            // domain and password.
            if (this.vc_general_tab.LoginEnabled)
            {
                connection.RDP.UserName = this.ConnectionModel.Connection.RDP.UserName;
                connection.RDP.Domain = this.ConnectionModel.Connection.RDP.Domain;
                connection.RDP.Password = this.ConnectionModel.Connection.RDP.Password;
            }

            connection.Console = this.ConnectionModel.Connection.Console;
            connection.PromptCredentials = this.ConnectionModel.Connection.PromptCredentials;

            // The RDP type is written in a single edit, or in batch edit only when the general tab
            // allows editing the type. The switch clears the identifier fields that the chosen
            // type does not use. A value not listed in the switch changes none of them.
            if (!BatchEdit || vc_general_tab.EditTypeInBatch)
            {
                connection.RDP.RDPType = this.ConnectionModel.Connection.RDP.RDPType;
                switch (connection.RDP.RDPType)
                {
                    case RDPType.Azure:
                        connection.RDP.HyperVInstanceID = string.Empty;
                        connection.RDP.AzureRoleName = this.ConnectionModel.Connection.RDP.AzureRoleName;
                        connection.RDP.AzureInstanceID = this.ConnectionModel.Connection.RDP.AzureInstanceID;
                        break;
                    case RDPType.HyperV:
                        connection.RDP.AzureRoleName = string.Empty;
                        connection.RDP.HyperVInstanceID = this.ConnectionModel.Connection.RDP.HyperVInstanceID;
                        break;
                    case RDPType.Normal:
                        connection.RDP.HyperVInstanceID = string.Empty;
                        connection.RDP.AzureRoleName = string.Empty;
                        break;
                }

                connection.RDP.UseLegacyRDPEngineMac = this.ConnectionModel.Connection.RDP.UseLegacyRDPEngineMac;
            }

            connection.ScreenSize = this.ConnectionModel.Connection.ScreenSize;
            connection.RDP.Centered = this.ConnectionModel.Connection.RDP.Centered;
            connection.RDP.CustomWidth = this.ConnectionModel.Connection.RDP.CustomWidth;
            connection.RDP.CustomHeight = this.ConnectionModel.Connection.RDP.CustomHeight;
            connection.RDP.ScreenSizingMode = this.ConnectionModel.Connection.RDP.ScreenSizingMode;

            connection.Span = this.ConnectionModel.Connection.Span;
            connection.RDP.MultiMonitors = this.ConnectionModel.Connection.RDP.MultiMonitors;
            connection.RDP.UseWinposstr = this.ConnectionModel.Connection.RDP.UseWinposstr;
            connection.RDP.AccomodateWindowChromeMac = this.ConnectionModel.Connection.RDP.UseWinposstr;
            connection.RDP.Winposstr = this.ConnectionModel.Connection.RDP.Winposstr;
            connection.ScreenColor = this.ConnectionModel.Connection.ScreenColor;
            connection.RDP.DesktopScalingLevel = this.ConnectionModel.Connection.RDP.DesktopScalingLevel;
            connection.RDP.DeviceScalingLevel = this.ConnectionModel.Connection.RDP.DeviceScalingLevel;
            connection.RDP.AccomodateWindowChromeMac = this.ConnectionModel.Connection.RDP.AccomodateWindowChromeMac;

            connection.SoundHook = this.ConnectionModel.Connection.SoundHook;
            connection.RDP.AudioCaptureRedirectionMode = this.ConnectionModel.Connection.RDP.AudioCaptureRedirectionMode;


            connection.RDP.KeyboardLayoutStr = this.ConnectionModel.Connection.RDP.KeyboardLayoutStr;
            connection.RDP.SendInputAsUnicode = this.ConnectionModel.Connection.RDP.SendInputAsUnicode;
            connection.RDP.WindowsKeyPassthroughMac = this.ConnectionModel.Connection.RDP.WindowsKeyPassthroughMac;
            connection.RDP.InvertHungarianCharactersMac = this.ConnectionModel.Connection.RDP.InvertHungarianCharactersMac;
            connection.RDP.WindowsKeyCutPasteMac = this.ConnectionModel.Connection.RDP.WindowsKeyCutPasteMac;
            connection.RDP.SendNumLockAfterConnect = this.ConnectionModel.Connection.RDP.SendNumLockAfterConnect;
            connection.RDP.AlternateKeyMask = this.ConnectionModel.Connection.RDP.AlternateKeyMask;
            connection.RDP.CommandKeyMask = this.ConnectionModel.Connection.RDP.CommandKeyMask;
            connection.RDP.ControlKeyMask = this.ConnectionModel.Connection.RDP.ControlKeyMask;
            connection.RDP.ShiftKeyMask = this.ConnectionModel.Connection.RDP.ShiftKeyMask;


            connection.UsesPrinters = this.ConnectionModel.Connection.UsesPrinters;
            connection.UsesSerialPorts = this.ConnectionModel.Connection.UsesSerialPorts;
            connection.UsesHardDrives = this.ConnectionModel.Connection.UsesHardDrives;
            connection.RDP.RedirectRootMac = this.ConnectionModel.Connection.RDP.RedirectRootMac;
            connection.RDP.RedirectHomeMac = this.ConnectionModel.Connection.RDP.RedirectHomeMac;
            connection.RDP.RedirectDrivesMac = this.ConnectionModel.Connection.RDP.RedirectDrivesMac;
            // CommitChanges runs before the drive list is read on the next line. When drive
            // redirection is off, the target's list is set to null instead of being copied.
            if (this.ConnectionModel.Connection.RDP.RedirectDrivesMac)
            {
                this.ConnectionModel.RDPConnection.CommitChanges();
                connection.RDP.RedirectedDrivesMac = this.ConnectionModel.Connection.RDP.RedirectedDrivesMac;
            }
            else
            {
                connection.RDP.RedirectedDrivesMac = null;
            }

            connection.UsesClipboard = this.ConnectionModel.Connection.UsesClipboard;
            connection.UsesSmartDevices = this.ConnectionModel.Connection.UsesSmartDevices;
            
            // With the alternate shell disabled, both shell fields are reset to empty rather than
            // left with their old values.
            if (this.vc_programs_tab.AlternateShellEnabled)
            {
                connection.ShellWorkingDirectory = this.ConnectionModel.Connection.ShellWorkingDirectory;
                connection.AlternateShell = this.ConnectionModel.Connection.AlternateShell;
            }
            else
            {
                connection.ShellWorkingDirectory = string.Empty;
                connection.AlternateShell = string.Empty;
            }

            connection.RDP.RemoteApp = this.ConnectionModel.Connection.RDP.RemoteApp;
            connection.RDP.RemoteApplicationProgram = this.ConnectionModel.Connection.RDP.RemoteApplicationProgram;
            connection.RDP.RemoteApplicationCmdLine = this.ConnectionModel.Connection.RDP.RemoteApplicationCmdLine;

            // The model itself is cleared here, so the model and the target both end with an empty
            // program. AfterLoginDelay is copied in either case.
            if (!this.vc_programs_tab.AfterLoginProgramEnabled)
            {
                this.ConnectionModel.Connection.RDP.AfterLoginProgram = string.Empty;
            }

            connection.RDP.AfterLoginProgram = this.ConnectionModel.Connection.RDP.AfterLoginProgram;
            connection.RDP.AfterLoginDelay = this.ConnectionModel.Connection.RDP.AfterLoginDelay;

            connection.RDP.Compression = this.ConnectionModel.Connection.RDP.Compression;

            connection.AutoReconnection = this.ConnectionModel.Connection.AutoReconnection;
            connection.RDP.AutoReconnectionAttempts = this.ConnectionModel.Connection.RDP.AutoReconnectionAttempts;

            connection.RDP.ConnectionType = this.ConnectionModel.Connection.RDP.ConnectionType;
            connection.DisableWallpaper = this.ConnectionModel.Connection.DisableWallpaper;
            connection.FontSmoothing = this.ConnectionModel.Connection.FontSmoothing;
            connection.DesktopComposition = this.ConnectionModel.Connection.DesktopComposition;
            connection.DisableBitmapCache = this.ConnectionModel.Connection.DisableBitmapCache;
            connection.DisableFullWindowDrag = this.ConnectionModel.Connection.DisableFullWindowDrag;
            connection.DisableMenuAnims = this.ConnectionModel.Connection.DisableMenuAnims;
            connection.DisableThemes = this.ConnectionModel.Connection.DisableThemes;
            connection.RDP.CompressionLevel = this.ConnectionModel.Connection.RDP.CompressionLevel;

            connection.AuthentificationLevel = this.ConnectionModel.Connection.AuthentificationLevel;
            connection.RDP.NetworkLevelAuthentication = this.ConnectionModel.Connection.RDP.NetworkLevelAuthentication;
            connection.RDP.TlsSecurity = this.ConnectionModel.Connection.RDP.TlsSecurity;
            // When the gateway is disabled, none of the gateway fields are written, and the target
            // keeps whatever gateway values it already had.
            if (this.vc_connection_tab.GatewayEnabled)
            {
                connection.RDP.GatewayHostname = this.ConnectionModel.Connection.RDP.GatewayHostname;
                connection.RDP.PromptCredentialOnce = this.ConnectionModel.Connection.RDP.PromptCredentialOnce;
                connection.RDP.PingForGateway = this.ConnectionModel.Connection.RDP.PingForGateway;
                connection.RDP.GatewayCredentialsSource = this.ConnectionModel.Connection.RDP.GatewayCredentialsSource;
                connection.RDP.GatewayProfileUsageMethod = this.ConnectionModel.Connection.RDP.GatewayProfileUsageMethod;
                connection.RDP.GatewayUsageMethod = this.ConnectionModel.Connection.RDP.GatewayUsageMethod;
                // Gateway credentials, the credential connection ID and the transport are copied
                // only when GatewayUseThese is set.
                if (this.ConnectionModel.RDPConnection.GatewayUseThese)
                {
                    connection.RDP.GatewayUserName = this.ConnectionModel.Connection.RDP.GatewayUserName;
                    connection.RDP.GatewayDomain = this.ConnectionModel.Connection.RDP.GatewayDomain;
                    connection.RDP.GatewayPassword = this.ConnectionModel.Connection.RDP.GatewayPassword;
                    connection.RDP.GatewayCredentialConnectionID = this.ConnectionModel.Connection.RDP.GatewayCredentialConnectionID;
                    connection.RDP.FreeRDPGatewayTransport = this.ConnectionModel.Connection.RDP.FreeRDPGatewayTransport;
                }
            }

            connection.RDP.LoadBalanceInfo = this.ConnectionModel.Connection.RDP.LoadBalanceInfo;
            connection.RDP.PreResolveHostname = this.ConnectionModel.Connection.RDP.PreResolveHostname;
            connection.ApplicationIntegrationMode = this.ConnectionModel.Connection.ApplicationIntegrationMode;
            connection.RDP.RDPLogOffWhenDisconnecting = this.ConnectionModel.Connection.RDP.RDPLogOffWhenDisconnecting;
            connection.RDP.RestrictedAdminMode = this.ConnectionModel.Connection.RDP.RestrictedAdminMode;
            connection.RDP.RenderingEngineMac = this.ConnectionModel.Connection.RDP.RenderingEngineMac;
            connection.RDP.FreeRDPCodecLevel = this.ConnectionModel.Connection.RDP.FreeRDPCodecLevel;

            // Once past the check for a type other than RDP, the save always reports success. No
            // step in this method can reject it.
            return true;
        }

        protected override void ConnectionEditModeChanged ()
        {
            base.ConnectionEditModeChanged();

            // Every tab is given the new edit mode after the base has handled the change. Unlike
            // Release, this loop does not skip a tab whose view controller is null.
            foreach (var tab in this.tabs)
                tab.ViewController.ConnectionEditMode = this.ConnectionEditMode;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The port is left out when it is below 1 or equal to the default port. For example, host
        /// "srv" with port 3390 gives "srv:3390", while port 0 or the default port gives "srv".
        /// </summary>
        private string ComputeUrl(string host, int port)
        {
            if (port < 1 || port == RDPConnectionTypeDescriptor.DefaultPort)
                return host;

            return host + ":" + port;
        }

        #endregion
    }
}
