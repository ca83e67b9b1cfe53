/*
 * A GTK settings page for a connection's VPN setup: the open mode, close mode, group name, VPN
 * type, credentials and advanced options. Changing the type runs OnTypeChange, which swaps the
 * type-specific page at notebook index 1 and then has SetControlStates recompute every control's
 * sensitivity from the mode, the type descriptor and the edit rights. Saving first validates in
 * CanSave, then writes the controls in SaveConnectionFromControls, then calls the type page's Save
 * and the advanced view's Save. The connect and disconnect buttons write the controls into the
 * bound Connection before opening or closing the VPN.
 */
using System;
using System.Collections.Generic;
using Client.Views.Connections.VPNSettings;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Client.Windows.VPN;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using Help = Daldevel.RemoteDesktopManager.Help;
using Policy = Daldevel.RemoteDesktopManager.Business.Policy;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Connections;

public class ConnectionVPNSettingsView : BaseConnectionSettingsView
{
    /// <summary>
    /// Column indexes in the open-mode and close-mode stores; the value column holds the enum that
    /// CurrentVPNMode and CurrentVPNCloseMode cast back.
    /// </summary>
    private const int COMBO_BOX_NAME = 0;
    private const int COMBO_BOX_VALUE = 1;
    
    /// <summary>
    /// Column indexes in storeVPNType; the value column holds the VPNTypeDescriptor object itself.
    /// </summary>
    private const int COMBO_BOX_VPN_IMAGE = 0;
    private const int COMBO_BOX_VPN_NAME = 1;
    private const int COMBO_BOX_VPN_VALUE = 2;
    
    [Builder.Object] private readonly Notebook notebook;
    
    [Builder.Object] private readonly Label lblType;
    [Builder.Object] private readonly Label lblUnsupported;
    [Builder.Object] private readonly ComboBox cbVPNType;
    [Builder.Object] private readonly ListStore storeVPNType;
    
    [Builder.Object] private readonly Label lblConnect;
    [Builder.Object] private readonly ComboBox cbVPNOpenMode;
    [Builder.Object] private readonly ListStore storeVPNOpenMode;
    [Builder.Object] private readonly Button butAdvancedSettings;
    
    [Builder.Object] private readonly Label lblClose;
    [Builder.Object] private readonly ComboBox cbVPNCloseMode;
    [Builder.Object] private readonly ListStore storeVPNCloseMode;
    
    [Builder.Object] private readonly Label lblVPNGroup;
    [Builder.Object] private readonly ComboBox cbVPNGroupName;
    [Builder.Object] private readonly ListStore storeVPNGroupName;
    [Builder.Object] private readonly Button butAddVPNGroup;
    
    [Builder.Object] private readonly Image imgLogo;
    [Builder.Object] private readonly Button butConnectVPN;
    [Builder.Object] private readonly Button butDisconnectVPN;
    
    [Builder.Object] private readonly CredentialSettingsView frameCredentialSettings;
    [Builder.Object] private readonly Frame frameInstallationPath;
    
    
    private readonly AdvancedVPNSettingsView advancedVpnSettingsView;
    
    /// <summary>
    /// Last page built by LoadVPNTypeFromControls; it stays null when the factory returns something
    /// that is not a BaseVPNSettingsView.
    /// </summary>
    private BaseVPNSettingsView currentFrame;
    /// <summary>
    /// Every type page created so far, one per Application/ApplicationSubType pair;
    /// SetControlStates pushes flags into all of them, not only the visible one.
    /// </summary>
    private readonly List<BaseVPNSettingsView> vpnFrameList;
    private readonly VPNConnectionAdvancedSettings advancedSettings;

    public bool EmbeddedMode { get; set; }

    private bool CanEdit => Engine.Context.AllowEdit && Engine.Role.CanEditVPNSSHGatewayConfiguration(Connection);

    /// <summary>
    /// The parentheses make this (LocalVPN or any mode but DetectRunningApplication) and not view
    /// mode.
    /// </summary>
    private bool VPNTypeEnabled => (Connection.ConnectionType == ConnectionType.LocalVPN || CurrentVPNMode != VPNMode.DetectRunningApplication) && !IsViewMode;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is LocalVPN or (mode neither None nor
    /// DetectRunningApplication), and not view mode. For example, a non-LocalVPN connection in mode
    /// None gives false.
    /// </summary>
    private bool VPNEnabled => (Connection.ConnectionType == ConnectionType.LocalVPN || CurrentVPNMode != VPNMode.None && CurrentVPNMode != VPNMode.DetectRunningApplication) && !IsViewMode;

    private bool AllowCloseMode => CurrentVPNMode != VPNMode.None;
    
    private string CredentialConnectionGroup { get; set; }
    private string CredentialDynamicConnectionID { get; set; }
    private string CredentialDynamicDescription { get; set; }
    private string CredentialDynamicValue { get; set; }
    
    /// <summary>
    /// Index 1 is where type pages are inserted; any other page there, or no page, yields null.
    /// </summary>
    private BaseVPNSettingsView? CurrentVPNSettingView => this.notebook.GetNthPage(1) as BaseVPNSettingsView;

    private VPNTypeDescriptor CurrentVPNTypeDescriptor
    {
        get
        {
            // With no active row there is no type, so callers must handle null.
            if (!this.cbVPNType.GetActiveIter(out var iter))
            {
                return null;
            }

            return this.storeVPNType.GetValue(iter, COMBO_BOX_VPN_VALUE) as VPNTypeDescriptor;
        }
    }

    private VPNMode CurrentVPNMode
    {
        get
        {
            if (!this.cbVPNOpenMode.GetActiveIter(out var iter))
            {
                return VPNMode.None;
            }

            return (VPNMode)this.storeVPNOpenMode.GetValue(iter, COMBO_BOX_VALUE);
        }
    }

    private VPNCloseMode CurrentVPNCloseMode
    {
        get
        {
            if (!this.cbVPNCloseMode.GetActiveIter(out var iter))
            {
                return VPNCloseMode.None;
            }

            return (VPNCloseMode)this.storeVPNCloseMode.GetValue(iter, COMBO_BOX_VALUE);
        }
    }
    
    /// <summary>
    /// Returns false when validation or a sub-view save fails. Returns true without writing
    /// anything when the user may not edit. The steps stop at the first failure, but by then writes
    /// from earlier steps are already on connectionToSave.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        if (!this.CanSave())
        {
            return false;
        }

        if (!this.CanEdit)
        {
            return true;
        }

        this.SaveConnectionFromControls(connectionToSave);
        // A missing type page gives null, and null == false is false, so that case passes.
        if (this.CurrentVPNSettingView?.Save() == false)
        {
            return false;
        }

        if (!this.advancedVpnSettingsView.Save())
        {
            return false;
        }
        
        return true;
    }

    private bool CanSave()
    {
        // With mode None nothing else is validated.
        if (this.CurrentVPNMode == VPNMode.None)
        {
            return true;
        }
        
        // This reads as: no descriptor, or (no page and the type is supported). So an unsupported
        // type without a page passes.
        if (this.CurrentVPNTypeDescriptor == null || this.CurrentVPNSettingView == null && this.CurrentVPNTypeDescriptor.IsSupported)
        {
            UIManager.ShowValidationMessage(MsgResources.NoVPNTypeSelected);
            return false;
        }

        if (this.CurrentVPNMode == VPNMode.AutoDetect && string.IsNullOrEmpty(this.advancedSettings.DetectNetworkAdapterName))
        {
            UIManager.ShowValidationMessage(MsgResources.TheVPNNetworkAdapterNameIsRequired);
            return false;
        }

        // A missing type page counts as valid.
        if (!(this.CurrentVPNSettingView?.CanSaveConnectionFromControls() ?? true))
        {
            return false;
        }

        return true;
    }

    private void SaveConnectionFromControls(Connection connectionToSave)
    {
        if (!this.CanEdit)
        {
            return;
        }

        // Nothing is written when the connection has no VPN object.
        if (connectionToSave?.VPN == null)
        {
            return;
        }
        
        // LocalVPN connections only get mode None and close mode No; the other controls are
        // ignored.
        if (connectionToSave.ConnectionType == ConnectionType.LocalVPN)
        {
            connectionToSave.VPN.Mode = VPNMode.None;
            connectionToSave.VPN.CloseMode = VPNCloseMode.No;
            
            return;
        }

        // The reset runs before the credential frame and the fields below, so they are written
        // onto the reset settings.
        connectionToSave.ResetVPN();
        this.frameCredentialSettings.Save(connectionToSave);

        connectionToSave.VPN.Mode = this.CurrentVPNMode;
        connectionToSave.VPN.CloseMode = this.CurrentVPNCloseMode;
        connectionToSave.VPN.VPNGroupName = this.cbVPNGroupName.Entry.Text;

        // With no type selected, Application and ApplicationSubType keep whatever the reset left.
        if (this.CurrentVPNTypeDescriptor != null)
        {
            connectionToSave.VPN.Application = this.CurrentVPNTypeDescriptor.Application;
            connectionToSave.VPN.ApplicationSubType = this.CurrentVPNTypeDescriptor.ApplicationSubType;
        }
        
        this.advancedSettings.SaveToConnection(connectionToSave);
    }

    private void LoadVPNTypeFromControls()
    {
        if (this.CurrentVPNTypeDescriptor is not { } connectionTypeDescriptor)
        {
            return;
        }
        
        // This may yield null, yet the logo below is still updated from the descriptor.
        this.currentFrame = SettingsViewFactories.SettingsView
            .Create(connectionTypeDescriptor, Engine, Connection, ConnectionEditMode) as BaseVPNSettingsView;
        
        this.imgLogo.Pixbuf = (Pixbuf)connectionTypeDescriptor.DefaultLargeImage;

        if (this.currentFrame == null)
        {
            return;
        }

        // The list keeps one page per Application and ApplicationSubType pair. A later page for a
        // pair already in the list replaces the older one.
        this.vpnFrameList.RemoveAll(view => view.Application == this.currentFrame.Application &&
                                            view.ApplicationSubType == this.currentFrame.ApplicationSubType);
        this.vpnFrameList.Add(this.currentFrame);

        // The page goes in at index 1, the index CurrentVPNSettingView reads, so from here that
        // property returns this new page.
        this.notebook.InsertPage(this.currentFrame,
            new Label(UIResources.lblSettings + " (" + this.CurrentVPNTypeDescriptor.DisplayName + ")"), 1);

        // Privacy and the connection ID are set before RefreshVPNList and LoadInControls, which
        // run on the new page.
        this.CurrentVPNSettingView.IsPrivate = Connection.IsPrivate;
        this.CurrentVPNSettingView.CurrentConnectionID = Connection.ID;
        this.CurrentVPNSettingView.RefreshVPNList();
        this.CurrentVPNSettingView.LoadInControls(Connection);
    }

    private void SetControlStates()
    {
        var supportsClose = this.CurrentVPNTypeDescriptor?.SupportVPNClose == true;
        var supportsOpen = this.CurrentVPNTypeDescriptor?.SupportVPNOpen == true;
        var isLocalVPN = Connection.ConnectionType == ConnectionType.LocalVPN;
        
        if (isLocalVPN)
        {
            // For LocalVPN the open-mode combo is forced to its None row; returning true stops the
            // walk at that row.
            this.storeVPNOpenMode.Foreach((model, path, iterVpnType) =>
            {
                var value = (VPNMode)((ListStore)model).GetValue(iterVpnType, 1);
                if (value != VPNMode.None)
                {
                    return false;
                }

                this.cbVPNOpenMode.SetActiveIter(iterVpnType);

                return true;
            });
        }
        
        // Credentials are usable only when the type supports them and the VPN is enabled or the
        // mode is DetectRunningApplication.
        this.frameCredentialSettings.Sensitive = this.CurrentVPNTypeDescriptor?.SupportCredentials == true &&
                                                 (this.VPNEnabled || this.CurrentVPNMode == VPNMode.DetectRunningApplication);
        this.lblUnsupported.Visible = !SupportManager.IsSupported(this.CurrentVPNTypeDescriptor);
        this.cbVPNOpenMode.Sensitive = !IsViewMode && !isLocalVPN;
        
        // For example, in mode None AllowCloseMode is false, so the close and group controls are
        // disabled.
        var supportVPNGroup = supportsClose && !IsViewMode && this.AllowCloseMode && this.VPNEnabled;
        this.lblClose.Sensitive = supportVPNGroup;
        this.cbVPNCloseMode.Sensitive = supportVPNGroup;
        
        // The group controls also need a close mode other than No.
        this.lblVPNGroup.Sensitive = this.cbVPNGroupName.Sensitive = supportVPNGroup && 
                                                                     this.CurrentVPNCloseMode != VPNCloseMode.No && !isLocalVPN;
        this.butAddVPNGroup.Sensitive = this.cbVPNGroupName.Sensitive;
        this.butConnectVPN.Sensitive = supportsOpen && this.VPNEnabled && !isLocalVPN;
        this.butDisconnectVPN.Sensitive = supportsClose && this.VPNEnabled && !isLocalVPN;

        var currentMode = this.CurrentVPNMode;
        // The advanced button appears only for these five modes, and only while the VPN is
        // enabled.
        this.butAdvancedSettings.Visible = this.VPNEnabled && 
                                           (currentMode is VPNMode.OpenVPN or VPNMode.GlobalProtect or VPNMode.AutoDetect or VPNMode.ForticlientSSL or VPNMode.PaloAltoGPSSL);
        
        if (this.currentFrame != null)
        {
            this.currentFrame.Sensitive = this.VPNEnabled;
        }

        this.lblType.Sensitive = this.cbVPNType.Sensitive = this.VPNTypeEnabled && !isLocalVPN;
        
        // Every cached page gets the credential and embedded flags, so a page that comes back
        // later is already up to date.
        foreach (var cb in this.vpnFrameList)
        {
            cb.UseCredentialRepository = this.frameCredentialSettings.CredentialSourceMode != CredentialSourceMode.NoCredential && this.frameCredentialSettings.Sensitive;
            cb.IsEmbeddedMode = this.EmbeddedMode;
            cb.SetControlStates();
        }

        this.advancedVpnSettingsView.VPNEnabled = this.VPNEnabled;
        this.advancedVpnSettingsView.SetControlStates();
        // A null descriptor or an empty path list hides the installation-path frame.
        var showInstallationPath = this.CurrentVPNTypeDescriptor is { InstallationPathInfos.Length: > 0 };
        this.frameInstallationPath.Visible = showInstallationPath;
        
        OptionChangeManager.SignalChanges(this, "VPNType", this.CurrentVPNTypeDescriptor);

        // Runs last, so read-only users get every notebook page disabled, whatever was set above.
        if (!this.CanEdit)
        {
            for (var i = 0; i < this.notebook.NPages; i++)
            {
                this.notebook.GetNthPage(i).Sensitive = false;
            }
        }
    }

    private void OnAddVPNGroup(object sender, EventArgs args)
    {
        var dlgNewVPNGroupName = new NewVPNGroupNameWindow();
        // Only this response copies the entered name into the group entry; the dialog is disposed
        // in every case.
        if (dlgNewVPNGroupName.Run() == -5)
        {
            this.cbVPNGroupName.Entry.Text = dlgNewVPNGroupName.VPNGroupName;
        }
        dlgNewVPNGroupName.Dispose();
    }

    private void OnTypeChange(object sender, EventArgs args)
    {
        // Removing the old type page first keeps at most one type page at index 1.
        if (this.notebook.GetNthPage(1) is BaseVPNSettingsView)
        {
            this.notebook.RemovePage(1);
        }
        
        this.LoadVPNTypeFromControls();
        this.SetControlStates();
    }

    private void OnAdvancedSettings(object sender, EventArgs args)
    {
        using var dlgAdvancedParams = new ConnectionVPNAdvancedSettingsWindow(this.advancedSettings, CurrentVPNMode);
        dlgAdvancedParams.Run();
    }
    
    private void OnConnectVPN(object sender, EventArgs args)
    {
        // Connecting is refused when the form fails the same checks as saving.
        if (!this.CanSave())
        {
            return;
        }

        // The controls are written into the bound Connection itself before it is opened.
        this.SaveConnectionFromControls(Connection);
        VPNManager.OpenVPN(Engine, Connection, null);
    }

    private void OnDisconnectVPN(object sender, EventArgs args)
    {
        // Unlike connecting, disconnecting does not validate before writing the controls.
        this.SaveConnectionFromControls(Connection);
        VPNManager.CloseVPN(Engine, Connection, true);
    }

    private void OnMyCredentials(object sender, EventArgs args)
    {
        ActionManager.EditMyPersonalCredentials(Engine);
    }

    private void OnVPNModeChange(object sender, EventArgs args)
    {
        // Only the advanced view is refreshed here; the other controls wait for the next
        // SetControlStates.
        this.advancedVpnSettingsView.VPNEnabled = this.VPNEnabled;
        this.advancedVpnSettingsView.SetControlStates();
    }
    
    // ReSharper disable UnusedMember.Local

    private bool LoadOpenMode(VPNMode value)
    {
        // Compares a candidate against the open mode stored on the bound Connection.
        return value == Connection.VPN.Mode;
    }
    
    private bool LoadCloseMode(VPNCloseMode value)
    {
        // Compares a candidate against the close mode stored on the bound Connection.
        return value == Connection.VPN.CloseMode;
    }

    private void LoadVPNGroup(string value)
    {
        // Every value is appended. With duplicate names the last matching row stays selected.
        var iter = this.storeVPNGroupName.AppendValues(value);
        if (value == Connection.VPN.VPNGroupName)
        {
            this.cbVPNGroupName.SetActiveIter(iter);
        }
    }
    
    /// <summary>
    /// A tree-model walk callback. Rows without a descriptor are skipped, and returning true stops
    /// the walk at the first row whose Application and ApplicationSubType both match the stored
    /// VPN.
    /// </summary>
    private bool CheckType(ITreeModel model, TreePath path, TreeIter iterVPN)
    {
        if (model.GetValue(iterVPN, COMBO_BOX_VPN_VALUE) is VPNTypeDescriptor vpn)
        {
            if (vpn.Application == Connection.VPN.Application && vpn.ApplicationSubType == Connection.VPN.ApplicationSubType)
            {
                this.cbVPNType.SetActiveIter(iterVPN);
                return true;
            }
        }
        
        return false;
    }

    
    // ReSharper restore UnusedMember.Local
}
