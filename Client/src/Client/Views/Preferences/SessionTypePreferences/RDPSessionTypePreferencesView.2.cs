/*
 * Builds the RDP preferences page from a Gtk builder layout. The constructor loads each RDP option
 * from OptionManager.Options into its widget, and Save writes them all back. Two values take other
 * paths. The keyboard layout is written to the options as soon as it is picked, so the constructor
 * keeps a copy for Cancel to restore. A newly chosen RDP client is held in NewRdpClientOptions
 * until Save decides whether to use it.
 */
using System.Collections.Generic;
using System.IO;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DefaultBoolean = Daldevel.RemoteDesktopManager.DefaultBoolean;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class RDPSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly Button butKeyboardLayout;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly CheckButton chkAutoLogOff;
        [Builder.Object] private readonly CheckButton chkDisableLogOffMultipleSelection;
        [Builder.Object] private readonly CheckButton chkAlwaysAsk;
        [Builder.Object] private readonly SpinButton spinWidth;
        [Builder.Object] private readonly SpinButton spinHeight;
        [Builder.Object] private readonly SpinButton sbAckTimeout;
        [Builder.Object] private readonly ComboBox cbAuthenticationLevel;
        [Builder.Object] private readonly ComboBox cbGatewayTransport;
        [Builder.Object] private readonly ComboBox cbMacroType;
        [Builder.Object] private readonly ComboBox cbCodecLevel;
        [Builder.Object] private readonly ComboBox cbSSPIModule;
        [Builder.Object] private readonly ComboBox cbAuthenticationPackage;
        [Builder.Object] private readonly ComboBox cbDisplay;
        [Builder.Object] private readonly ComboBox cbMonitor;
        [Builder.Object] private readonly ComboBox cbRemoteDesktopSize;
        [Builder.Object] private readonly ComboBox cbSandboxing;
        [Builder.Object] private readonly ComboBox cbScreenSizingMode;
        [Builder.Object] private readonly ComboBox cbUnicode;
        [Builder.Object] private readonly ListStore gatewayTransportStore;
        [Builder.Object] private readonly ListStore macroTypeStore;
        [Builder.Object] private readonly ListStore codecLevelStore;
        [Builder.Object] private readonly ListStore displayStore;
        [Builder.Object] private readonly ListStore monitorStore;
        /// <summary>
        /// Rows carry the ScreenSize value in column 1, which OnRemoteDesktopSizeChange reads to
        /// enable the custom size spinners.
        /// </summary>
        [Builder.Object] private readonly ListStore remoteDesktopSizeStore;
        [Builder.Object] private readonly ListStore screenSizingModeStore;
        [Builder.Object] private readonly ListStore unicodeStore;
        [Builder.Object] private readonly CheckButton chkIgnoreSystemProxy;
        [Builder.Object] private readonly Entry txtRDPClient;
        [Builder.Object] private readonly Label lblRDPClient;
        /// <summary>
        /// Copy of the keyboard layout taken when the page opens. Cancel puts it back because
        /// OnKeyboardLayout changes the live option right away.
        /// </summary>
        private readonly string oldKeyboardLayout;
        /// <summary>
        /// Set only by OnEditRDPClient. It stays null if no client is picked, and then Save keeps
        /// the stored client options.
        /// </summary>
        private RDPClientOptions NewRdpClientOptions { get; set; }

        public RDPSessionTypePreferencesView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private RDPSessionTypePreferencesView(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(RDPSessionTypePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Name = "rdp";
            Title = StaticResources.RDP;

            oldKeyboardLayout = (string)OptionManager.Options.RDPKeyboardLayout.Clone();
            butKeyboardLayout.Label = RDPService.GetKeyboardLayoutName(OptionManager.Options.RDPKeyboardLayout);
            chkAutoLogOff.Active = OptionManager.Options.RDPLogOffWhenDisconnecting;
            chkDisableLogOffMultipleSelection.Active = OptionManager.Options.RDPLogOffDisableOnMultipleSelection;
            spinHeight.Value = OptionManager.Options.RDPCustomHeight;
            spinWidth.Value = OptionManager.Options.RDPCustomWidth;

            sbAckTimeout.Value = OptionManager.Options.RDPTcpAcknowledgementTimeout;

            // Each PopulateLocalized call fills a combo with localized enum values and activates
            // the one the predicate matches, here the stored option.
            cbAuthenticationLevel.PopulateLocalized(value => value == OptionManager.Options.RDPAuthenticationLevel, new[] { AuthentificationLevel.Default });
            cbGatewayTransport.PopulateLocalized(value => value == OptionManager.Options.FreeRDPGatewayTransport, new[] { FreeRDPGatewayTransport.Default });
            cbMacroType.PopulateLocalized(value => value == OptionManager.Options.RDPLogOffMacroType, new[] { RDPLogOffMacroType.Default });

            cbCodecLevel.PopulateLocalized(value => value == OptionManager.Options.FreeRDPCodecLevel, new[] { FreeRDPCodecLevel.Remote });

            chkIgnoreSystemProxy.Active = OptionManager.Options.IgnoreSystemProxy;
            cbSSPIModule.PopulateLocalized(value => value == OptionManager.Options.RDPSspiModuleType, new[] { SspiModuleType.Default });
            cbAuthenticationPackage.PopulateLocalized(value => value == OptionManager.Options.RDPAuthenticationPackage, new[] { RDPAuthenticationPackage.Default });

            // The dictionary replaces the shown text for chosen values, so DefaultSize reads as
            // the Configured label.
            cbDisplay.PopulateLocalized(value => value == OptionManager.Options.RDPDisplayMode, new[] { ConnectionDisplayMode.Auto }, new Dictionary<ConnectionDisplayMode, string> { { ConnectionDisplayMode.DefaultSize, UIResources.lblConfigured } });

            cbMonitor.PopulateLocalized(value => value == OptionManager.Options.RDPDisplayMonitor, new[] { DisplayMonitor.MonitorNumber });

            // CurrentScreenSize is labelled as automatic, and null is passed where the other calls
            // give an array of values.
            cbRemoteDesktopSize.PopulateLocalized(value => value == OptionManager.Options.RDPDisplaySize, null, new Dictionary<ScreenSize, string> { { ScreenSize.CurrentScreenSize, UIResources.lblAutomatic } });

            // Integration modes are shown with the localized DefaultBoolean texts: AlwaysExternal
            // as False and AlwaysInternal as True.
            cbSandboxing.PopulateLocalized(value => value == OptionManager.Options.RDPApplicationIntegrationMode, new[] { ApplicationIntegrationMode.Default }, new Dictionary<ApplicationIntegrationMode, string>
            {
                { ApplicationIntegrationMode.AlwaysExternal, LocalizationManager.GetEnumText(DefaultBoolean.False) },
                { ApplicationIntegrationMode.AlwaysInternal, LocalizationManager.GetEnumText(DefaultBoolean.True) },
            });
            cbScreenSizingMode.PopulateLocalized(value => value == OptionManager.Options.RDPScreenSizingMode, new[] { RDPScreenSizingMode.Default, RDPScreenSizingMode.FitToWindow, RDPScreenSizingMode.SmartReconnect });
            cbUnicode.PopulateLocalized(value => value == OptionManager.Options.RDPSendInputAsUnicode, new[] { DefaultBoolean.Default });

            {
                // Chooses how the stored client is shown. Null shows the not-configured text.
                // AlwaysAsk ticks the check box and leaves the text field as loaded. A custom
                // client shows its full path, and any other client shows its translated RDP type.
                RDPClientOptions client = OptionManager.Options.DefaultRDPClientOptions;
                if (client == null)
                {
                    txtRDPClient.Text = UIResources.lblNotConfigured;
                }
                else if (client.AlwaysAsk)
                {
                    chkAlwaysAsk.Active = true;
                }
                else if (client.IsCustom)
                {
                    txtRDPClient.Text = client.CustomClient;
                }
                else
                {
                    txtRDPClient.Text = LocalizationManager.TranslateEnum(client.RDPType);
                }

                // Groups the client text, edit button and label under chkAlwaysAsk with
                // InverseValue set, tying their state to the opposite of the check box.
                WidgetGroup widgetGroup = new WidgetGroup(txtRDPClient, butEdit, lblRDPClient)
                {
                    InverseValue = true,
                    MainToggleWidget = chkAlwaysAsk
                };
            }
        }


        public bool Save()
        {
            // Every combo, spinner and check box is copied to the options unconditionally. The
            // keyboard layout is absent because OnKeyboardLayout has already stored it.
            OptionManager.Options.RDPAuthenticationLevel = cbAuthenticationLevel.GetSelectedValue<AuthentificationLevel>(-1);
            OptionManager.Options.FreeRDPGatewayTransport = cbGatewayTransport.GetSelectedValue<FreeRDPGatewayTransport>(-1);
            OptionManager.Options.RDPLogOffMacroType = cbMacroType.GetSelectedValue<RDPLogOffMacroType>(-1);
            OptionManager.Options.FreeRDPCodecLevel = cbCodecLevel.GetSelectedValue<FreeRDPCodecLevel>(-1);
            OptionManager.Options.RDPSspiModuleType = cbSSPIModule.GetSelectedValue<SspiModuleType>(-1);
            OptionManager.Options.RDPAuthenticationPackage = cbAuthenticationPackage.GetSelectedValue<RDPAuthenticationPackage>(-1);
            OptionManager.Options.RDPDisplayMode = cbDisplay.GetSelectedValue<ConnectionDisplayMode>(-1);
            OptionManager.Options.RDPDisplayMonitor = cbMonitor.GetSelectedValue<DisplayMonitor>(-1);
            OptionManager.Options.RDPDisplaySize = cbRemoteDesktopSize.GetSelectedValue<ScreenSize>(-1);
            OptionManager.Options.RDPApplicationIntegrationMode = cbSandboxing.GetSelectedValue<ApplicationIntegrationMode>(-1);
            OptionManager.Options.RDPScreenSizingMode = cbScreenSizingMode.GetSelectedValue<RDPScreenSizingMode>(-1);
            OptionManager.Options.RDPSendInputAsUnicode = cbUnicode.GetSelectedValue<DefaultBoolean>(-1);
            OptionManager.Options.IgnoreSystemProxy = chkIgnoreSystemProxy.Active;
            OptionManager.Options.RDPCustomHeight = spinHeight.ValueAsInt;
            OptionManager.Options.RDPCustomWidth = spinWidth.ValueAsInt;
            OptionManager.Options.RDPLogOffWhenDisconnecting = chkAutoLogOff.Active;
            OptionManager.Options.RDPLogOffDisableOnMultipleSelection = chkDisableLogOffMultipleSelection.Active;

            // When always ask is ticked, the client options are replaced with a new
            // RDPClientOptions. Otherwise a client picked on this page wins, and without one the
            // stored options are written back unchanged.
            OptionManager.Options.DefaultRDPClientOptions = chkAlwaysAsk.Active ? new RDPClientOptions() : NewRdpClientOptions ?? OptionManager.Options.DefaultRDPClientOptions;

            OptionManager.Options.RDPTcpAcknowledgementTimeout = sbAckTimeout.ValueAsInt;

            // Save has no validation and always reports success.
            return true;
        }

        public override void Cancel()
        {
            // Restores the layout captured in the constructor, undoing any choice made through
            // OnKeyboardLayout. Other widgets need no undo because they reach the options only in
            // Save.
            OptionManager.Options.RDPKeyboardLayout = oldKeyboardLayout;
        }

        private void OnRemoteDesktopSizeChange(object sender, System.EventArgs args)
        {
            // Width and height are editable only while the chosen size is Custom, and any other
            // size disables both. With no active row, their state stays as it is.
            if (cbRemoteDesktopSize.GetActiveIter(out TreeIter iter))
            {
                spinHeight.Sensitive = spinWidth.Sensitive = (ScreenSize)remoteDesktopSizeStore.GetValue(iter, 1) == ScreenSize.Custom;
            }
        }

        private void OnKeyboardLayout(object sender, System.EventArgs args)
        {
            // A dismissed selector leaves both the option and the button label untouched.
            if (!UIManager.ShowKeyboardSelector(out string selectedLayout))
            {
                return;
            }

            OptionManager.Options.RDPKeyboardLayout = selectedLayout;
            butKeyboardLayout.Label = RDPService.GetKeyboardLayoutName(selectedLayout);
        }

        private void OnEditRDPClient(object sender, System.EventArgs args)
        {
            // The window opens with MSTSC as the starting type.
            SelectExternalClientWindow<RDPType> window = new SelectExternalClientWindow<RDPType>(RDPType.MSTSC, ImageResources.RibbonRDPLarge, new[] { RDPType.Apache, RDPType.FreeRDP }, false);
            // Cancelling, or closing without options, leaves NewRdpClientOptions and the text
            // field as they were.
            if ((ResponseType)window.Run() == ResponseType.Cancel || window.RDPClientOptions == null)
            {
                return;
            }

            RDPClientOptions rdpClientOptions = window.RDPClientOptions;
            NewRdpClientOptions = rdpClientOptions;
            // The constructor shows a custom client's full path, but here only its file name is
            // shown.
            txtRDPClient.Text = rdpClientOptions.IsCustom ? System.IO.Path.GetFileName(rdpClientOptions.CustomClient) : LocalizationManager.TranslateEnum(rdpClientOptions.RDPType);
        }
    }
}
