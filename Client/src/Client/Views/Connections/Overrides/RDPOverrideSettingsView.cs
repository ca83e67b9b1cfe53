/*
 * Edits the RDP-specific fields of a connection override: screen size and sizing, audio, keyboard,
 * gateway credentials, folder redirection and device redirection. LoadConnectionInControls copies
 * the override into the widgets while the isLoading flag is set, then applies dependent
 * sensitivity once. SaveConnectionFromControls copies the widgets back. Gateway credentials are
 * edited by a nested CredentialOverrideSettingsView, which exchanges data through its
 * CredentialOverrideData. The redirected folder list lives in a field that the folder dialog
 * replaces. LoadConnectionInControls must run before saving or before any toggle handler, since
 * within this class it is the only place that creates the credential view.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;

namespace Client.Views.Connections.Overrides;

[OverrideSettingsViewForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
public sealed class RDPOverrideSettingsView : BaseConnectionOverrideView
{
    [Builder.Object] private readonly Button btnBrowseFolders;
    [Builder.Object] private readonly ComboBox cbRemoteDesktopSize;
    [Builder.Object] private readonly ComboBox cbScreenSizingMode;
    [Builder.Object] private readonly ComboBox cbRemoteAudio;
    [Builder.Object] private readonly ComboBox cbRemoteAudioRecording;
    [Builder.Object] private readonly ComboBox cbKeyboard;
    [Builder.Object] private readonly CheckButton chkSpanMultipleDisplays;
    [Builder.Object] private readonly CheckButton chkUseAllMonitors;
    [Builder.Object] private readonly CheckButton chkCenterOnScreen;
    [Builder.Object] private readonly CheckButton chkPrinters;
    [Builder.Object] private readonly CheckButton chkSerialPorts;
    [Builder.Object] private readonly CheckButton chkLocation;
    [Builder.Object] private readonly CheckButton chkOverrideClipboard;
    [Builder.Object] private readonly CheckButton chkOverrideGateway;
    [Builder.Object] private readonly CheckButton chkOverrideHardDrives;
    [Builder.Object] private readonly CheckButton chkOverrideKeyboard;
    [Builder.Object] private readonly CheckButton chkOverrideLocation;
    [Builder.Object] private readonly CheckButton chkOverridePorts;
    [Builder.Object] private readonly CheckButton chkOverridePrinters;
    [Builder.Object] private readonly CheckButton chkOverrideRemoteSound;
    [Builder.Object] private readonly CheckButton chkOverrideScreenSize;
    [Builder.Object] private readonly CheckButton chkOverrideSmartCards;
    [Builder.Object] private readonly CheckButton chkClipboard;
    [Builder.Object] private readonly CheckButton chkSmartCards;
    [Builder.Object] private readonly CheckButton chkRedirectAll;
    [Builder.Object] private readonly CheckButton chkRedirectHome;
    [Builder.Object] private readonly CheckButton chkRedirectSpecificFolders;
    [Builder.Object] private readonly Frame frmHardDrives;
    [Builder.Object] private readonly Label lblCustomWidth;
    [Builder.Object] private readonly Label lblCustomHeight;
    [Builder.Object] private readonly SpinButton sbCustomWidth;
    [Builder.Object] private readonly SpinButton sbCustomHeight;
    /// <summary>
    /// Set while LoadConnectionInControls writes widget values, so toggle handlers skip the
    /// dependent-state update until loading finishes.
    /// </summary>
    private bool isLoading;

    private CredentialOverrideSettingsView credentialView;

    /// <summary>
    /// Working copy of the redirected folders. BrowseFolders replaces it, and
    /// SaveConnectionFromControls writes it back and derives UsesHardDrives from it.
    /// </summary>
    private List<string> redirectedDrives = new();

    private bool? gatewayBypassLocalTempValue = false;

    /// <summary>
    /// Nothing is loaded here; the widgets stay empty until LoadConnectionInControls is called.
    /// </summary>
    public RDPOverrideSettingsView(Connection connection,
        BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode) : base(connection,
        connectionOverride, overrideMode, BuilderHelper.GetSourceFile())
    {
    }

    public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
    {
        this.isLoading = true;
        chkOverrideScreenSize.Active = connectionOverride.OverrideScreenSize;
        (cbScreenSizingMode.Model as ListStore)?.Clear();
        // The model is cleared on the line above so a repeated load does not append a second set
        // of rows; the same pattern precedes each PopulateLocalized call below.
        cbScreenSizingMode.PopulateLocalized(
            (value => value == connectionOverride.RDPScreenSizingMode), new[]
            {
                RDPScreenSizingMode.SmartResolution,
                RDPScreenSizingMode.WorkArea
            });
        (cbRemoteDesktopSize.Model as ListStore)?.Clear();
        cbRemoteDesktopSize.PopulateLocalized<ScreenSize>(value => value == connectionOverride.ScreenSize);
        chkCenterOnScreen.Active = connectionOverride.ExternalRDPCentered;
        chkSpanMultipleDisplays.Active = connectionOverride.Span;
        chkUseAllMonitors.Active = connectionOverride.MultiMonitors;
        // The spin buttons hold doubles; SaveConnectionFromControls truncates them back to int.
        sbCustomWidth.Value = (double)connectionOverride.CustomWidth;
        sbCustomHeight.Value = (double)connectionOverride.CustomHeight;
        chkOverrideRemoteSound.Active = connectionOverride.OverrideRemoteSound;
        (cbRemoteAudio.Model as ListStore)?.Clear();
        cbRemoteAudio.PopulateLocalized<SoundHook>(value => value == connectionOverride.RemoteComputerSound);
        chkOverrideKeyboard.Active = connectionOverride.OverrideKeyboardHook;
        (cbKeyboard.Model as ListStore)?.Clear();
        cbKeyboard.PopulateLocalized(value => value == connectionOverride.KeyboardHook,
            new[]
            {
                KeyboardHook.OnTheLocalComputer
            });
        // The credential view is built on the first load only and reused afterwards, bound to the
        // gridCredential widget from the builder.
        if (this.credentialView == null)
        {
            this.credentialView = new CredentialOverrideSettingsView(this.Connection,
                connectionOverride, this.OverrideMode, this.Builder.GetRawOwnedObject("gridCredential"));
        }

        // Gateway fields are first copied into the credential view's data object, which the view
        // then displays; the save path runs the same two steps in reverse order.
        connectionOverride.LoadGatewayCredentialInControls(this.credentialView.CredentialOverrideData);
        this.credentialView.LoadConnectionInControls(this.credentialView.CredentialOverrideData);
        // The chained assignment sets the gateway checkbox and enables the credential editor from
        // the same stored flag.
        this.credentialView.Sensitive = chkOverrideGateway.Active = connectionOverride.OverrideGateway;
        chkOverrideHardDrives.Active = connectionOverride.OverrideResources;
        chkRedirectAll.Active = connectionOverride.RedirectRootMac;
        chkRedirectHome.Active = connectionOverride.RedirectHomeMac;
        chkRedirectSpecificFolders.Active = connectionOverride.RedirectDrivesMac;
        btnBrowseFolders.Sensitive = chkRedirectSpecificFolders.Active;
        // A new list is built so folder edits stay off the override's array until save; a null
        // array becomes an empty list.
        this.redirectedDrives = new List<string>(connectionOverride.RedirectedDrives ?? Array.Empty<string>());
        chkOverridePrinters.Active = connectionOverride.OverridePrinters;
        chkPrinters.Active = connectionOverride.UsesPrinters;
        chkOverridePorts.Active = connectionOverride.OverridePorts;
        chkSerialPorts.Active = connectionOverride.UsesPorts;
        chkOverrideLocation.Active = connectionOverride.OverrideLocation;
        chkLocation.Active = connectionOverride.UsesLocation;
        chkOverrideClipboard.Active = connectionOverride.OverrideClipboard;
        chkClipboard.Active = connectionOverride.UsesClipboard;
        chkOverrideSmartCards.Active = connectionOverride.OverrideSmartCards;
        chkSmartCards.Active = connectionOverride.UsesSmartCards;
        // Loading is marked finished before SetControlStates, so the dependent states are computed
        // once from the final values.
        this.isLoading = false;
        SetControlStates();
        return true;
    }

    public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
    {
        if (connectionOverride == null)
        {
            // A null override is rejected with false and nothing is written.
            return false;
        }
        connectionOverride.OverrideScreenSize = chkOverrideScreenSize.Active;
        connectionOverride.ScreenSize = cbRemoteDesktopSize.GetSelectedValue<ScreenSize>(-1);
        connectionOverride.CustomWidth = (int)sbCustomWidth.Value;
        connectionOverride.CustomHeight = (int)sbCustomHeight.Value;
        connectionOverride.RDPScreenSizingMode = cbScreenSizingMode.GetSelectedValue<RDPScreenSizingMode>(-1);
        connectionOverride.MultiMonitors = chkUseAllMonitors.Active;
        connectionOverride.Span = chkSpanMultipleDisplays.Active;
        connectionOverride.ExternalRDPCentered = chkCenterOnScreen.Active;
        connectionOverride.OverrideGateway = chkOverrideGateway.Active;
        // When the gateway is not overridden, every gateway credential field is blanked so stale
        // credentials are not kept on the override.
        if (!connectionOverride.OverrideGateway)
        {
            connectionOverride.GatewayCredentialConnectionID = string.Empty;
            connectionOverride.GatewayPersonalConnectionID = string.Empty;
            connectionOverride.GatewayDomain = string.Empty;
            connectionOverride.GatewayPassword = string.Empty;
            connectionOverride.GatewayUserName = string.Empty;
            connectionOverride.GatewayCredentialDynamicValue = string.Empty;
            connectionOverride.GatewayCredentialDynamicDescription = string.Empty;
            connectionOverride.GatewayCredentialConnectionGroup = string.Empty;
        }
        else
        {
            // The credential view must write its widgets into CredentialOverrideData before that
            // data is copied onto the override.
            this.credentialView.SaveConnectionFromControls(this.credentialView.CredentialOverrideData);
            connectionOverride.SaveGatewayCredentialFromControls(this.credentialView.CredentialOverrideData);
        }

        connectionOverride.OverrideKeyboardHook = chkOverrideKeyboard.Active;
        connectionOverride.KeyboardHook = cbKeyboard.GetSelectedValue<KeyboardHook>(-1);
        // The hard-drive override counts only while its checkbox is both enabled and checked.
        connectionOverride.OverrideResources = chkOverrideHardDrives.Active && chkOverrideHardDrives.Sensitive;
        connectionOverride.RedirectRootMac = chkRedirectAll.Active;
        connectionOverride.RedirectHomeMac = chkRedirectHome.Active;
        connectionOverride.RedirectDrivesMac = chkRedirectSpecificFolders.Active;
        // UsesHardDrives follows the list: an empty list stores an empty array and false, while
        // three folders give true and a three-element array.
        if (this.redirectedDrives.IsNullOrEmpty())
        {
            connectionOverride.UsesHardDrives = false;
            connectionOverride.RedirectedDrives = ArrayUtils.Empty;
        }
        else
        {
            connectionOverride.UsesHardDrives = true;
            connectionOverride.RedirectedDrives = this.redirectedDrives.ToArray();
        }
        connectionOverride.OverridePrinters = chkOverridePrinters.Active;
        connectionOverride.UsesPrinters = chkPrinters.Active;
        connectionOverride.OverrideRemoteSound = chkOverrideRemoteSound.Active;
        connectionOverride.RemoteComputerSound = cbRemoteAudio.GetSelectedValue<SoundHook>(-1);
        connectionOverride.OverridePorts = chkOverridePorts.Active;
        connectionOverride.UsesPorts = chkSerialPorts.Active;
        connectionOverride.OverrideLocation = chkOverrideLocation.Active;
        connectionOverride.UsesLocation = chkLocation.Active;
        connectionOverride.OverrideClipboard = chkOverrideClipboard.Active;
        connectionOverride.UsesClipboard = chkClipboard.Active;
        connectionOverride.OverrideSmartCards = chkOverrideSmartCards.Active;
        connectionOverride.UsesSmartCards = chkSmartCards.Active;
        return true;
    }

    private void SetControlStates(object sender, EventArgs args)
    {
        // For a toggle placed directly in a frame, every sibling is enabled only while the toggle
        // is checked. The toggle itself stays enabled so it can be turned back on. This part runs
        // even during loading.
        if (sender is ToggleButton toggle && toggle.Parent is Frame frame)
        {
            frame.Children.ForEach(widget =>
                widget.Sensitive = widget == toggle || toggle.Active);
        }

        // During loading the remaining states are applied once at the end of
        // LoadConnectionInControls instead.
        if (this.isLoading)
        {
            return;
        }
        SetControlStates();
    }

    /// <summary>
    /// Hides the base member of the same name. The browse button needs the specific-folders option
    /// both enabled and checked, and the credential editor follows the gateway override checkbox.
    /// </summary>
    private new void SetControlStates()
    {
        this.btnBrowseFolders.Sensitive = this.chkRedirectSpecificFolders.Sensitive && this.chkRedirectSpecificFolders.Active;
        this.credentialView.Sensitive = this.chkOverrideGateway.Active;
    }

    private void BrowseFolders(object sender, EventArgs args)
    {
        // The dialog starts from the current folder list; only an Apply response replaces it, and
        // the dialog is disposed on both paths.
        FolderSelectionWindow dialog = new FolderSelectionWindow(this.redirectedDrives);
        int response = dialog.Run();

        if (response != (int)ResponseType.Apply)
        {
            dialog.Dispose();
            return;
        }
        this.redirectedDrives = dialog.FolderList;
        dialog.Dispose();
    }

    private void OnRemoteDesktopSizeChange(object sender, EventArgs args)
    {
        // With no selected row there is nothing to evaluate, so visibility is left unchanged.
        if (!cbRemoteDesktopSize.GetActiveIter(out TreeIter it))
        {
            return;
        }
        
        // The custom width and height labels and spin buttons are shown only for ScreenSize.Custom
        // and hidden for every other size.
        bool isCustom = cbRemoteDesktopSize.GetSelectedValue<ScreenSize>(-1) == ScreenSize.Custom;
        lblCustomHeight.Visible = isCustom;
        lblCustomWidth.Visible = isCustom;
        sbCustomHeight.Visible = isCustom;
        sbCustomWidth.Visible = isCustom;
    }
}
