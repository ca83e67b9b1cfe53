/*
 * Opens a host entry by picking a concrete connection and handing it to
 * ActionManager.OpenConnection. With the default double-click action, the host acts as a parent of
 * sub-connections: a single child opens directly, a configured child opens next, and otherwise the
 * user picks one in a selection window. With other actions, a template is found, cloned and filled
 * from the host's own settings. Before opening, SetGatewayAccessToken carries gateway VPN settings
 * and a fresh token onto the connection being launched, and ProcessConnectionResult calls NewID on
 * any non-null result.
 */
using Client;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(HostConnectionTypeDescriptor))]
    public class HostConnector : BaseCoreConnector
    {
        public HostConnector(ConnectionEngine engine) : base(engine)
        {

        }

        /// <summary>
        /// Returns null whenever nothing is opened: no host details, no children, a cancelled
        /// selection window, an empty host name at the prompt, or no template found.
        /// </summary>
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection?.HostDetails == null)
                return null;

            var openParameters = new OpenConnectionParameter(openConnectionMode);

            // NoVPN is set only for Never mode when the VPN is not the gateway; a gateway VPN can
            // still be copied onto the launched connection by SetGatewayAccessToken.
            if (connection.HostDetails.VPNOpenMode == VPNOpenMode.Never && connection.VPN.Application != VPNApplication.DaldevelGateway)
            { 
                openParameters.NoVPN = true;
            }

            if (connection.HostDetails.DoubleClickAction == DoubleClickActions.defaut)
            {
                // A host counts as having children through either the legacy flag or the engine's
                // sub-connection lookup; with neither, nothing is opened.
                if (!connection.HasChildrenLegacy && !this.Engine.HasSubConnections(connection))
                {
                    return null;
                }

                var children = connection.GetChildrenSorted(this.Engine);

                // When the engine's sorted list is empty, the current UI engine's lookup supplies
                // the children instead.
                if (ArrayUtils.IsNullOrEmpty(children))
                {
                    children = EngineCurrencyManager.CurrentUIEngine.FindSubConnections(connection);
                }

                // Exactly one child opens at once, without looking at the configured
                // sub-connection or showing the selection window.
                if (!ArrayUtils.IsNullOrEmpty(children) && children.Length == 1)
                {
                    var conn = children[0]?.Clone(true);
                    SetGatewayAccessToken(conn, connection);
                    return this.ProcessConnectionResult(ActionManager.OpenConnection(this.Engine, conn, openParameters));
                }

                var connectionToLaunch = connection.HostDetails.SubConnectionToLaunch;
                Guid subConnectionToLaunch = Guid.Empty;
                Connection subConn = null;

                // Example: a configured ID that matches none of the children leaves subConn null,
                // so the selection window below is shown.
                if (connectionToLaunch != Guid.Empty)
                {
                    subConnectionToLaunch = connectionToLaunch;
                    subConn = children?.FirstOrDefault(x => x.ID == subConnectionToLaunch)?.Clone(true);
                }

                if (connection.HostDetails.SubConnectionToLaunch == Guid.Empty || subConn == null)
                {
                    using (var selectWindow = new SelectEntryWindow(ConnectionContent.Templates))
                    {
                        selectWindow.LoadConnectionList(children);
                        if (selectWindow.Run() != (int)Gtk.ResponseType.Ok)
                        {
                            return null;
                        }

                        var conn = selectWindow.SelectedConnection?.Clone(true);
                        // Password resolution happens only on this selection-window path, and only
                        // when the data source requires sensitive properties to be resolved.
                        if (this.Engine.DataSource.MustResolveSensitiveProperties)
                        {
                            conn.HostPassword = ActionManager.ResolvePassword(conn.HostPassword);
                        }

                        SetGatewayAccessToken(conn, connection);
                        return this.ProcessConnectionResult(ActionManager.OpenConnection(this.Engine, conn, openParameters));
                    }
                }
                else
                {
                    // For this fixed identifier, the parent's user name, domain and password are
                    // copied onto a clone. The ID is then cleared, so the clone uses these copied
                    // values.
                    if (subConn.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF")
                    {
                        // subConn is already a clone; cloning again leaves subConn itself
                        // unchanged.
                        var conn = subConn.Clone(true);
                        conn.HostUserName = connection.HostUserName;
                        conn.HostDomain = connection.HostDomain;
                        conn.HostPassword = connection.HostPassword;
                        conn.CredentialConnectionID = string.Empty;

                        SetGatewayAccessToken(conn, connection);
                        return this.ProcessConnectionResult(ActionManager.OpenConnection(this.Engine, conn, openParameters));
                    }

                    SetGatewayAccessToken(subConn, connection);
                    return this.ProcessConnectionResult(ActionManager.OpenConnection(this.Engine, subConn, openParameters));
                }
            }
            else
            {
                // Non-default actions go through templates. The prompted host is written to the
                // passed-in connection itself, not to a copy.
                if (connection.HostDetails.PromptForHost)
                {
                    var host = UIService.ShowTextFieldDialog(this.Engine, UIResources.gbHostName, string.Empty, UIResources.lblHost);

                    if (string.IsNullOrEmpty(host))
                    {
                        return null;
                    }

                    connection.Host = host;
                }

                Connection templateConnection = null;

                // Only the templates action looks up a template; any other action leaves
                // templateConnection null and ends in the error message below.
                if (connection.HostDetails.DoubleClickAction == DoubleClickActions.templates)
                {
                    // In a non-default open mode, a set default template ID takes precedence over
                    // the template list.
                    if (openConnectionMode != OpenConnectionMode.Default && connection.HostDetails.DefaultTemplateID.ToGuid() != Guid.Empty)
                    {
                        templateConnection = TemplateManager.FindTemplate(connection.HostDetails.DefaultTemplateID);
                    }
                    else
                    {
                        // A list with exactly one ID uses that template without asking the user.
                        if (!ArrayUtils.IsNullOrEmpty(connection.HostDetails.TemplateIDList) && connection.HostDetails.TemplateIDList.Length == 1)
                        {
                            templateConnection = TemplateManager.FindTemplate(connection.HostDetails.TemplateIDList[0].ToString());
                        }
                        else
                        {
                            // With zero or several IDs the user chooses a template, and a chosen
                            // template is opened right here instead of falling through.
                            templateConnection = TemplateManager.SelectHostConnectorTemplate(connection.HostDetails.TemplateIDList, TemplateManager.IsLocalTemplateSupported);

                            if (templateConnection != null)
                            {
                                templateConnection = templateConnection.Clone(true);
                                ApplyTemplateSettings(templateConnection, connection);
                                return this.ProcessConnectionResult(ActionManager.OpenConnection(this.Engine, templateConnection, openParameters));
                            }
                        }
                    }
                }

                if (templateConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                    return null;
                }

                // Settings are applied to a clone so the stored template is not changed.
                templateConnection = templateConnection.Clone(true);

                ApplyTemplateSettings(templateConnection, connection);
                return this.ProcessConnectionResult(ActionManager.OpenConnection(this.Engine, templateConnection, openParameters));
            }
        }

        /// <summary>
        /// In Always mode only the target's own gateway gets a token. In the other listed modes, a
        /// source using the gateway gives the target a copy of its VPN settings first, and the
        /// token is then fetched for the target. Any other mode changes nothing.
        /// </summary>
        public void SetGatewayAccessToken(Connection target, Connection source)
        {
            switch (source.HostDetails.VPNOpenMode)
            {
                // Do not apply gateway connection settings because the required information to authenticate against the host will be overwritten.
                case VPNOpenMode.Always:
                    if (target.VPN.Application == VPNApplication.DaldevelGateway)
                    {
                        target.VPN.GatewayToken = QuickConnectManager.GetGatewayAccessToken(Engine, target, target.VPN.DaldevelGatewayID.ToGuid());
                    }
                    break;
                case VPNOpenMode.Never:
                case VPNOpenMode.Optionnal:
                case VPNOpenMode.UseTemplate:
                    if (source.VPN.Application == VPNApplication.DaldevelGateway)
                    {
                        target.VPN = source.VPN.Clone();
                        target.VPN.GatewayToken = QuickConnectManager.GetGatewayAccessToken(Engine, target, target.VPN.DaldevelGatewayID.ToGuid());
                    }
                    break;
            }
        }

        void ApplyTemplateSettings(Connection templateConnection, Connection connection)
        {
            // The flags are inverted: a set UseTemplate* option keeps the template's own value.
            // User, domain and password all follow the single UseTemplateCredentials option.
            TemplateManager.ApplySpecificSettingsToTemplate(templateConnection, connection,
                applyHost: !connection.HostDetails.UseTemplateHost,
                applyDomain: !connection.HostDetails.UseTemplateCredentials,
                applyUsername: !connection.HostDetails.UseTemplateCredentials,
                applyPassword: !connection.HostDetails.UseTemplateCredentials,
                applyVPN: connection.HostDetails.VPNOpenMode == VPNOpenMode.Optionnal,
                applyInformation: !connection.HostDetails.UseTemplateInformation);

            // This runs after the settings are applied, so it sees the target's VPN as left by any
            // VPN copy above.
            SetGatewayAccessToken(templateConnection, connection);
        }

        /// <summary>
        /// Every successful open in Connect passes through here; a null result is passed on
        /// unchanged.
        /// </summary>
        ConnectionResult ProcessConnectionResult(ConnectionResult connectionResult)
        {
            if (connectionResult == null)
            {
                return null;
            }

            // NewID is called on the result before it is returned.
            connectionResult.NewID();
            return connectionResult;
        }
    }
}
