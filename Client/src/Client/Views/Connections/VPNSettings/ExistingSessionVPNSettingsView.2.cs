/*
 * Lets the user pick another existing session to act as this connection's VPN and edits the tunnel
 * options that go with it. RefreshVPNList fills storeCredentialSession from the shared or the
 * private connection list, chosen by chkUsePrivateVault. LoadInControls copies the edited
 * Connection's VPN settings into the check boxes and the two localized combos. SetControlStates
 * shows or enables controls based on the selected session and the check boxes, and
 * SaveInConnection writes the controls back into a connection's VPN settings. The
 * disableNotFoundMessage flag is shared between OnUsePrivateVault and the LinkedSessionID setter
 * to silence the not-found warning while the list is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using Client.Utils;

namespace Client.Views.Connections.VPNSettings;

[EditorForTypeDescriptor(typeof(ExistingSessionVPNTypeDescriptor))]
[EditorForTypeDescriptor(typeof(ExistingSSHVPNTypeDescriptor))]
[EditorForTypeDescriptor(typeof(ExistingProxyTunnelVPNTypeDescriptor))]
[EditorForTypeDescriptor(typeof(ExistingDaldevelGatewayTunnelVPNTypeDescriptor))]
public class ExistingSessionVPNSettingsView : BaseVPNSettingsView
{
    /// <summary>
    /// When true, the LinkedSessionID setter stays silent if the ID has no matching row; only
    /// OnUsePrivateVault sets it, and only for the length of its rebuild.
    /// </summary>
    private bool disableNotFoundMessage;
    
    /// <summary>
    /// Column indexes shared by all three ListStores: column 0 holds the display text, and column 1
    /// holds the value, a Connection in storeCredentialSession and a DefaultBoolean in the other
    /// two.
    /// </summary>
    private const int COMBO_BOX_NAME = 0;
    private const int COMBO_BOX_VALUE = 1;

    [Builder.Object] private readonly Button butBrowse;
    [Builder.Object] private readonly CheckButton chkUsePrivateVault;
    [Builder.Object] private readonly CheckButton chkUseOverSecureGateway;
    [Builder.Object] private readonly CheckButton chkUseDynamicPort;
    [Builder.Object] private readonly CheckButton chkOverrideVisibility;
    [Builder.Object] private readonly CheckButton chkOverrideParentParentHost;
    [Builder.Object] private readonly CheckButton chkForceAllowMultipleInstancesOfVpn;
    [Builder.Object] private readonly ComboBox cbCredentialSession;
    [Builder.Object] private readonly ComboBox cbForceLocalhost;
    [Builder.Object] private readonly ComboBox cbVPNVisibility;
    [Builder.Object] private readonly Gtk.Image imgInfo;
    [Builder.Object] private readonly Gtk.Image imgSession;
    [Builder.Object] private readonly Label lblForceLocalhost;
    [Builder.Object] private readonly ListStore storeCredentialSession;
    [Builder.Object] private readonly ListStore storeForceLocalHost;
    [Builder.Object] private readonly ListStore storeVPNVisibility;

    /// <summary>
    /// These flags narrow the sessions offered by DoGetAvailableConnections and
    /// DoGetAvailablePrivateConnections, and pick the session icon in SetControlStates.
    /// </summary>
    public bool IsProxyTunnelOnly { get; set; }
    public bool IsSSHOnly { get; set; }
    public override VPNApplication Application => VPNApplication.LinkedProgram;
    
    
    public ExistingSessionVPNSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
    {

    }

    public Connection CurrentConnection
    { 
        get
        {
            // Having no active row is a normal state, for example after RefreshVPNList finds no
            // match, so callers must handle null.
            if (!cbCredentialSession.GetActiveIter(out TreeIter iter))
                return null;

            return storeCredentialSession.GetValue(iter, COMBO_BOX_VALUE) as Connection;
        }
    }

    private string LinkedSessionID
    {
        get
        {
            if (!cbCredentialSession.GetActiveIter(out TreeIter iter))
                return null;

            return ((Connection)storeCredentialSession.GetValue(iter, COMBO_BOX_VALUE)).ID.ToString();
        }
        set
        {
            // Clearing the selection first means a null, empty or unmatched ID leaves the combo
            // with no session selected.
            cbCredentialSession.Active = -1;

            if (string.IsNullOrEmpty(value))
                return;

            bool found = false;

            storeCredentialSession.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
            {
                // The match ignores case on the ID's string form, and returning true stops
                // Foreach, so if IDs are duplicated the first row wins.
                if (string.Equals(((Connection)model.GetValue(iter, COMBO_BOX_VALUE)).ID.ToString(), value, StringComparison.CurrentCultureIgnoreCase))
                {
                    cbCredentialSession.SetActiveIter(iter);
                    found = true;
                    return true;
                }

                return false;
            });
          

            if (!found && !disableNotFoundMessage)
                UIManager.ShowValidationMessage(MsgResources.UnableToFindTheVPNSessionThisSettingWillBeLost);
        }
    }
    
    private bool IsSecureGatewayAvailable
    {
        get
        {
            // The gateway option needs a selected session, an edited connection whose type
            // supports the secure gateway for its embedded mode, and an SSH session as judged by
            // IsSSHSelected.
            return CurrentConnection != null && Connection != null && Connection.ConnectionType.SupportSecureGatewayUsage(!Connection.OpenEmbedded) && IsSSHSelected; //VPN type has to be ssh.
        }
    }

    /// <summary>
    /// A session counts as SSH if it is an SshTunnel, or a RemoteDesktopManagerVpn whose own VPN
    /// application is LinkedProgram.
    /// </summary>
    private bool IsSSHSelected => CurrentConnection != null && (
                                                                    CurrentConnection.ConnectionType == ConnectionType.SshTunnel
                                                                    || (CurrentConnection.ConnectionType == ConnectionType.RemoteDesktopManagerVpn && CurrentConnection.VPN.Application == VPNApplication.LinkedProgram)
                                                                    );
    
    /// <summary>
    /// Returns false when the visibility or force-localhost combo has no active row, but the
    /// private flag and session ID are already written to connectionToSave by then.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        // The check box is hidden when IsPrivate is false, so requiring IsPrivate keeps a hidden
        // but still checked box from being saved as true.
        connectionToSave.VPN.UsePrivateLinkedSession = chkUsePrivateVault.Active && IsPrivate;
        connectionToSave.VPN.ExistingSessionID = LinkedSessionID;

        // Visibility
        if (!cbVPNVisibility.GetActiveIter(out TreeIter iter))
            return false;

        // SetControlStates disables this combo unless override visibility is checked, and in that
        // case Default is saved whatever row is shown.
        connectionToSave.VPN.Visibility = cbVPNVisibility.Sensitive ? (DefaultBoolean)storeVPNVisibility.GetValue(iter, COMBO_BOX_VALUE) : DefaultBoolean.Default;
        connectionToSave.VPN.OverrideParent = chkOverrideParentParentHost.Active;
        connectionToSave.VPN.OverrideVisibility = chkOverrideVisibility.Active;
        connectionToSave.VPN.UseDynamicPort = chkUseDynamicPort.Active;

        if (!cbForceLocalhost.GetActiveIter(out iter))
            return false;

        
        // Over the secure gateway the force-localhost choice is stored as Default, in line with
        // SetControlStates, which disables that combo when the gateway box is checked.
        connectionToSave.VPN.ForceLocalhostWithDynamicPort = !chkUseOverSecureGateway.Active
            ? (DefaultBoolean)storeForceLocalHost.GetValue(iter, COMBO_BOX_VALUE)
            : DefaultBoolean.Default;

        // The gateway box is only hidden, not cleared, when the gateway is unavailable, so
        // availability is checked again before saving.
        connectionToSave.VPN.UseOverSecureGateway = chkUseOverSecureGateway.Active && IsSecureGatewayAvailable;
        connectionToSave.VPN.ForceAllowMultipleConnections = chkForceAllowMultipleInstancesOfVpn.Active;
       
        return true;
    }

    // ReSharper disable once ArrangeMethodOrOperatorBody
    public override void LoadInControls(Connection connection)
    {
        // Visibility
        chkOverrideVisibility.Active = Connection.VPN.OverrideVisibility;
        chkUseDynamicPort.Active = Connection.VPN.UseDynamicPort;
        chkUsePrivateVault.Active = Connection.VPN.UsePrivateLinkedSession;
        chkOverrideParentParentHost.Active = Connection.VPN.OverrideParent;
        chkUseOverSecureGateway.Active = Connection.VPN.UseOverSecureGateway;
        chkForceAllowMultipleInstancesOfVpn.Active = Connection.VPN.ForceAllowMultipleConnections;
        
        imgSession.Pixbuf = Connection.GetSmallImage().ToPixbuf();

        // Both stores are emptied before being refilled, so calling LoadInControls more than once
        // starts from empty stores.
        storeForceLocalHost.Clear();
        storeVPNVisibility.Clear(); 
        
        // Visibility
        cbForceLocalhost.PopulateLocalized(b => b == Connection.VPN.ForceLocalhostWithDynamicPort);
        
        cbVPNVisibility.PopulateLocalized(c => c == Connection.VPN.Visibility);
    }

    /// <summary>
    /// After Clear there is no active row, so the only row reselected is the one matching the saved
    /// ExistingSessionID, an exact, case-sensitive match unlike the LinkedSessionID setter; an
    /// unsaved pick is lost unless the caller restores it.
    /// </summary>
    public override void RefreshVPNList()
    {
        storeCredentialSession.Clear();
        var connections = GetAvailableConnections();

        foreach (Connection connection in connections)
        {
            TreeIter iter = storeCredentialSession.AppendValues(connection.ToString(), connection);

            if (connection.ID.ToString() == Connection.VPN.ExistingSessionID)
                cbCredentialSession.SetActiveIter(iter);
        }
    }

    public override void SetControlStates()
    {
        base.SetControlStates();

        cbCredentialSession.Sensitive = true;
        butBrowse.Sensitive = true;

        imgInfo.Visible = !IsSSHOnly && !IsProxyTunnelOnly;
        chkUsePrivateVault.Visible = IsPrivate;
       
        // The visibility combo is editable only while override visibility is checked.
        cbVPNVisibility.Sensitive = chkOverrideVisibility.Active;
        chkOverrideVisibility.Sensitive = true;
    
        if (IsSSHOnly)
            imgSession.Pixbuf = (Pixbuf)ImageResources.GetSectionImage(SvgNames.Ssh);

        if (IsProxyTunnelOnly)
            imgSession.Pixbuf = (Pixbuf)ImageResources.GetSectionImage(SvgNames.ProxyTunnel);

        // A session counts as a proxy tunnel if it is a DaldevelGateway, or a
        // RemoteDesktopManagerVpn whose VPN application is ProxyTunnelVpn.
        bool isProxyTunnel = CurrentConnection != null && (CurrentConnection.ConnectionType == ConnectionType.DaldevelGateway ||
                                                           (CurrentConnection.ConnectionType == ConnectionType.RemoteDesktopManagerVpn && CurrentConnection.VPN.Application == VPNApplication.ProxyTunnelVpn));
        
        // Dynamic-port and force-localhost controls appear only for SSH or proxy-tunnel sessions.
        lblForceLocalhost.Visible = cbForceLocalhost.Visible = chkUseDynamicPort.Visible = CurrentConnection != null && ((IsSSHSelected || isProxyTunnel));
        cbForceLocalhost.Sensitive = chkUseDynamicPort.Active && !chkUseOverSecureGateway.Active;
        chkUseOverSecureGateway.Visible = IsSecureGatewayAvailable;
    }
    
    
    private Connection[] DoGetAvailableConnections()
    {
        var list = new List<Connection>();

        // Candidates are the current UI engine's connections with sub-connections plus the global
        // VPNs. The connection being edited and non-linkable entries are skipped. With IsSSHOnly,
        // a non-SSH type still passes if it is a RemoteDesktopManagerVpn or its VPN application is
        // SshTunnel.
        foreach (var connection in EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.Concat(EngineCurrencyManager.GlobalEngine.VPNs).ToArray())
        {
            if (connection.ID == CurrentConnectionID)
                continue;

            if (!VPNManager.IsLinkableVPN(connection))
                continue;
            
            if (IsSSHOnly && !(connection.ConnectionType == ConnectionType.OpensshTunnel || connection.ConnectionType == ConnectionType.NativeSshTunnel || connection.ConnectionType == ConnectionType.SshTunnel || 
                               connection.ConnectionType == ConnectionType.RemoteDesktopManagerVpn || connection.VPN.Application == VPNApplication.SshTunnel))
                continue;
            
            if (IsProxyTunnelOnly && connection.ConnectionType != ConnectionType.DaldevelGateway)
                continue;

            list.Add(connection);
        }

        return list.ToArray();
    }

    private Connection[] DoGetAvailablePrivateConnections()
    {
        var list = new List<Connection>();

        // Uses the same filters over the private connections, except that the SSH-only check
        // accepts just the three SSH tunnel types, with no RemoteDesktopManagerVpn or SshTunnel
        // application case.
        foreach (var connection in PrivateConnectionManager.ConnectionWithSubConnections.Concat(EngineCurrencyManager.GlobalEngine.VPNs).ToArray())
        {
            if (connection.ID == CurrentConnectionID)
                continue;

            if (!VPNManager.IsLinkableVPN(connection))
                continue;
            
            if (IsSSHOnly && !(connection.ConnectionType == ConnectionType.OpensshTunnel || connection.ConnectionType == ConnectionType.NativeSshTunnel || connection.ConnectionType == ConnectionType.SshTunnel))
                continue;
            
            if (IsProxyTunnelOnly && connection.ConnectionType != ConnectionType.DaldevelGateway)
                continue;

            list.Add(connection);
        }

        return list.ToArray();
    }

    private Connection[] GetAvailableConnections()
    {
        if (chkUsePrivateVault.Active)
            return DoGetAvailablePrivateConnections();

        return DoGetAvailableConnections();
    }
    
    private void OnBrowse(object sender, EventArgs args)
    {
        // A null result means nothing was chosen. Otherwise the setter selects the entry, and
        // because the dialog lists the same filtered set as the combo, the not-found warning
        // should not appear.
        var connection = UIManager.ShowSelectEntry(GetAvailableConnections());

        if (connection == null)
            return;

        LinkedSessionID = connection.ID.ToString();
    }

    private void OnOptionModified(object sender, EventArgs args)
    {
        SetControlStates();
    }
    
    /// <summary>
    /// Switching vaults rebuilds the list, and RefreshVPNList only reselects the saved ID, so the
    /// user's current pick is kept and restored. If that pick is missing from the new list, the
    /// saved ExistingSessionID is tried next, and otherwise the combo stays empty. The finally
    /// block always turns the warning back on, even if an exception is thrown.
    /// </summary>
    private void OnUsePrivateVault(object sender, EventArgs args)
    {
        disableNotFoundMessage = true;

        try
        {
            var linkedSessionID = LinkedSessionID;
            RefreshVPNList();
            LinkedSessionID = linkedSessionID;

            if (!cbCredentialSession.GetActiveIter(out var _))
            {
                LinkedSessionID = Connection.VPN.ExistingSessionID;
            }
        }
        finally
        {
            disableNotFoundMessage = false;
        }
    }
}
