/*
 * Edits the RDP settings of a Connection through a GTK form. The constructor sets up the password
 * helpers and section images, then LoadSettings copies the connection into combos, checkboxes and
 * spin buttons, and SetControlStates enables the fields that depend on them. SaveInConnection
 * checks the input and writes the widgets back according to SubMode, which OptionChanged sets from
 * the connection-type signal; the three modes are configured settings, a linked RDP file and
 * embedded RDP content. Dialog handlers keep their results in private fields (port,
 * keyboardLayoutID/Name, redirectedDrives, gatewayCredentials), and SaveInConnection reads those
 * fields later instead of widgets.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// Settings view tied by the attribute to RDPConnectionTypeDescriptor; through
    /// IOptionChangeAware.OptionChanged it reacts to option changes that other views broadcast.
    /// </summary>
    [EditorForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
    public class RDPConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Port at which the port button shows its translated default text instead of a number; it
        /// is also passed to PortSelectionWindow as the default port.
        /// </summary>
        private const int DEFAULT_PORT = 3389;
        
        /// <summary>
        /// Backing field for SubMode: 0 is configured, 1 is RDP file link and 2 is embedded RDP
        /// file, as OptionChanged sets them. It starts at 0, so a view that never receives a
        /// ConnectionType signal saves in configured mode.
        /// </summary>
        private int subMode;
        private int SubMode
        {
            get => subMode;
            // Negative values are clamped to 0, so -3 becomes 0 and the configured branch of
            // SaveInConnection runs. Values above 2 are stored as given, and then none of the
            // three save branches copies settings.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                subMode = value;
            }
        }

        /// <summary>
        /// True once OptionChanged reports that the host comes from a repository. In that case the
        /// host entry and browse button are disabled, and SaveInConnection skips the host-required
        /// check and clears the host text before building the Url.
        /// </summary>
        private bool UseHostRepository
        {
            get;
            set;
        }
        
        /// <summary>
        /// Carries the bypass-local gateway choice from load to save. When the backing field holds
        /// no value, the getter computes it, true only for Explicit profile usage combined with
        /// ProxyModeDetect usage, and stores the result for later reads.
        /// </summary>
        private bool GatewayBypassLocalTemp
        {
            get
            {
                if (!gatewayBypassLocalTempValue.HasValue)
                {
                    gatewayBypassLocalTempValue = Connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit &&
                                           Connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.ProxyModeDetect;
                }

                return gatewayBypassLocalTempValue.Value;
            }
            set => gatewayBypassLocalTempValue = value;
        }
        
        /// <summary>
        /// The order in the constructor matters. The password entry and its button box must exist
        /// before LoadSettings writes txtPassword.Password, and SetControlStates must run after
        /// LoadSettings has filled the KDC combo and the timeout checkbox that it reads.
        /// </summary>
        public RDPConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/RDPConnectionSettingsView.cs")
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
            // Groups the reveal, generator and history buttons so that the PasswordEntry below can
            // drive them together.
            boxPasswordButtons = new PasswordbuttonBox(Builder.GetRawOwnedObject("boxPasswordButtons"),
                Builder.GetRawOwnedObject("butRevealPassword"),
                Builder.GetRawOwnedObject("btnPasswordGenerator"),
                Builder.GetRawOwnedObject("butPasswordHistory")
            );
            // The password entry wraps the builder's raw widget rather than being a Builder.Object
            // field; TouchConnection points it at the connection being edited.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), boxPasswordButtons)
            {
                TouchConnection = Connection
            };

            // Gateway credentials start as the edited connection. OpenCredentialsWindow may
            // replace this reference, and SaveInConnection copies the gateway user name, domain,
            // password and credential connection ID from whatever it holds.
            gatewayCredentials = connection;
            
            imgAuthentication.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSectionImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.Authentification);
            imgTransportSecurity.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSectionImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.Security);
            imgSSPI.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSectionImage(Daldevel.RemoteDesktopManager.Managers.SvgNames.SecuritySettings);
            
            // Shows the scaling spin value as a percent, so 125 displays as "125%". Setting RetVal
            // to 1 tells GTK that the handler has already produced the text, so GTK's own numeric
            // formatting is not applied.
            sbDesktopScalingLevel.Output += (o, args) =>
            {
                sbDesktopScalingLevel.Text = sbDesktopScalingLevel.ValueAsInt + "%";
                args.RetVal = 1;
            };
            
            LoadSettings(Connection);
            SetControlStates();
        }

        /// <summary>
        /// Writes the form into connectionToSave. On failed validation it shows a message and
        /// returns false; true means the values were written. Three blocks run one after another,
        /// keyed on SubMode and the connection type: configured settings, RDP file link, then
        /// embedded file. A failing check returns at once, so values written by an earlier block
        /// stay in connectionToSave.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Configured settings are copied only in mode 0 and only for RDPConfigured
            // connections; otherwise the stored RDP values are left as they were.
            if (SubMode == 0 && connectionToSave.ConnectionType == ConnectionType.RDPConfigured)
            {
                // An empty host is rejected unless a host repository supplies the host.
                if (string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                    return false;
                }

                // Fields that OptionChanged disabled, because the credential source is not
                // Configured, are blanked in the widgets themselves before the copy. Leftover user
                // name, domain or password text is therefore never saved, and prompting for
                // credentials is forced off while its checkbox is disabled.
                txtDomain.Text = txtDomain.Sensitive ? txtDomain.Text : string.Empty;
                txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
                txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
                chkAskForCredential.Active = chkAskForCredential.Sensitive && chkAskForCredential.Active;

                // With a host repository the entry text is cleared, so no host name typed into the
                // entry reaches the saved Url.
                if (UseHostRepository)
                {
                    txtHost.Text = string.Empty;
                }
            
                // A port typed into the host text wins over the port button. If ExtractPort
                // returns a positive number, the host is trimmed of its port and that number is
                // used; otherwise the trimmed host is combined with the port field.
                int portFromHost = ConnectionBusinessHelper.ExtractPort(txtHost.Text.Trim());

                if (portFromHost > 0)
                {
                    // SetHost leaves the port out when it is below 1 or equal to the descriptor's
                    // default port.
                    connectionToSave.Url = SetHost(
                        ConnectionBusinessHelper.TrimPort(txtHost.Text.Trim()),
                        portFromHost
                    );
                }
                else
                {
                    connectionToSave.Url = SetHost(
                        ConnectionBusinessHelper.TrimPort(txtHost.Text.Trim()),
                        port
                    );
                }

                // These values come from widgets that may have just been blanked above.
                connectionToSave.RDP.UserName = txtUsername.Text;
                connectionToSave.RDP.Domain = txtDomain.Text;
                connectionToSave.RDP.Password = txtPassword.Password;
                connectionToSave.PromptCredentials = chkAskForCredential.Active;
                connectionToSave.Console = chkConsole.Active;
                connectionToSave.RDP.EnableMstscCredentialParsing = chkMSTSCParsing.Active;

                // Combo models hold display text in column 0 and the enum value in column 1, so
                // GetValue(iter, 1) reads the chosen value. When no row is active, the stored
                // value stays unchanged; the same pattern is used throughout.
                if (cbRDPType.GetActiveIter(out var iter))
                {
                    connectionToSave.RDP.RDPType = (RDPType)cbRDPType.Model.GetValue(iter, 1);
                }

                // Azure and Hyper-V fields are saved only for their own RDP type. Switching type
                // keeps the other type's stored values.
                if (connectionToSave.RDP.RDPType == RDPType.Azure)
                {
                    connectionToSave.RDP.AzureRoleName = txtAzureRoleName.Text;
                    connectionToSave.RDP.AzureInstanceID = sbAzureID.ValueAsInt;
                }

                if (connectionToSave.RDP.RDPType == RDPType.HyperV)
                {
                    connectionToSave.RDP.HyperVInstanceID = txtHyperVInstance.Text;
                    connectionToSave.RDP.UseEnhancedSessionMode = chkEnhancedSession.Active;
                }

                if (cbRemoteDesktopSize.GetActiveIter(out iter))
                {
                    connectionToSave.ScreenSize = (ScreenSize)cbRemoteDesktopSize.Model.GetValue(iter, 1);
                }
            
                // Custom width and height are saved even when the size is not Custom; in that case
                // OnRemoteDesktopSizeChange has only hidden the spin buttons.
                connectionToSave.RDP.CustomWidth = sbCustomWidth.ValueAsInt;
                connectionToSave.RDP.CustomHeight = sbCustomHeight.ValueAsInt;

                if (cbScreenSizingMode.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.ScreenSizingMode = (RDPScreenSizingMode)cbScreenSizingMode.Model.GetValue(iter, 1);
                }
            
                connectionToSave.RDP.Centered = chkCenterOnScreen.Active;
                connectionToSave.Span = chkSpanMultipleDisplays.Active;
                connectionToSave.RDP.MultiMonitors = chkUseAllMonitors.Active;
                connectionToSave.RDP.BarPinned = chkConnectionBarPinned.Active;
                connectionToSave.DisplayConnectionBar = chkDisplayConnectionBar.Active;
            
                if (cbColor.GetActiveIter(out iter))
                {
                    connectionToSave.ScreenColor = (ScreenColor)cbColor.Model.GetValue(iter, 1);
                }
            
                connectionToSave.RDP.DesktopScalingLevel = sbDesktopScalingLevel.ValueAsInt;
                // The device scaling combo is filled from DEVICE_SCALING_LEVELS, so its values are
                // the keys 100, 140 or 180.
                connectionToSave.RDP.DeviceScalingLevel = cbDeviceScalingLevel.GetSelectedValue<int>(1);
            
                if (cbRemoteAudio.GetActiveIter(out iter))
                {
                    connectionToSave.SoundHook =
                        (SoundHook)cbRemoteAudio.Model.GetValue(iter, 1);
                }
            
                // The recording combo holds an enum, but the connection stores a bool: only Enable
                // saves true, and any other choice saves false.
                if (cbRemoteAudioRecording.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.AudioCaptureRedirectionMode =
                        (RDPAudioCaptureRedirectionMode) cbRemoteAudioRecording.Model.GetValue(iter, 1) ==
                        RDPAudioCaptureRedirectionMode.Enable;
                }

                if (cbKeyboard.GetActiveIter(out iter))
                {
                    connectionToSave.KeyboardHook = (KeyboardHook)cbKeyboard.Model.GetValue(iter, 1);
                }

                // Likewise, SendInputAsUnicode is saved as true only for DefaultBoolean.True.
                if (cbSendInputAsUnicode.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.SendInputAsUnicode =
                        (DefaultBoolean)cbSendInputAsUnicode.Model.GetValue(iter, 1) == DefaultBoolean.True;
                }

                // The keyboard layout comes from the fields that SelectKeyboardLayout maintains,
                // not from a widget; empty strings mean no specific layout.
                connectionToSave.RDP.KeyboardLayoutText = keyboardLayoutName;
                connectionToSave.RDP.KeyboardLayoutStr = keyboardLayoutID;
            
                connectionToSave.UsesPrinters = chkPrinters.Active;
                connectionToSave.UsesSerialPorts = chkSerialPorts.Active;
                connectionToSave.UsesClipboard = chkClipboard.Active;
                connectionToSave.UsesSmartDevices = chkSmartCards.Active;
                connectionToSave.UsesHardDrives = chkHardDrives.Active;
            
                connectionToSave.RDP.RedirectHomeMac = chkRedirectHome.Active;
                connectionToSave.RDP.RedirectRootMac = chkRedirectAll.Active;
                connectionToSave.RDP.RedirectDrivesMac = chkRedirectSpecificFolders.Active;
                // Copies the list, filled by LoadSettings and BrowseFolders, into a new array.
                connectionToSave.RDP.RedirectedDrives = redirectedDrives.ToArray();
            
                // The alternate shell and working directory are saved only while the start-program
                // checkbox is on, and are cleared otherwise. LoadSettings reads an empty path back
                // as that checkbox being off.
                connectionToSave.AlternateShell = chkStartProgramOnConnection.Active ? txtProgramPath.Text : String.Empty;
                connectionToSave.ShellWorkingDirectory = chkStartProgramOnConnection.Active ? txtWorkingDirectory.Text : String.Empty;
            
                connectionToSave.RDP.RemoteApp = chkRemoteApp.Active;
                connectionToSave.RDP.RemoteApplicationProgram = txtRemoteProgram.Text;
                connectionToSave.RDP.RemoteApplicationCmdLine = txtRemoteParameters.Text;
            
                connectionToSave.RDP.AfterLoginDelay = sbAfterLoginDelay.ValueAsInt;
                // The after-login program follows the same round trip: saving empty text here
                // makes chkExecuteAfterLogin load unchecked next time.
                connectionToSave.RDP.AfterLoginProgram = chkExecuteAfterLogin.Active ? txtExecuteAfterLogin.Text : string.Empty;
            
                connectionToSave.RDP.Compression = chkDataCompression.Active;
                connectionToSave.RDP.CompressionLevel = cbDataCompression.GetSelectedValue<CompressionLevel>(-1);
            
                connectionToSave.AutoReconnection = chkReconnect.Active;
                connectionToSave.RDP.AutoReconnectionAttempts = sbReconnectAttempts.ValueAsInt;
            
                if (cbConnectionSpeed.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.ConnectionType = (RDPNetworkConnectionType)cbConnectionSpeed.Model.GetValue(iter, 1);
                }
                
                // These checkboxes show the feature as enabled, while the connection stores a
                // Disable flag; hence the negations here and the matching negations in
                // LoadSettings.
                connectionToSave.DisableWallpaper = !chkDesktopBackground.Active;
                connectionToSave.FontSmoothing = chkFontSmoothing.Active;
                connectionToSave.DesktopComposition = chkDesktopComposition.Active;
                connectionToSave.DisableFullWindowDrag = !chkShowContentWhileDragging.Active;
                connectionToSave.DisableMenuAnims = !chkMenuAndWindowAnimation.Active;
                connectionToSave.DisableBitmapCache = !chkBitmapCaching.Active;
                connectionToSave.DisableThemes = !chkThemes.Active;
            
                connectionToSave.AuthentificationLevel = cbAuthentificationLevels.GetSelectedValue<AuthentificationLevel>(-1);
                connectionToSave.RDP.NetworkLevelAuthentication = chkNetworkLevelAuthentication.Active;
                connectionToSave.RDP.TlsSecurity = chkEnableTransportLayerSecurity.Active;
                connectionToSave.RDP.RdpSecurity = chkEnableRemoteDesktopProtocolSecurity.Active;
            
                connectionToSave.RDP.RdpAuthenticationPackage = cbAuthenticationPackage.GetSelectedValue<RDPAuthenticationPackage>(-1);
                connectionToSave.RDP.KDCDetectionMethod = cbKDCDectionMethod.GetSelectedValue<RDPKDCDetectionMethod>(-1);
                connectionToSave.RDP.SspiModuleType = cbSSPIModule.GetSelectedValue<SspiModuleType>(-1);
                connectionToSave.RDP.KDCProxyName = txtKDCServerURL.Text;
                connectionToSave.RDP.OptimizeForXRDP = chkOptimizeForXRDP.Active;

                // Each gateway radio button maps to a profile-usage and usage-method pair.
                // Auto-detect saves Default plus ProxyModeDetect. Don't-use saves Explicit plus
                // ProxyModeNoneDirect. Use-these-settings saves Explicit plus ProxyModeDetect or
                // ModeDirect, depending on the bypass flag.
                if (rbGatewayAutoDetect.Active)
                {
                    connectionToSave.RDP.GatewayProfileUsageMethod =
                        RDPGatewayProfileUsageMethod.Default;
                    connectionToSave.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.ProxyModeDetect;
                }

                if (rbGatewayDontUse.Active)
                {
                    connectionToSave.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                    connectionToSave.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.ProxyModeNoneDirect;
                }

                if (rbGatewayUseTheseSettings.Active)
                {
                    connectionToSave.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Explicit;
                    connectionToSave.RDP.GatewayUsageMethod = GatewayBypassLocalTemp ? RDPGatewayUsageMethod.ProxyModeDetect : RDPGatewayUsageMethod.ModeDirect;
                }

                connectionToSave.RDP.GatewayHostname = txtServerName.Text;

                if (cbLogonMethod.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.GatewayCredentialsSource =
                        (RDPGatewayCredentialsSource) cbLogonMethod.Model.GetValue(iter, 1);
                }

                // The access token is kept only when the logon method is GatewayAccessToken; any
                // other credential source saves an empty token.
                connectionToSave.RDP.GatewayAccessToken = connectionToSave.RDP.GatewayCredentialsSource ==
                                                          RDPGatewayCredentialsSource.GatewayAccessToken
                    ? txtGatewayAccessToken.Text
                    : string.Empty;

                if (cbTransport.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.FreeRDPGatewayTransport =
                        (FreeRDPGatewayTransport) cbTransport.Model.GetValue(iter, 1);
                }

                connectionToSave.RDP.PingForGateway = chkPingForGateway.Active;
                // The bypass checkbox is stored in GatewayBypassLocalTemp. For use-these-settings
                // it then sets the final usage method, replacing the value chosen above from the
                // earlier flag: checked gives ProxyModeDetect, unchecked gives ModeDirect.
                GatewayBypassLocalTemp = chkGatewayBybassLocal.Active;
                if (connectionToSave.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit && rbGatewayUseTheseSettings.Active)
                {
                    connectionToSave.RDP.GatewayUsageMethod = chkGatewayBybassLocal.Active ? RDPGatewayUsageMethod.ProxyModeDetect : RDPGatewayUsageMethod.ModeDirect;
                }
                connectionToSave.RDP.PromptCredentialOnce = chkGatewayUseCredentialsForRemote.Active;
                // These four fields come from gatewayCredentials, which is the edited connection
                // unless OpenCredentialsWindow applied a different one.
                connectionToSave.RDP.GatewayUserName = this.gatewayCredentials.RDP.GatewayUserName;
                connectionToSave.RDP.GatewayDomain = this.gatewayCredentials.RDP.GatewayDomain;
                connectionToSave.RDP.GatewayPassword = this.gatewayCredentials.RDP.GatewayPassword;
                connectionToSave.RDP.GatewayCredentialConnectionID =
                    this.gatewayCredentials.RDP.GatewayCredentialConnectionID;

                if (cbLogoffMode.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.RDPLogOffMethod =
                        (RDPLogOffMethod) cbLogoffMode.Model.GetValue(iter, 1);
                }

                if (cbAutoLogoff.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.RDPLogOffWhenDisconnecting =
                        (DefaultBoolean) cbAutoLogoff.Model.GetValue(iter, 1);
                }

                if (cbReconnectMode.GetActiveIter(out iter))
                {
                    connectionToSave.ReconnectMode = (ReconnectMode) cbReconnectMode.Model.GetValue(iter, 1);
                }

                connectionToSave.RDP.MinInputSendInterval = sbMinInputSendInterval.ValueAsInt;
                connectionToSave.RDP.RestrictedAdminMode = chkRestrictAdminMode.Active;
                connectionToSave.RDP.PromptForCredsOnClient = chkPromptCredsOnClient.Active;
                connectionToSave.RDP.AllowBackgroundInput = chkBackgroundInput.Active;
                connectionToSave.RDP.PublicMode = chkPublicMode.Active;
                connectionToSave.RDP.EnableSuperPan = chkEnableSuperPan.Active;
                connectionToSave.RDP.LoadBalanceInfo = txtLoadBalancing.Text;
                // A timeout of 0 means "use the default". With the default checkbox on, 0 is saved
                // whatever the spin button shows; with it off and the spin at 500, 500 is saved.
                connectionToSave.RDP.TcpAcknowledgementTimeout =
                    chkUseDefaultTCPAcknowledgementTimeout.Active ? 0 : sbAckTimeout.ValueAsInt;
                // The sandboxing combo holds DefaultBoolean values, which are turned into
                // ApplicationIntegrationMode: Yes becomes Sandboxing, No becomes NoSandboxing,
                // anything else becomes Default.
                if (cbSandboxing.GetActiveIter(out var iter1))
                {
                    DefaultBoolean value = (DefaultBoolean) cbSandboxing.Model.GetValue(iter1, 1);
                    connectionToSave.ApplicationIntegrationMode = GetSandboxingValue(value);
                }

                if (cbCodecLevel.GetActiveIter(out iter))
                {
                    connectionToSave.RDP.FreeRDPCodecLevel = (FreeRDPCodecLevel) cbCodecLevel.Model.GetValue(iter, 1);
                }
            }
            
            // File-link mode applies to both RDPConfigured and RDPFilename connections. The name
            // must be non-empty and must point to an existing file.
            if (SubMode == 1 && connectionToSave.ConnectionType is ConnectionType.RDPConfigured or ConnectionType.RDPFilename)
            {
                if (string.IsNullOrEmpty(txtRemoteDesktopFileName.Text))
                {
                    UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
                    return false;
                }
                
                // The name is resolved through FileManager.GetFullPath before the existence check.
                if (!System.IO.File.Exists(FileManager.GetFullPath(txtRemoteDesktopFileName.Text)))
                {
                    UIService.ShowErrorMessage(MsgResources.TheRemoteDesktopFilenameDoesNotExist);
                    return false;
                }
                
                // The text is stored as entered, not as the resolved full path.
                connectionToSave.RDPFileName = txtRemoteDesktopFileName.Text;
            }
            else
            {
                // In every other mode the linked file name is cleared, so configured or embedded
                // saves keep no old link.
                connectionToSave.RDPFileName = string.Empty;
            }
            
            // Embedded mode requires non-empty editor text. It stores that text as UTF-8 bytes
            // together with the displayed file name.
            if (SubMode == 2 && connectionToSave.ConnectionType == ConnectionType.RDPConfigured)
            {
                if (string.IsNullOrEmpty(txtEmbeddedContent.Buffer.Text))
                {
                    UIService.ShowErrorMessage(MsgResources.TheRemoteDesktopFilenameContentIsRequired);
                    return false;
                }
                
                connectionToSave.DataFileName = lblEmbeddedFileName.Text;
                connectionToSave.EmbeddedData = System.Text.Encoding.UTF8.GetBytes(txtEmbeddedContent.Buffer.Text);
            }
            else
            {
                // Outside embedded mode both the data file name and Data are cleared.
                connectionToSave.DataFileName = string.Empty;
                connectionToSave.Data = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Handles option changes broadcast by other views, keyed by option name. Unknown names,
        /// and values of an unexpected type, are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                // The credential fields are enabled only when the source mode is Configured;
                // SaveInConnection then blanks any field that is disabled.
                case "CredentialConnectionID" when option is CredentialSourceMode mode:
                {
                    bool configured = mode == CredentialSourceMode.Configured;
                    txtDomain.Sensitive = configured;
                    txtUsername.Sensitive = configured;
                    txtPassword.Sensitive = configured;
                    break;
                }
                // Maps the connection-type text to SubMode and the visible stack page; for
                // example, "RDP File Link" sets SubMode 1 and shows the "filename" page.
                // Unrecognised text leaves both unchanged.
                case "ConnectionType":
                {
                    switch (option as string)
                    {
                        case "Configured":
                            SubMode = 0;
                            stack.SetVisibleChildFull("configured", StackTransitionType.None);
                            break;
                        case "RDP File Link":
                            SubMode = 1;
                            stack.SetVisibleChildFull("filename", StackTransitionType.None);
                            break;
                        case "Embedded RDP File":
                            SubMode = 2;
                            stack.SetVisibleChildFull("embedded", StackTransitionType.None);
                            break;
                    }

                    break;
                }
                // While a host repository is in use, the host entry and browse button are disabled
                // so the host cannot be typed or picked.
                case nameof(UseHostRepository) when option is bool val:
                    UseHostRepository = val;
                    txtHost.Sensitive = !val;
                    butBrowseHost.Sensitive = !val;
                    break;
                // Shows the reverted password when the option carries a string; any other value is
                // ignored.
                case "PasswordReverted":
                {
                    if( option is string newPasswordStr )
                        txtPassword.Password = newPasswordStr;
                    break;
                }
            }
        }

        /// <summary>
        /// Enables the KDC proxy URL only for the KDCProxyString detection method, and the
        /// acknowledgement timeout box only when the default timeout is not used. It runs once
        /// after loading and again from the two change handlers near the end.
        /// </summary>
        private void SetControlStates()
        {
            txtKDCServerURL.Sensitive = cbKDCDectionMethod.GetSelectedValue<RDPKDCDetectionMethod>(-1) == RDPKDCDetectionMethod.KDCProxyString;
            boxAckTimeout.Sensitive = !chkUseDefaultTCPAcknowledgementTimeout.Active;
        }

        /// <summary>
        /// Opens the folder picker with the current list. Only Apply replaces redirectedDrives with
        /// the dialog's list; any other response keeps the old list. The dialog is disposed in both
        /// cases.
        /// </summary>
        private void BrowseFolders(object sender, EventArgs args)
        {
            FolderSelectionWindow dialog = new FolderSelectionWindow(redirectedDrives);
            int response = dialog.Run();
            if (response == (int) ResponseType.Apply)
            {
                redirectedDrives = dialog.FolderList;
            }

            dialog.Dispose();
        }

        /// <summary>
        /// Fills the host entry from the host selector; a null or empty result leaves the entry
        /// unchanged.
        /// </summary>
        private void BrowseHosts(object sender, EventArgs args)
        {
            var host = UIService.SelectHost();
            if (!string.IsNullOrEmpty(host))
            {
                txtHost.Text = host;
            }
        }

        
        /// <summary>
        /// Maps a stored mode to a combo value: NoSandboxing gives No, Sandboxing gives Yes,
        /// anything else gives Default. LoadSettings uses it to choose the active sandboxing row.
        /// </summary>
        private DefaultBoolean GetSandboxingValue(ApplicationIntegrationMode value)
        {
            return value switch
            {
                ApplicationIntegrationMode.NoSandboxing => DefaultBoolean.No,
                ApplicationIntegrationMode.Sandboxing => DefaultBoolean.Yes,
                _ => DefaultBoolean.Default
            };
        }

        /// <summary>
        /// Reverse of the overload above, used by SaveInConnection.
        /// </summary>
        private ApplicationIntegrationMode GetSandboxingValue(DefaultBoolean value)
        {
            return value switch
            {
                DefaultBoolean.Yes => ApplicationIntegrationMode.Sandboxing,
                DefaultBoolean.No => ApplicationIntegrationMode.NoSandboxing,
                _ => ApplicationIntegrationMode.Default
            };
        }

        /// <summary>
        /// The hard-drive grid is editable only while drive redirection is checked.
        /// </summary>
        private void HardDrivesToggled(object sender, EventArgs args)
        {
            gridHardDrives.Sensitive = chkHardDrives.Active;
        }

        /// <summary>
        /// Copies the connection into the widgets. For each enum combo, PopulateLocalized fills the
        /// rows and the predicate picks the row that matches the stored value.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            cbRDPType.PopulateLocalized((RDPType value) => value == connection.RDP.RDPType);
            
            txtHost.Text = connection.Host;
            
            // The port field holds the connection's port; SaveInConnection falls back to it when
            // the host text carries no port.
            port = connection.HostPort;
            // At 3389 the button shows its translated default text, looked up by the button's
            // name; any other port shows the number, so 3390 shows "3390".
            btnPort.Label = port == DEFAULT_PORT
                ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture)
                : port.ToString();

            txtUsername.Text = connection.RDP.UserName;
            txtDomain.Text = connection.RDP.Domain;
            txtPassword.Password = connection.RDP.Password;
            chkAskForCredential.Active = connection.PromptCredentials;
            chkConsole.Active = connection.Console;

            txtAzureRoleName.Text = connection.RDP.AzureRoleName;
            sbAzureID.Value = connection.RDP.AzureInstanceID;
            txtHyperVInstance.Text = connection.RDP.HyperVInstanceID;
            
            chkEnhancedSession.Active = connection.RDP.UseEnhancedSessionMode;
            chkMSTSCParsing.Active = connection.RDP.EnableMstscCredentialParsing;

            cbScreenSizingMode.PopulateLocalized((RDPScreenSizingMode value) => value == connection.RDP.ScreenSizingMode,
                new[]
                {
                    RDPScreenSizingMode.SmartSizingOriginalRatio,
                    RDPScreenSizingMode.Specific1Monitor
                }
            );
            
            cbRemoteDesktopSize.PopulateLocalized((ScreenSize value) => value == connection.ScreenSize);
            cbColor.PopulateLocalized((ScreenColor value) => value == connection.ScreenColor);
            
            chkCenterOnScreen.Active = connection.RDP.Centered;
            chkSpanMultipleDisplays.Active = connection.Span;
            chkUseAllMonitors.Active = connection.RDP.MultiMonitors;
            sbCustomWidth.Value = connection.RDP.CustomWidth;
            sbCustomHeight.Value = connection.RDP.CustomHeight;

            chkDisplayConnectionBar.Active = connection.DisplayConnectionBar;
            chkConnectionBarPinned.Active = connection.RDP.BarPinned;

            sbDesktopScalingLevel.Value = connection.RDP.DesktopScalingLevel;
            cbDeviceScalingLevel.PopulateFromDictionary(DEVICE_SCALING_LEVELS, level => level == connection.RDP.DeviceScalingLevel);
            
            cbRemoteAudio.PopulateLocalized((SoundHook value) => value == connection.SoundHook);
            // The stored bool is matched against the enum's integer value: true selects the member
            // equal to 1, false the member equal to 0.
            cbRemoteAudioRecording.PopulateLocalized((RDPAudioCaptureRedirectionMode value) => (int)value == (connection.RDP.AudioCaptureRedirectionMode ? 1 : 0));
           
            cbKeyboard.PopulateLocalized((KeyboardHook value) => value == connection.KeyboardHook, new[] { KeyboardHook.OnlyWhenFocus });
            // The bool is turned into DefaultBoolean, so true selects True and false selects
            // False, and the Default row is never preselected.
            cbSendInputAsUnicode.PopulateLocalized((DefaultBoolean value) => value == (connection.RDP.SendInputAsUnicode ? DefaultBoolean.True : DefaultBoolean.False));

            this.keyboardLayoutName = connection.RDP.KeyboardLayoutText;
            this.keyboardLayoutID = connection.RDP.KeyboardLayoutStr;
            // An empty layout name shows the button's translated default text; otherwise the
            // button shows the layout name.
            this.btnChangeKeyboard.Label = keyboardLayoutName == String.Empty
                       ? LocalizationManager.Source.GetTranslationWithNull(btnChangeKeyboard.Name, LocalizationManager.UICulture)
                       : keyboardLayoutName;
            
            chkPrinters.Active = connection.UsesPrinters;
            chkSerialPorts.Active = connection.UsesSerialPorts;
            chkClipboard.Active = connection.UsesClipboard;
            chkSmartCards.Active = connection.UsesSmartDevices;

            chkHardDrives.Active = connection.UsesHardDrives;
            
            chkRedirectAll.Active = connection.RDP.RedirectRootMac;
            chkRedirectHome.Active = connection.RDP.RedirectHomeMac;
            chkRedirectSpecificFolders.Active = connection.RDP.RedirectDrivesMac;
            // Appends to the list; a null array from the connection adds nothing.
            redirectedDrives.AddRange(connection.RDP.RedirectedDrives ?? new string[0]);
            btnBrowseFolders.Sensitive = chkRedirectSpecificFolders.Active;
            txtProgramPath.Text = connection.AlternateShell;
            txtWorkingDirectory.Text = connection.ShellWorkingDirectory;
            // Start-program is checked only when the program path holds non-whitespace text,
            // matching the save rule that clears the path while the box is unchecked.
            chkStartProgramOnConnection.Active = !(string.IsNullOrEmpty(txtProgramPath.Text) || string.IsNullOrWhiteSpace(txtProgramPath.Text));

            chkRemoteApp.Active = connection.RDP.RemoteApp;
            txtRemoteProgram.Text = connection.RDP.RemoteApplicationProgram;
            txtRemoteParameters.Text = connection.RDP.RemoteApplicationCmdLine;

            sbAfterLoginDelay.Value = connection.RDP.AfterLoginDelay;
            txtExecuteAfterLogin.Text = connection.RDP.AfterLoginProgram;
            chkExecuteAfterLogin.Active = !(string.IsNullOrEmpty(txtExecuteAfterLogin.Text) || string.IsNullOrWhiteSpace(txtExecuteAfterLogin.Text));

            chkDataCompression.Active = connection.RDP.Compression;
            cbDataCompression.PopulateLocalized((CompressionLevel value) => value == connection.RDP.CompressionLevel);
            
            chkReconnect.Active = connection.AutoReconnection;
            sbReconnectAttempts.Value = connection.RDP.AutoReconnectionAttempts;

            cbConnectionSpeed.PopulateLocalized((RDPNetworkConnectionType value) => value == connection.RDP.ConnectionType);
            
            chkDesktopBackground.Active = !connection.DisableWallpaper;
            chkFontSmoothing.Active = connection.FontSmoothing;
            chkDesktopComposition.Active = connection.DesktopComposition;
            chkShowContentWhileDragging.Active = !connection.DisableFullWindowDrag;
            chkMenuAndWindowAnimation.Active = !connection.DisableMenuAnims;
            chkBitmapCaching.Active = !connection.DisableBitmapCache;
            chkThemes.Active = !connection.DisableThemes;

            cbAuthentificationLevels.PopulateLocalized((AuthentificationLevel value) => value == connection.AuthentificationLevel);

            // The Default rows of the SSPI module and authentication package combos are labelled
            // with the application-wide option currently in effect, as "Default (X)", where X is
            // the translated text of that option. The KDC combo's Default row names Dns instead.
            cbSSPIModule.PopulateLocalized((SspiModuleType value) =>
                value == connection.RDP.SspiModuleType,
                null,
                new Dictionary<SspiModuleType, string>
                {
                    { SspiModuleType.Default, UIResources.lblDefault + " (" + LocalizationManager.GetEnumText(OptionManager.Options.RDPSspiModuleType) + ")" }
                }
                );

            cbAuthenticationPackage.PopulateLocalized((RDPAuthenticationPackage value) =>
                value == connection.RDP.RdpAuthenticationPackage,
                null,
                new Dictionary<RDPAuthenticationPackage, string>
                {
                    { RDPAuthenticationPackage.Default, UIResources.lblDefault + " (" + LocalizationManager.GetEnumText(OptionManager.Options.RDPAuthenticationPackage) + ")" }
                }
            );
            
            cbKDCDectionMethod.PopulateLocalized((RDPKDCDetectionMethod value) => value == connection.RDP.KDCDetectionMethod,
                null,
                new Dictionary<RDPKDCDetectionMethod, string>
                {
                    { RDPKDCDetectionMethod.Default, UIResources.lblDefault + " (" + LocalizationManager.GetEnumText(RDPKDCDetectionMethod.Dns) + ")" }
                });
            
            chkNetworkLevelAuthentication.Active  = connection.RDP.NetworkLevelAuthentication;
            chkEnableTransportLayerSecurity.Active = connection.RDP.TlsSecurity;
            chkEnableRemoteDesktopProtocolSecurity.Active =  connection.RDP.RdpSecurity;
            txtKDCServerURL.Text = connection.RDP.KDCProxyName;
            
            // The radio states come from the stored pair. Explicit with ProxyModeNoneDirect
            // selects don't-use, any other Explicit usage selects use-these-settings, and Default
            // profile usage selects auto-detect.
            rbGatewayUseTheseSettings.Active = connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit && !(connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.ProxyModeNoneDirect);
            rbGatewayDontUse.Active = connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit && connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.ProxyModeNoneDirect;
            rbGatewayAutoDetect.Active = connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Default;
            // The bypass checkbox set here is overwritten by the block below.
            chkGatewayBybassLocal.Active = connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit && !(connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.ProxyModeNoneDirect);
            txtServerName.Text = connection.RDP.GatewayHostname;
            cbLogonMethod.PopulateLocalized((RDPGatewayCredentialsSource value) => value == connection.RDP.GatewayCredentialsSource);
            cbTransport.PopulateLocalized((FreeRDPGatewayTransport value) => value == connection.RDP.FreeRDPGatewayTransport);

            // For Explicit profiles the bypass checkbox follows ProxyModeDetect; otherwise it
            // shows GatewayBypassLocalTemp.
            if (connection.RDP.GatewayProfileUsageMethod == RDPGatewayProfileUsageMethod.Explicit)
            {
                chkGatewayBybassLocal.Active = connection.RDP.GatewayUsageMethod ==
                                               RDPGatewayUsageMethod.ProxyModeDetect;
            }
            else
            {
                chkGatewayBybassLocal.Active = GatewayBypassLocalTemp;
            }
            chkPingForGateway.Active = connection.RDP.PingForGateway;
            chkGatewayUseCredentialsForRemote.Active = connection.RDP.PromptCredentialOnce;
            txtGatewayAccessToken.Text = connection.RDP.GatewayAccessToken;

            cbLogoffMode.PopulateLocalized((RDPLogOffMethod value) => value == connection.RDP.RDPLogOffMethod);
            cbAutoLogoff.PopulateLocalized((DefaultBoolean value) => value == connection.RDP.RDPLogOffWhenDisconnecting);
            cbReconnectMode.PopulateLocalized((ReconnectMode value) => value == connection.ReconnectMode);

            this.sbMinInputSendInterval.Value = connection.RDP.MinInputSendInterval;

            this.chkRestrictAdminMode.Active = connection.RDP.RestrictedAdminMode;
            this.chkPromptCredsOnClient.Active = connection.RDP.PromptForCredsOnClient;
            this.chkBackgroundInput.Active = connection.RDP.AllowBackgroundInput;
            this.chkPublicMode.Active = connection.RDP.PublicMode;
            this.chkEnableSuperPan.Active = connection.RDP.EnableSuperPan;
            this.chkOptimizeForXRDP.Active = connection.RDP.OptimizeForXRDP;
            this.txtLoadBalancing.Text = connection.RDP.LoadBalanceInfo;

            // A value of 0 means default: the checkbox is on and the spin button shows the
            // application's default timeout, so unchecking starts from that number. A non-zero
            // value unchecks the box and shows itself.
            chkUseDefaultTCPAcknowledgementTimeout.Active = connection.RDP.TcpAcknowledgementTimeout == 0;
            sbAckTimeout.Value = connection.RDP.TcpAcknowledgementTimeout == 0
                ? OptionManager.Options.RDPTcpAcknowledgementTimeout
                : connection.RDP.TcpAcknowledgementTimeout;

            // The sandboxing combo is filled by hand instead of with PopulateLocalized. Each
            // translated DefaultBoolean is appended as text and value, and the one matching the
            // connection's mode becomes active. If the model is not a ListStore, nothing is
            // appended and TreeIter.Zero is used.
            var sandboxingStore = cbSandboxing.Model as ListStore;
            EnumHelper.EachLocalizedValue((DefaultBoolean sandboxing, string value) =>
            {
                TreeIter treeIter = sandboxingStore?.AppendValues(value, sandboxing) ?? TreeIter.Zero;
                if (sandboxing == GetSandboxingValue(Connection.ApplicationIntegrationMode))
                {
                    cbSandboxing.SetActiveIter(treeIter);
                }
            });

            cbCodecLevel.PopulateLocalized((FreeRDPCodecLevel value) => value == connection.RDP.FreeRDPCodecLevel);
            txtRemoteDesktopFileName.Text = connection.RDPFileName;
            lblEmbeddedFileName.Text = Connection.DataFileName;
            // The embedded file label is shown only when a name was stored. The editor receives
            // the embedded bytes decoded as UTF-8, the same encoding SaveInConnection uses.
            lblEmbeddedFileName.Visible = (!string.IsNullOrEmpty(lblEmbeddedFileName.Text));
            txtEmbeddedContent.Buffer.Text = System.Text.Encoding.UTF8.GetString(connection.EmbeddedData);
        }

        /// <summary>
        /// The access-token entry is editable only for the GatewayAccessToken logon method;
        /// SaveInConnection also clears the token for any other method.
        /// </summary>
        private void LogonMethodChanged(object sender, EventArgs args)
        {
            if (cbLogonMethod.GetActiveIter(out TreeIter iter))
            {
                txtGatewayAccessToken.Sensitive =
                    (RDPGatewayCredentialsSource) cbLogonMethod.Model.GetValue(iter, 1) ==
                    RDPGatewayCredentialsSource.GatewayAccessToken;
            }
        }

        /// <summary>
        /// Applies a preset of experience checkboxes for the chosen speed, which the user can still
        /// change afterwards. Modem turns everything off except bitmap caching, LowBandwidth also
        /// keeps themes, both broadband levels add desktop composition, T1 and LAN turn everything
        /// on, and Isdn turns everything off. Any other value leaves the checkboxes as they are.
        /// </summary>
        private void OnConnectionSpeedChanged(object sender, EventArgs args)
        {
            if (cbConnectionSpeed.GetActiveIter(out TreeIter iter))
            {
                var connectionType = (RDPNetworkConnectionType) cbConnectionSpeed.Model.GetValue(iter, 1);
                switch (connectionType)
                {
                    case RDPNetworkConnectionType.Modem:
                        chkDesktopBackground.Active = false;
                        chkFontSmoothing.Active = false;
                        chkDesktopComposition.Active = false;
                        chkShowContentWhileDragging.Active = false;
                        chkMenuAndWindowAnimation.Active = false;
                        chkThemes.Active = false;
                        chkBitmapCaching.Active = true;
                        break;
                    case RDPNetworkConnectionType.LowBandwidth:
                        chkDesktopBackground.Active = false;
                        chkFontSmoothing.Active = false;
                        chkDesktopComposition.Active = false;
                        chkShowContentWhileDragging.Active = false;
                        chkMenuAndWindowAnimation.Active = false;
                        chkThemes.Active = true;
                        chkBitmapCaching.Active = true;
                        break;
                    case RDPNetworkConnectionType.BroadbandLow:
                        chkDesktopBackground.Active = false;
                        chkFontSmoothing.Active = false;
                        chkDesktopComposition.Active = true;
                        chkShowContentWhileDragging.Active = false;
                        chkMenuAndWindowAnimation.Active = false;
                        chkThemes.Active = true;
                        chkBitmapCaching.Active = true;
                        break;
                    case RDPNetworkConnectionType.BroadbandHigh:
                        chkDesktopBackground.Active = false;
                        chkFontSmoothing.Active = false;
                        chkDesktopComposition.Active = true;
                        chkShowContentWhileDragging.Active = false;
                        chkMenuAndWindowAnimation.Active = false;
                        chkThemes.Active = true;
                        chkBitmapCaching.Active = true;
                        break;
                    case RDPNetworkConnectionType.T1:
                        chkDesktopBackground.Active = true;
                        chkFontSmoothing.Active = true;
                        chkDesktopComposition.Active = true;
                        chkShowContentWhileDragging.Active = true;
                        chkMenuAndWindowAnimation.Active = true;
                        chkThemes.Active = true;
                        chkBitmapCaching.Active = true;
                        break;
                    case RDPNetworkConnectionType.LAN:
                        chkDesktopBackground.Active = true;
                        chkFontSmoothing.Active = true;
                        chkDesktopComposition.Active = true;
                        chkShowContentWhileDragging.Active = true;
                        chkMenuAndWindowAnimation.Active = true;
                        chkThemes.Active = true;
                        chkBitmapCaching.Active = true;
                        break;
                    case RDPNetworkConnectionType.Isdn:
                        chkDesktopBackground.Active = false;
                        chkFontSmoothing.Active = false;
                        chkDesktopComposition.Active = false;
                        chkShowContentWhileDragging.Active = false;
                        chkMenuAndWindowAnimation.Active = false;
                        chkThemes.Active = false;
                        chkBitmapCaching.Active = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles every widget in the matching size group: Azure widgets show only for Azure and
        /// Hyper-V widgets only for HyperV. Default and any other type hide both groups.
        /// </summary>
        private void OnRDPTypeChange(object sender, EventArgs args)
        {
            if (cbRDPType.GetActiveIter(out TreeIter iter))
            {
                bool showAzure = false;
                bool showHyperV = false;
                
                var type = (RDPType) cbRDPType.Model.GetValue(iter, 1);
                switch (type)
                {
                    case RDPType.Default:
                    default:
                        showAzure = false;
                        showHyperV = false;
                        break;
                    case RDPType.Azure:
                        showAzure = true;
                        showHyperV = false;
                        break;
                    case RDPType.HyperV:      
                        showAzure = false;
                        showHyperV = true;
                        break;
                }

                foreach (var child in sizeGroupAzure.Widgets)
                {
                    child.Visible = showAzure;
                }

                foreach (var child in sizeGroupHyperV.Widgets)
                {
                    child.Visible = showHyperV;
                }
            }
        }

        /// <summary>
        /// The custom width and height widgets are visible only for ScreenSize.Custom.
        /// </summary>
        private void OnRemoteDesktopSizeChange(object sender, EventArgs args)
        {
            if (cbRemoteDesktopSize.GetActiveIter(out TreeIter iter))
            {
                bool isCustom = (ScreenSize) cbRemoteDesktopSize.Model.GetValue(iter, 1) == ScreenSize.Custom;

                lblCustomHeight.Visible = isCustom;
                lblCustomWidth.Visible = isCustom;
                sbCustomHeight.Visible = isCustom;
                sbCustomWidth.Visible = isCustom;
            }
        }

        /// <summary>
        /// Requires a gateway server name before opening the credentials dialog. On Apply,
        /// gatewayCredentials is replaced by the dialog's connection, which SaveInConnection then
        /// reads. The dialog is disposed in every case.
        /// </summary>
        private void OpenCredentialsWindow(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtServerName.Text))
            {
                UIService.ShowErrorMessage("Error! Gateway server name is required.");
                return;
            }

            var dialog = new GatewayCredentialsWindow(this.gatewayCredentials);

            if (dialog.Run() == (int) ResponseType.Apply)
            {
                this.gatewayCredentials = dialog.Connection;
            }

            dialog.Dispose();
        }

        /// <summary>
        /// The gateway detail fields are editable only while use-these-settings is selected.
        /// </summary>
        private void RDGatewaySettingChanged(object sender, EventArgs args)
        {
            gridRDGatewaySettings.Sensitive = rbGatewayUseTheseSettings.Active;
        }

        /// <summary>
        /// Opens the layout picker over the table from RDPService; the chosen row holds the ID at
        /// index 0 and the display name at index 1. Ok stores both and shows the name, None clears
        /// both and restores the default label, and any other response keeps the current layout.
        /// </summary>
        private void SelectKeyboardLayout(object sender, EventArgs args)
        {
            var kbdLayoutTable = RDPService.GetKeyboardLayoutDataTable();
            var keyboardSelectionWindow = new KeyboardSelectionWindow(kbdLayoutTable);

            var response = keyboardSelectionWindow.Run();

            var defaultLabel = LocalizationManager.Source.GetTranslationWithNull(btnChangeKeyboard.Name, LocalizationManager.UICulture);
            if (response == (int) ResponseType.Ok)
            {
                btnChangeKeyboard.Label = (string) keyboardSelectionWindow.Keyboard[1];
                keyboardLayoutName = (string) keyboardSelectionWindow.Keyboard[1];
                keyboardLayoutID = (string) keyboardSelectionWindow.Keyboard[0];
            }
            else if (response == (int) ResponseType.None)
            {
                btnChangeKeyboard.Label = defaultLabel;
                keyboardLayoutName = string.Empty;
                keyboardLayoutID = string.Empty;
            }

            keyboardSelectionWindow.Dispose();
        }

        /// <summary>
        /// Apply takes the chosen port and shows the default label when it equals 3389. Accept
        /// resets the port to the dialog's default port. Any other response keeps the current port.
        /// </summary>
        private void SelectPort(object sender, EventArgs args)
        {
            var selectPortDialog = new PortSelectionWindow(DEFAULT_PORT, port);
            string defaultLabel = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);
            int response = selectPortDialog.Run();

            if (response == (int) ResponseType.Apply)
            {
                port = selectPortDialog.Port;
                btnPort.Label = port == DEFAULT_PORT
                    ? defaultLabel
                    : port.ToString();
            }
            else if (response == (int) ResponseType.Accept)
            {
                port = selectPortDialog.DefaultPort;
                btnPort.Label = defaultLabel;
            }

            selectPortDialog.Dispose();
        }

        /// <summary>
        /// Builds the host part of the Url. Ports below 1, or equal to the descriptor's default,
        /// are left out: ("srv", 0) gives "srv", and ("srv", 3390) gives "srv:3390" when 3390 is
        /// not that default.
        /// </summary>
        private string SetHost(string host, int port)
        {
            if (port < 1 || port == RDPConnectionTypeDescriptor.DefaultPort)
            {
                return host;
            }

            return host + ":" + port;
        }

        /// <summary>
        /// Asks for a generated port, passing the current one in the array. A result of -1 means no
        /// port was generated, so the current port stays; the label is refreshed either way.
        /// </summary>
        private void OnShowPortGenerator(object sender, EventArgs args)
        {
            int generatedPort = UIService.GeneratePort(new[] {port});
            port = generatedPort == -1 ? port : generatedPort;
            btnPort.Label = port == DEFAULT_PORT
                ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture)
                : port.ToString();
        }

        /// <summary>
        /// Puts the first chosen path into the file-link entry; an empty selection or an empty
        /// first name changes nothing. The current entry text is passed to the open panel as well.
        /// </summary>
        private void OnFilenameBrowse(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.RDP_FILTER, false, filenames =>
                {
                    if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
                    {
                        return;
                    }

                    txtRemoteDesktopFileName.Text = filenames[0];
                },
                txtRemoteDesktopFileName.Text);
        }

        /// <summary>
        /// Loads the chosen file's text into the embedded editor and shows only its file name, so
        /// "dir/a.rdp" displays as "a.rdp". The full path goes into a separate entry.
        /// </summary>
        private void OnEmbeddedFilenameBrowse(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.RDP_FILTER, false, filenames =>
                {
                    if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
                    {
                        return;
                    }

                    txtRemoteDesktopEmbeddedFileName.Text = filenames[0];
                    lblEmbeddedFileName.Text = System.IO.Path.GetFileName(filenames[0]);
                    txtEmbeddedContent.Buffer.Text = FileUtils.ReadAllText(filenames[0]);
                }
                );
        }

        /// <summary>
        /// Broadcasts every host edit as the "Host" option so other views can react.
        /// </summary>
        private void OnHostChanged(object sender, EventArgs args)
        {
            OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
        }

        private void ToggleReconnectionIfDropped(object sender, EventArgs args)
        {
            boxReconnectionAttempts.Sensitive = chkReconnect.Active;
        }

        private void ToggleDataCompression(object sender, EventArgs args)
        {
            cbDataCompression.Sensitive = chkDataCompression.Active;
        }

        private void ToggleBrowseFolderButton(object sender, EventArgs args)
        {
            btnBrowseFolders.Sensitive = chkRedirectSpecificFolders.Active;
        }

        private void ToggleAlternateShell(object sender, EventArgs args)
        {
            boxAlternateShell.Sensitive = this.chkStartProgramOnConnection.Active;
        }

        /// <summary>
        /// RemoteApp and a start program exclude each other. With RemoteApp checked, the
        /// start-program controls are disabled and the RemoteApp box enabled; unchecking reverses
        /// this.
        /// </summary>
        private void ToggleRemoteApp(object sender, EventArgs args)
        {
            chkStartProgramOnConnection.Sensitive = !chkRemoteApp.Active;
            boxAlternateShell.Sensitive = !chkRemoteApp.Active;
            boxRemoteApp.Sensitive = chkRemoteApp.Active;
        }

        private void ToggleLoginDelay(object sender, EventArgs args)
        {
            boxAfterLogin.Sensitive = chkExecuteAfterLogin.Active;
        }
        
        /// <summary>
        /// Both handlers recompute the dependent sensitivities through SetControlStates.
        /// </summary>
        private void OnDetectionMethodChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnUseDefaultTCPAcknowledgementTimeout(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Device scaling choices keyed by percent, each with its display text; LoadSettings
        /// selects the key equal to the stored level.
        /// </summary>
        private static readonly Dictionary<int, string> DEVICE_SCALING_LEVELS = new()
        {
            {100, "100%"},
            {140, "140%"},
            {180, "180%"}
        };

        // UI elements
        [Builder.Object] private readonly Stack stack;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtProgramPath;
        [Builder.Object] private readonly Entry txtWorkingDirectory;
        [Builder.Object] private readonly Entry txtRemoteProgram;
        [Builder.Object] private readonly Entry txtRemoteParameters;
        [Builder.Object] private readonly Entry txtExecuteAfterLogin;
        [Builder.Object] private readonly Entry txtServerName;
        [Builder.Object] private readonly Entry txtGatewayAccessToken;
        [Builder.Object] private readonly Entry txtLoadBalancing;
        [Builder.Object] private readonly Entry txtAzureRoleName;
        [Builder.Object] private readonly Entry txtHyperVInstance;
        [Builder.Object] private readonly Entry txtKDCServerURL;
        [Builder.Object] private readonly Button btnPort;
        [Builder.Object] private readonly Button btnBrowseFolders;
        [Builder.Object] private readonly Button butBrowseHost;
        [Builder.Object] private readonly Button btnChangeKeyboard;
        [Builder.Object] private readonly Box boxAlternateShell;
        [Builder.Object] private readonly Box boxRemoteApp;
        [Builder.Object] private readonly Box boxAfterLogin;
        [Builder.Object] private readonly Box boxReconnectionAttempts;
        [Builder.Object] private readonly Box boxAckTimeout;
        [Builder.Object] private readonly CheckButton chkAskForCredential;
        [Builder.Object] private readonly CheckButton chkConsole;
        [Builder.Object] private readonly CheckButton chkSpanMultipleDisplays;
        [Builder.Object] private readonly CheckButton chkUseAllMonitors;
        [Builder.Object] private readonly CheckButton chkCenterOnScreen;
        [Builder.Object] private readonly CheckButton chkDisplayConnectionBar;
        [Builder.Object] private readonly CheckButton chkConnectionBarPinned;
        [Builder.Object] private readonly CheckButton chkPrinters;
        [Builder.Object] private readonly CheckButton chkSerialPorts;
        [Builder.Object] private readonly CheckButton chkHardDrives;
        [Builder.Object] private readonly CheckButton chkClipboard;
        [Builder.Object] private readonly CheckButton chkMSTSCParsing;
        [Builder.Object] private readonly CheckButton chkSmartCards;
        [Builder.Object] private readonly CheckButton chkRedirectAll;
        [Builder.Object] private readonly CheckButton chkRedirectHome;
        [Builder.Object] private readonly CheckButton chkRedirectSpecificFolders;
        [Builder.Object] private readonly CheckButton chkStartProgramOnConnection;
        [Builder.Object] private readonly CheckButton chkRemoteApp;
        [Builder.Object] private readonly CheckButton chkExecuteAfterLogin;
        [Builder.Object] private readonly CheckButton chkDataCompression;
        [Builder.Object] private readonly CheckButton chkReconnect;
        [Builder.Object] private readonly CheckButton chkDesktopBackground;
        [Builder.Object] private readonly CheckButton chkFontSmoothing;
        [Builder.Object] private readonly CheckButton chkDesktopComposition;
        [Builder.Object] private readonly CheckButton chkShowContentWhileDragging;
        [Builder.Object] private readonly CheckButton chkMenuAndWindowAnimation;
        [Builder.Object] private readonly CheckButton chkBitmapCaching;
        [Builder.Object] private readonly CheckButton chkThemes;
        [Builder.Object] private readonly CheckButton chkNetworkLevelAuthentication;
        [Builder.Object] private readonly CheckButton chkPingForGateway;
        [Builder.Object] private readonly CheckButton chkGatewayBybassLocal;
        [Builder.Object] private readonly CheckButton chkGatewayUseCredentialsForRemote;
        [Builder.Object] private readonly CheckButton chkPromptCredsOnClient;
        [Builder.Object] private readonly CheckButton chkBackgroundInput;
        [Builder.Object] private readonly CheckButton chkPublicMode;
        [Builder.Object] private readonly CheckButton chkEnableSuperPan;
        [Builder.Object] private readonly CheckButton chkRestrictAdminMode;
        [Builder.Object] private readonly CheckButton chkEnhancedSession;
        [Builder.Object] private readonly CheckButton chkEnableTransportLayerSecurity;
        [Builder.Object] private readonly CheckButton chkEnableRemoteDesktopProtocolSecurity;
        [Builder.Object] private readonly CheckButton chkOptimizeForXRDP;
        [Builder.Object] private readonly CheckButton chkUseDefaultTCPAcknowledgementTimeout;
        [Builder.Object] private readonly ComboBox cbRDPType;
        [Builder.Object] private readonly ComboBox cbRemoteDesktopSize;
        [Builder.Object] private readonly ComboBox cbScreenSizingMode;
        [Builder.Object] private readonly ComboBox cbColor;
        [Builder.Object] private readonly ComboBox cbRemoteAudio;
        [Builder.Object] private readonly ComboBox cbRemoteAudioRecording;
        [Builder.Object] private readonly ComboBox cbKeyboard;
        [Builder.Object] private readonly ComboBox cbSendInputAsUnicode;
        [Builder.Object] private readonly ComboBox cbDataCompression;
        [Builder.Object] private readonly ComboBox cbConnectionSpeed;
        [Builder.Object] private readonly ComboBox cbAuthentificationLevels;
        [Builder.Object] private readonly ComboBox cbLogonMethod;
        [Builder.Object] private readonly ComboBox cbTransport;
        [Builder.Object] private readonly ComboBox cbEnableCredSSP;
        [Builder.Object] private readonly ComboBox cbLogoffMode;
        [Builder.Object] private readonly ComboBox cbAutoLogoff;
        [Builder.Object] private readonly ComboBox cbReconnectMode;
        [Builder.Object] private readonly ComboBox cbSandboxing;
        [Builder.Object] private readonly ComboBox cbCodecLevel;
        [Builder.Object] private readonly ComboBox cbServerAuthentication;
        [Builder.Object] private readonly ComboBox cbSSPIModule;
        [Builder.Object] private readonly ComboBox cbAuthenticationPackage;
        [Builder.Object] private readonly ComboBox cbKDCDectionMethod;
        [Builder.Object] private readonly ComboBox cbDeviceScalingLevel;
        [Builder.Object] private readonly Gtk.Label lblCustomWidth;
        [Builder.Object] private readonly Gtk.Label lblCustomHeight;
        [Builder.Object] private readonly SpinButton sbCustomWidth;
        [Builder.Object] private readonly SpinButton sbCustomHeight;
        [Builder.Object] private readonly SpinButton sbAfterLoginDelay;
        [Builder.Object] private readonly SpinButton sbReconnectAttempts;
        [Builder.Object] private readonly SpinButton sbMinInputSendInterval;
        [Builder.Object] private readonly SpinButton sbAzureID;
        [Builder.Object] private readonly SpinButton sbAckTimeout;
        [Builder.Object] private readonly SpinButton sbDesktopScalingLevel;
        [Builder.Object] private readonly SizeGroup grpHardDrives;
        [Builder.Object] private readonly SizeGroup sizeGroupAzure;
        [Builder.Object] private readonly SizeGroup sizeGroupHyperV;
        [Builder.Object] private readonly Grid gridHardDrives;
        [Builder.Object] private readonly Grid gridRDGatewaySettings;
        [Builder.Object] private readonly RadioButton rbGatewayAutoDetect;
        [Builder.Object] private readonly RadioButton rbGatewayDontUse;
        [Builder.Object] private readonly RadioButton rbGatewayUseTheseSettings;
        [Builder.Object] private readonly Gtk.Image imgAuthentication;
        [Builder.Object] private readonly Gtk.Image imgTransportSecurity;
        [Builder.Object] private readonly Gtk.Image imgSSPI;

        /// <summary>
        /// Not a builder field: the constructor creates it around the raw txtPassword widget so it
        /// can drive the password buttons.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly Entry txtRemoteDesktopFileName;
        [Builder.Object] private readonly Entry txtRemoteDesktopEmbeddedFileName;
        [Builder.Object] private readonly Gtk.Label lblEmbeddedFileName;
        [Builder.Object] private readonly TextView txtEmbeddedContent;

        /// <summary>
        /// Current port, set by LoadSettings, SelectPort or OnShowPortGenerator and read by
        /// SaveInConnection.
        /// </summary>
        private int port;
        /// <summary>
        /// Redirected folders, filled by LoadSettings and replaced by BrowseFolders.
        /// </summary>
        private List<string> redirectedDrives = new List<string>();

        /// <summary>
        /// Holds the gateway credentials that SaveInConnection copies.
        /// </summary>
        private Connection gatewayCredentials;
        private PasswordbuttonBox boxPasswordButtons;
        /// <summary>
        /// Keyboard layout ID and name; both are empty when no layout is chosen.
        /// </summary>
        private string keyboardLayoutID;

        private string keyboardLayoutName;
        /// <summary>
        /// Backing value for GatewayBypassLocalTemp; the getter computes a value only when this
        /// field is null.
        /// </summary>
        private bool? gatewayBypassLocalTempValue = false;
    }
}
