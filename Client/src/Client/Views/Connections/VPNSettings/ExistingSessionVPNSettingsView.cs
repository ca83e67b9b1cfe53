/*
 * Edits VPN settings that link a connection to an existing entry, such as an SSH session, proxy
 * tunnel or gateway tunnel, picked from a combo box of candidate connections. RefreshVPNList fills
 * that combo from a shared or a private source, depending on the private vault check box.
 * LoadInControls sets the check boxes and rebuilds the two DefaultBoolean combos from the edited
 * connection's VPN settings. SetControlStates shows or enables controls based on the selected
 * entry and the SSH-only and proxy-only flags. SaveInConnection writes the controls back.
 * OnUsePrivateVault swaps the list source while trying to keep the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Utils;
using CoreConnection = Daldevel.RemoteDesktopManager.Business.Connection;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof (ExistingSessionVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (ExistingSSHVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (ExistingProxyTunnelVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (ExistingDaldevelGatewayTunnelVPNTypeDescriptor))]
    public class ExistingSessionVPNSettingsView : BaseVPNSettingsView
    {
        /// <summary>
        /// Column indexes in storeCredentialSession: column 0 holds the display text and column 1
        /// holds the connection object, matching the AppendValues order in RefreshVPNList.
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
        [Builder.Object] private readonly Image imgInfo;
        [Builder.Object] private readonly Image imgSession;
        [Builder.Object] private readonly Label lblForceLocalhost;
        [Builder.Object] private readonly ListStore storeCredentialSession;
        [Builder.Object] private readonly ListStore storeForceLocalHost;
        [Builder.Object] private readonly ListStore storeVPNVisibility;

        public ExistingSessionVPNSettingsView(ConnectionEngine engine, CoreConnection connection,
            ConnectionEditMode connectionEditMode)
            : base(connection, connectionEditMode)
        {
        }

        public bool IsProxyTunnelOnly { get; set; }

        public bool IsSSHOnly { get; set; }

        public override VPNApplication Application => VPNApplication.NamedSession;

        /// <summary>
        /// Returns null when no row is active, so every caller below has to handle a missing
        /// selection.
        /// </summary>
        public CoreConnection CurrentConnection
        {
            get
            {
                if (!cbCredentialSession.GetActiveIter(out var iter))
                {
                    return null;
                }

                return storeCredentialSession.GetValue(iter, COMBO_BOX_VALUE) as CoreConnection;
            }
        }

        /// <summary>
        /// Getter returns the selected entry's ID as a string, or null with no selection; the
        /// setter selects the row whose ID matches.
        /// </summary>
        private string LinkedSessionID
        {
            get
            {
                if (!cbCredentialSession.GetActiveIter(out var iter))
                {
                    return null;
                }

                return ((CoreConnection)storeCredentialSession.GetValue(iter, COMBO_BOX_VALUE)).ID.ToString();
            }
            set
            {
                // Clearing the selection first means an empty or unmatched value leaves nothing
                // selected rather than keeping the old row.
                cbCredentialSession.Active = -1;

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                var found = false;

                // The ID comparison ignores case, and returning true stops Foreach at the first
                // matching row.
                storeCredentialSession.Foreach((model, _, iter) =>
                {
                    if (!string.Equals(((CoreConnection)model.GetValue(iter, COMBO_BOX_VALUE)).ID.ToString(), value,
                            StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }

                    cbCredentialSession.SetActiveIter(iter);
                    found = true;
                    return true;
                });

                // Warns that the link will be lost when no row matches, unless OnUsePrivateVault
                // has suppressed the message while it rebuilds the list.
                if (!found && !disableNotFoundMessage)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheVPNSessionThisSettingWillBeLost);
                }
            }
        }

        /// <summary>
        /// True only when an entry is selected, the edited connection's type supports secure
        /// gateway use for its embedded mode (passed as !OpenEmbedded), and the selected entry
        /// counts as SSH.
        /// </summary>
        private bool IsSecureGatewayAvailable => CurrentConnection != null && Connection != null
                                                                          && Kernel.ConnectionTypeService
                                                                              .SupportSecureGatewayUsage(
                                                                                  Connection.ConnectionType,
                                                                                  !Connection.OpenEmbedded)
                                                                          && IsSSHSelected;

        /// <summary>
        /// Counts as SSH either an SSH shell entry or a VPN entry whose application is a named
        /// session.
        /// </summary>
        private bool IsSSHSelected => CurrentConnection != null && (CurrentConnection.ConnectionType ==
                                                                    ConnectionType.SSHShell ||
                                                                    (CurrentConnection.ConnectionType ==
                                                                     ConnectionType.VPN &&
                                                                     CurrentConnection.VPN.Application ==
                                                                     VPNApplication.NamedSession));

        /// <summary>
        /// Returns false when either DefaultBoolean combo has no active row. Fields assigned before
        /// that return stay written on connectionToSave.
        /// </summary>
        public override bool SaveInConnection(CoreConnection connectionToSave)
        {
            // The private link flag is stored only when the box is checked and the view is
            // private, so a hidden check box saves false.
            connectionToSave.VPN.UsePrivateLinkedSession = chkUsePrivateVault.Active && IsPrivate;
            connectionToSave.VPN.ExistingSessionID = LinkedSessionID;

            if (!cbVPNVisibility.GetActiveIter(out var visibilityIter))
            {
                return false;
            }

            // Visibility is read from column 1 only while the combo is sensitive, which
            // SetControlStates ties to the override check box; otherwise it saves Default.
            connectionToSave.VPN.Visibility =
                cbVPNVisibility.Sensitive ? (DefaultBoolean)storeVPNVisibility.GetValue(visibilityIter, 1) : DefaultBoolean.Default;
            connectionToSave.VPN.OverrideParent = chkOverrideParentParentHost.Active;
            connectionToSave.VPN.OverrideVisibility = chkOverrideVisibility.Active;
            connectionToSave.VPN.UseDynamicPort = chkUseDynamicPort.Active;

            if (!cbForceLocalhost.GetActiveIter(out var forceLocalHostIter))
            {
                return false;
            }

            // With the secure gateway box checked, the force-localhost choice is ignored and saved
            // as Default, which matches the combo being disabled in that case.
            connectionToSave.VPN.ForceLocalhostWithDynamicPort = !chkUseOverSecureGateway.Active
                ? (DefaultBoolean)storeForceLocalHost.GetValue(forceLocalHostIter, 1)
                : DefaultBoolean.Default;

            // A checked gateway box still saves false if the selected entry no longer makes the
            // gateway available, for example after switching to a proxy tunnel.
            connectionToSave.VPN.UseOverSecureGateway = chkUseOverSecureGateway.Active && IsSecureGatewayAvailable;

            connectionToSave.VPN.ForceAllowMultipleConnections = chkForceAllowMultipleInstancesOfVpn.Active;

            return true;
        }

        /// <summary>
        /// Values come from the view's Connection.VPN. The stores are cleared before
        /// PopulateLocalized so that repeated loads do not append duplicate rows. Each predicate
        /// marks the row equal to the saved value.
        /// </summary>
        public override void LoadInControls(CoreConnection connection)
        {
            chkOverrideVisibility.Active = Connection.VPN.OverrideVisibility;
            chkUseDynamicPort.Active = Connection.VPN.UseDynamicPort;
            chkUsePrivateVault.Active = Connection.VPN.UsePrivateLinkedSession;
            chkOverrideParentParentHost.Active = Connection.VPN.OverrideParent;
            chkUseOverSecureGateway.Active = Connection.VPN.UseOverSecureGateway;
            chkForceAllowMultipleInstancesOfVpn.Active = Connection.VPN.ForceAllowMultipleConnections;
            imgSession.Pixbuf = Connection.GetSmallImage(Engine).ToPixbuf();

            storeForceLocalHost.Clear();

            storeVPNVisibility.Clear();

            cbForceLocalhost.PopulateLocalized<DefaultBoolean>(v => v == Connection.VPN.ForceLocalhostWithDynamicPort);
            cbVPNVisibility.PopulateLocalized<DefaultBoolean>(v => v == Connection.VPN.Visibility);
        }

        /// <summary>
        /// Rebuilds the candidate list and reselects the saved ExistingSessionID. This match uses
        /// ordinal string equality, unlike the case-insensitive LinkedSessionID setter.
        /// </summary>
        public override void RefreshVPNList()
        {
            storeCredentialSession.Clear();

            foreach (var connection in GetAvailableConnections())
            {
                var iter = storeCredentialSession.AppendValues(connection.ToString(), connection);

                if (connection.ID.ToString() == Connection.VPN.ExistingSessionID)
                {
                    cbCredentialSession.SetActiveIter(iter);
                }
            }
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            cbCredentialSession.Sensitive = true;
            butBrowse.Sensitive = true;
            // The info image shows only when neither restriction flag is set.
            imgInfo.Visible = !IsSSHOnly && !IsProxyTunnelOnly;
            chkUsePrivateVault.Visible = IsPrivate;

            cbVPNVisibility.Sensitive = chkOverrideVisibility.Active;
            chkOverrideVisibility.Sensitive = true;

            if (IsSSHOnly)
            {
                imgSession.Pixbuf = (Pixbuf)ImageResources
                    .GetSectionImage(SvgNames.Ssh);
            }

            // If both flags are set, the proxy tunnel image wins because it is assigned last.
            if (IsProxyTunnelOnly)
            {
                imgSession.Pixbuf = (Pixbuf)ImageResources
                    .GetSectionImage(SvgNames.ProxyTunnel);
            }

            // A dynamic port applies to proxy tunnels and to VPN entries that use the Daldevel
            // Gateway.
            var allowDynamicPort = CurrentConnection != null &&
                                   (CurrentConnection.ConnectionType == ConnectionType.ProxyTunnel
                                    || (CurrentConnection.ConnectionType == ConnectionType.VPN &&
                                        CurrentConnection.VPN.Application == VPNApplication.DaldevelGateway));

            // && binds tighter than ||, so these controls show when an SSH entry is selected or
            // the entry allows a dynamic port. For example, a selected ProxyTunnel sets
            // allowDynamicPort and shows them.
            chkUseDynamicPort.Visible = lblForceLocalhost.Visible = cbForceLocalhost.Visible = CurrentConnection != null && IsSSHSelected || allowDynamicPort;
            
            // Force-localhost is editable only with a dynamic port and without the secure gateway,
            // the same condition under which SaveInConnection reads it.
            cbForceLocalhost.Sensitive = chkUseDynamicPort.Active && !chkUseOverSecureGateway.Active;

            // Is called after the selection changes through OnOptionModified, so the gateway
            // option hides as soon as a non-SSH entry is chosen.
            chkUseOverSecureGateway.Visible = IsSecureGatewayAvailable;
        }

        /// <summary>
        /// Draws candidates from the current UI engine's connections with sub-connections plus the
        /// global engine's VPNs. It skips the connection being edited, so an entry cannot link to
        /// itself, and skips entries VPNManager rejects as linkable.
        /// </summary>
        private CoreConnection[] DoGetAvailableConnections()
        {
            List<CoreConnection> lstConnection = new List<CoreConnection>();
            foreach (var conn in EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections
                         .Concat(EngineCurrencyManager.GlobalEngine.VPNs).ToArray())
            {
                if (conn.ID == CurrentConnectionID)
                {
                    continue;
                }

                if (!VPNManager.IsLinkableVPN(Engine, conn))
                {
                    continue;
                }

                // With the SSH-only flag set, this keeps Putty, Ssh and SSHShell entries and VPN
                // entries using an SSH tunnel.
                if (IsSSHOnly && conn.ConnectionType != ConnectionType.Putty &&
                    conn.ConnectionType != ConnectionType.Ssh &&
                    conn.ConnectionType != ConnectionType.SSHShell &&
                    !(conn.ConnectionType == ConnectionType.VPN &&
                      conn.VPN.Application == VPNApplication.SSHTunnel))
                {
                    continue;
                }

                // If both flags are set, no entry passes, because a ProxyTunnel fails the SSH test
                // above.
                if (IsProxyTunnelOnly && conn.ConnectionType != ConnectionType.ProxyTunnel)
                {
                    continue;
                }

                lstConnection.Add(conn);
            }

            return lstConnection.ToArray();
        }

        /// <summary>
        /// Same filtering as DoGetAvailableConnections, but it draws from Engine.UserEngine. Its
        /// SSH-only test accepts only Putty, Ssh and SSHShell types.
        /// </summary>
        private CoreConnection[] DoGetAvailablePrivateConnections()
        {
            List<CoreConnection> lstConnection = new List<CoreConnection>();
            foreach (var conn in Engine.UserEngine.ConnectionWithSubConnections.Concat(Engine.GlobalEngine.VPNs)
                         .ToArray())
            {
                if (conn.ID == CurrentConnectionID)
                {
                    continue;
                }

                if (!VPNManager.IsLinkableVPN(Engine, conn))
                {
                    continue;
                }

                if (IsSSHOnly && conn.ConnectionType != ConnectionType.Putty &&
                    conn.ConnectionType != ConnectionType.Ssh &&
                    conn.ConnectionType != ConnectionType.SSHShell)
                {
                    continue;
                }

                if (IsProxyTunnelOnly && conn.ConnectionType != ConnectionType.ProxyTunnel)
                {
                    continue;
                }

                lstConnection.Add(conn);
            }

            return lstConnection.ToArray();
        }

        /// <summary>
        /// The private vault check box picks the source, so OnUsePrivateVault must refresh the list
        /// whenever it toggles.
        /// </summary>
        private CoreConnection[] GetAvailableConnections()
        {
            if (chkUsePrivateVault.Active)
            {
                return DoGetAvailablePrivateConnections();
            }

            return DoGetAvailableConnections();
        }

        /// <summary>
        /// Offers the same candidate list in a selection dialog. A null result, such as a cancel,
        /// leaves the current selection unchanged.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            CoreConnection entry = UIManager.ShowSelectEntry(Engine, GetAvailableConnections(), "", null,
                ConnectionContent.Credential);

            if (entry == null)
            {
                return;
            }

            // The setter selects the chosen row, or warns if the entry is not in the combo.
            LinkedSessionID = entry.ID.ToString();
        }

        /// <summary>
        /// Any option change re-runs SetControlStates so that visibility and sensitivity follow the
        /// new values.
        /// </summary>
        private void OnOptionModified(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Set only inside OnUsePrivateVault to silence the LinkedSessionID not-found warning.
        /// </summary>
        private bool disableNotFoundMessage;

        /// <summary>
        /// Keeps the selected ID across the source swap. If that ID is missing from the new list,
        /// or nothing was selected (null clears the selection), it falls back to the saved
        /// ExistingSessionID. The finally block restores the warning flag even if the refresh
        /// throws.
        /// </summary>
        private void OnUsePrivateVault(object sender, EventArgs args)
        {
            disableNotFoundMessage = true;

            try
            {
                var linkedSessionId = LinkedSessionID;
                RefreshVPNList();
                LinkedSessionID = linkedSessionId;

                if (!cbCredentialSession.GetActiveIter(out var iter))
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
}
