/*
 * Builds the RDP preferences page. The constructor copies the current RDP options into check
 * boxes, spin buttons and localized combo boxes, and shows the default RDP client. Save writes
 * every control back to OptionManager.Options and always succeeds. The keyboard layout is the
 * exception: OnKeyboardLayout writes it to the options at once, so the constructor keeps a
 * snapshot that Cancel restores. A client chosen through OnEditRDPClient waits in
 * NewRdpClientOptions until Save applies it.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Client.Controls;
using Client.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using System.IO;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Collections.Generic;
using Gtk;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class RDPSessionTypePreferencesView : BasePreferencesView, Interfaces.ISettingPage
    {
        [global::Gtk.Builder.Object] private readonly global::Gtk.Button butKeyboardLayout;
        [global::Gtk.Builder.Object] private readonly global::Gtk.Button butEdit;

        [global::Gtk.Builder.Object] private readonly global::Gtk.CheckButton chkAutoLogOff;
        [global::Gtk.Builder.Object] private readonly global::Gtk.CheckButton chkDisableLogOffMultipleSelection;
        [global::Gtk.Builder.Object] private readonly global::Gtk.CheckButton chkAlwaysAsk;

        [global::Gtk.Builder.Object] private readonly global::Gtk.SpinButton spinWidth;
        [global::Gtk.Builder.Object] private readonly global::Gtk.SpinButton spinHeight;
        [global::Gtk.Builder.Object] private readonly global::Gtk.SpinButton sbAckTimeout;

        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbAuthenticationLevel;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbGatewayTransport;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbMacroType;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbCodecLevel;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbSSPIModule;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbAuthenticationPackage;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbDisplay;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbMonitor;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbRemoteDesktopSize;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbSandboxing;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbScreenSizingMode;
        [global::Gtk.Builder.Object] private readonly global::Gtk.ComboBox cbUnicode;

        [global::Gtk.Builder.Object] private readonly ListStore gatewayTransportStore;
        [global::Gtk.Builder.Object] private readonly ListStore macroTypeStore;
        [global::Gtk.Builder.Object] private readonly ListStore codecLevelStore;
        [global::Gtk.Builder.Object] private readonly ListStore displayStore;
        [global::Gtk.Builder.Object] private readonly ListStore monitorStore;
        [global::Gtk.Builder.Object] private readonly ListStore remoteDesktopSizeStore;
        [global::Gtk.Builder.Object] private readonly ListStore screenSizingModeStore;
        [global::Gtk.Builder.Object] private readonly ListStore unicodeStore;

        [global::Gtk.Builder.Object] private readonly CheckButton chkIgnoreSystemProxy;
        [global::Gtk.Builder.Object] private readonly Entry txtRDPClient;
        [global::Gtk.Builder.Object] private readonly Label lblRDPClient;

        /// <summary>
        /// Snapshot of the keyboard layout taken at construction. It is needed because the layout
        /// button changes the options before Save, so Cancel must write this value back.
        /// </summary>
        private readonly string oldKeyboardLayout;

        /// <summary>
        /// Null until the user picks a client with the Edit button. When it is still null, Save
        /// keeps the stored client options.
        /// </summary>
        private RDPClientOptions NewRdpClientOptions { get; set; }

        public RDPSessionTypePreferencesView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private RDPSessionTypePreferencesView(global::Gtk.Builder builder) : base(builder.GetRawOwnedObject("RDPSessionTypePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "rdp";
            Title = StaticResources.RDP;

            // Strings are immutable, so this snapshot keeps the old value even after
            // OnKeyboardLayout assigns a new string to the option.
            oldKeyboardLayout = (string)OptionManager.Options.RDPKeyboardLayout.Clone();
            butKeyboardLayout.Label = RDPService.GetKeyboardLayoutName(OptionManager.Options.RDPKeyboardLayout);

            // Only DefaultBoolean.True checks the box. Save writes back True or False, so a stored
            // Default becomes False if the page is saved with the box unchecked.
            chkAutoLogOff.Active = OptionManager.Options.RDPLogOffWhenDisconnecting == DefaultBoolean.True;
            chkDisableLogOffMultipleSelection.Active = OptionManager.Options.RDPLogOffDisableOnMultipleSelection;

            spinHeight.Value = OptionManager.Options.RDPCustomHeight;
            spinWidth.Value = OptionManager.Options.RDPCustomWidth;
            sbAckTimeout.Value = OptionManager.Options.RDPTcpAcknowledgementTimeout;

            // Each call gets a predicate that preselects the entry equal to the stored option.
            // Where a dictionary is passed, it replaces the display text of the listed enum
            // values.
            WidgetUtils.PopulateLocalized(cbAuthenticationLevel, value => value == OptionManager.Options.RDPAuthenticationLevel, new[] { AuthentificationLevel.Default });
            WidgetUtils.PopulateLocalized(cbGatewayTransport, value => value == OptionManager.Options.FreeRDPGatewayTransport, new[] { FreeRDPGatewayTransport.Default });
            WidgetUtils.PopulateLocalized(cbMacroType, value => value == OptionManager.Options.RDPLogOffMacroType, new[] { RDPLogOffMacroType.Default });
            WidgetUtils.PopulateLocalized(cbCodecLevel, value => value == OptionManager.Options.FreeRDPCodecLevel, new[] { FreeRDPCodecLevel.Default });
            chkIgnoreSystemProxy.Active = OptionManager.Options.IgnoreSystemProxy;
            WidgetUtils.PopulateLocalized(cbSSPIModule, value => value == OptionManager.Options.RDPSspiModuleType, new[] { SspiModuleType.Default });
            WidgetUtils.PopulateLocalized(cbAuthenticationPackage, value => value == OptionManager.Options.RDPAuthenticationPackage, new[] { RDPAuthenticationPackage.Default });
            // Here ConnectionDisplayMode.Default is shown with the "configured" label text rather
            // than its enum name.
            WidgetUtils.PopulateLocalized(cbDisplay, value => value == OptionManager.Options.RDPDisplayMode, new[] { ConnectionDisplayMode.Undocked },
                                          new Dictionary<ConnectionDisplayMode, string> { { ConnectionDisplayMode.Default, UIResources.lblConfigured } });
            WidgetUtils.PopulateLocalized(cbMonitor, value => value == OptionManager.Options.RDPDisplayMonitor, new[] { DisplayMonitor.Default });
            // This call passes null where the other calls pass an array, and ScreenSize.Default is
            // labelled as automatic.
            WidgetUtils.PopulateLocalized(cbRemoteDesktopSize, value => value == OptionManager.Options.RDPDisplaySize, null,
                                          new Dictionary<ScreenSize, string> { { ScreenSize.Default, UIResources.lblAutomatic } });
            // The two nesting modes are shown with the localized False and True texts, so the user
            // sees a yes/no choice.
            WidgetUtils.PopulateLocalized(cbSandboxing, value => { return value == OptionManager.Options.RDPApplicationIntegrationMode; }, new[] { ApplicationIntegrationMode.Default },
                                          new Dictionary<ApplicationIntegrationMode, string> {
                                                { ApplicationIntegrationMode.AvoidNesting, LocalizationManager.GetEnumText(DefaultBoolean.False) },
                                                { ApplicationIntegrationMode.AllowNesting, LocalizationManager.GetEnumText(DefaultBoolean.True) }});
            WidgetUtils.PopulateLocalized(cbScreenSizingMode, value => value == OptionManager.Options.RDPScreenSizingMode,
                                          new[] { RDPScreenSizingMode.Default, RDPScreenSizingMode.SmartReconnect, RDPScreenSizingMode.ScrollBars });
            WidgetUtils.PopulateLocalized(cbUnicode, value => value == OptionManager.Options.RDPSendInputAsUnicode, new[] { DefaultBoolean.Default });

            // Four cases are handled. No client options shows the "not configured" text. AlwaysAsk
            // only checks the box and leaves the text unchanged. A custom client shows the full
            // custom string, while a known client type shows its translated name.
            RDPClientOptions rdpClient = OptionManager.Options.DefaultRDPClientOptions;
            if (rdpClient == null)
            {
                txtRDPClient.Text = UIResources.lblNotConfigured;
            }
            else if (rdpClient.AlwaysAsk)
            {
                chkAlwaysAsk.Active = true;
            }
            else if (rdpClient.IsCustom)
            {
                txtRDPClient.Text = rdpClient.CustomClient;
            }
            else
            {
                txtRDPClient.Text = LocalizationManager.TranslateEnum(rdpClient.RDPType);
            }

            // Puts the client text, Edit button and label in a group with chkAlwaysAsk as the main
            // toggle and InverseValue set. The instance is not kept in a field.
            new WidgetGroup(txtRDPClient, butEdit, lblRDPClient)
            {
                InverseValue = true,
                MainToggleWidget = chkAlwaysAsk
            };
        }

        /// <summary>
        /// Unlike the others page, this Save does no validation and always returns true.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.RDPAuthenticationLevel = WidgetUtils.GetSelectedValue<AuthentificationLevel>(cbAuthenticationLevel);
            OptionManager.Options.FreeRDPGatewayTransport = WidgetUtils.GetSelectedValue<FreeRDPGatewayTransport>(cbGatewayTransport);
            OptionManager.Options.RDPLogOffMacroType = WidgetUtils.GetSelectedValue<RDPLogOffMacroType>(cbMacroType);
            OptionManager.Options.FreeRDPCodecLevel = WidgetUtils.GetSelectedValue<FreeRDPCodecLevel>(cbCodecLevel);
            OptionManager.Options.RDPSspiModuleType = WidgetUtils.GetSelectedValue<SspiModuleType>(cbSSPIModule);
            OptionManager.Options.RDPAuthenticationPackage = WidgetUtils.GetSelectedValue<RDPAuthenticationPackage>(cbAuthenticationPackage);
            OptionManager.Options.RDPDisplayMode = WidgetUtils.GetSelectedValue<ConnectionDisplayMode>(cbDisplay);
            OptionManager.Options.RDPDisplayMonitor = WidgetUtils.GetSelectedValue<DisplayMonitor>(cbMonitor);
            OptionManager.Options.RDPDisplaySize = WidgetUtils.GetSelectedValue<ScreenSize>(cbRemoteDesktopSize);
            OptionManager.Options.RDPApplicationIntegrationMode = WidgetUtils.GetSelectedValue<ApplicationIntegrationMode>(cbSandboxing);
            OptionManager.Options.RDPScreenSizingMode = WidgetUtils.GetSelectedValue<RDPScreenSizingMode>(cbScreenSizingMode);
            OptionManager.Options.RDPSendInputAsUnicode = WidgetUtils.GetSelectedValue<DefaultBoolean>(cbUnicode);
            OptionManager.Options.IgnoreSystemProxy = chkIgnoreSystemProxy.Active;

            // ValueAsInt rounds the spin values. Width and height are saved even when the size is
            // not Custom.
            OptionManager.Options.RDPCustomHeight = spinHeight.ValueAsInt;
            OptionManager.Options.RDPCustomWidth = spinWidth.ValueAsInt;

            // The check box maps only to True or False, never back to Default.
            OptionManager.Options.RDPLogOffWhenDisconnecting = chkAutoLogOff.Active ? DefaultBoolean.True : DefaultBoolean.False;
            OptionManager.Options.RDPLogOffDisableOnMultipleSelection = chkDisableLogOffMultipleSelection.Active;

            // The client options are chosen in order. A checked AlwaysAsk stores a fresh
            // RDPClientOptions. If it is unchecked, a client picked during this session is stored.
            // Otherwise the existing options are reassigned unchanged; for example, a user who
            // never opens Edit keeps the old client.
            OptionManager.Options.DefaultRDPClientOptions = chkAlwaysAsk.Active ? new RDPClientOptions() : this.NewRdpClientOptions ?? OptionManager.Options.DefaultRDPClientOptions;
            // The acknowledgement timeout is saved as a rounded integer, like the custom size.
            OptionManager.Options.RDPTcpAcknowledgementTimeout = sbAckTimeout.ValueAsInt;
            return true;
        }

        /// <summary>
        /// Only the keyboard layout needs restoring, because the other controls write to the
        /// options only in Save.
        /// </summary>
        public override void Cancel()
        {
            OptionManager.Options.RDPKeyboardLayout = oldKeyboardLayout;
        }

        /// <summary>
        /// Width and height become editable only when the selected size, read from column 1 of the
        /// store, is ScreenSize.Custom.
        /// </summary>
        private void OnRemoteDesktopSizeChange(object sender, EventArgs args)
        {
            if (cbRemoteDesktopSize.GetActiveIter(out TreeIter iter))
            {
                this.spinHeight.Sensitive = this.spinWidth.Sensitive = ((ScreenSize)remoteDesktopSizeStore.GetValue(iter, 1)) == ScreenSize.Custom;
            }
        }

        /// <summary>
        /// A cancelled selector leaves both the option and the button label untouched. Otherwise
        /// the new layout is applied to the options immediately, before Save.
        /// </summary>
        private void OnKeyboardLayout(object sender, EventArgs args)
        {
            if (!UIManager.ShowKeyboardSelector(out string layoutString))
            {
                return;
            }

            // This immediate write is why Cancel must restore oldKeyboardLayout.
            OptionManager.Options.RDPKeyboardLayout = layoutString;
            butKeyboardLayout.Label = RDPService.GetKeyboardLayoutName(layoutString);
        }

        /// <summary>
        /// The window opens with Mstsc as its initial type and with the two FreeRDP types passed as
        /// a list; reset is not allowed.
        /// </summary>
        private void OnEditRDPClient(object sender, EventArgs args)
        {
            SelectExternalClientWindow<RDPType> client = new SelectExternalClientWindow<RDPType>(RDPType.Mstsc, ImageResources.GetSvgLargeImage(SvgNames.RDP, ImagePaletteType.Color),
                                                                                                 new RDPType[] { RDPType.FreeRDPFromAmazon, RDPType.FreeRDPFromFreeRDP }, allowReset: false);
            // A cancel or a null result returns early, so any earlier choice in
            // NewRdpClientOptions is kept.
            if (client.Run() == (int)ResponseType.Cancel || client.RDPClientOptions == null)
            {
                return;
            }

            RDPClientOptions rdpClient = client.RDPClientOptions;
            NewRdpClientOptions = rdpClient;

            // A custom client shows only its file name, so "/opt/rdp/client" is displayed as
            // "client". The constructor shows the full custom string instead.
            this.txtRDPClient.Text = rdpClient.IsCustom ? Path.GetFileName(rdpClient.CustomClient) : LocalizationManager.TranslateEnum(rdpClient.RDPType);
        }
    }
}
