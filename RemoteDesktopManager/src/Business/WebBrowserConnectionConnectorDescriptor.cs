/*
 * Builds the HTML overview rows for a web browser connection and chooses the connector used to
 * open one. ExportToHtml walks the connection in a fixed order (address, alternate hosts,
 * credentials, private vault search string, equivalent URLs, custom rows, then server links) and
 * appends to one list, which it returns as an array. When isSubConnection is true, rows that would
 * carry a clickable action button are emitted as plain rows instead. CreateConnector works out
 * whether the session opens embedded and asks the factory for a connector for this descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using System.Collections.Generic;

    public class WebBrowserConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            List<OverviewRow> htmlBuilder = new List<OverviewRow>();

            // The engine is resolved once and reused for host lookup, the password copy and reveal
            // checks, and the reveal-disabled context flag.
            var connectionEngine =  EngineCurrencyManager.EngineOrDefault(connection);
            
            // A URL takes precedence, so the Host row appears only when WebBrowserUrl is null or
            // empty.
            if (!string.IsNullOrEmpty(connection.WebBrowserUrl))
            {
                htmlBuilder.Add(isSubConnection ? new OverviewRow { ClassName = "URL", Label = UIResources.lblWebsite, Value = connection.WebBrowserUrl } 
                    : new OverviewRowHref { ClassName = "URL", Label = UIResources.lblWebsite, Value = connection.WebBrowserUrl, Href = connection.WebBrowserUrl, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.OpenWeb, HtmlExportManager.ActionButtonColor)});
            }
            else
            {
                htmlBuilder.Add(new OverviewRow() {ClassName = "Host", Label = UIResources.lblHost, Value = ConnectionTypeManager.GetHost(connection, false, connectionEngine)});
            }

            // This row is added unconditionally, so an empty alternate host list still yields a
            // row with an empty value.
            htmlBuilder.Add(new OverviewRow() { ClassName = "AlternateHost", Label = UIResources.lblAlternateHost, Value = string.Join(", ", connection.AlternateHostList) });

            if (this.Descriptor.SupportCredentials)
            {
                // Credential rows appear only when the descriptor supports credentials and a
                // credential info object comes back for the export mode.
                var credInfo = this.GetCredentialInfo(connection, parameters.Mode);
                if (credInfo is not null)
                {
                    // Sub-connections never get copy actions, whatever the security check returns.
                    var allowCopyCred = connectionEngine.Security.CanCopyPassword(connection) && !isSubConnection;
                    // Sending needs all three: Full export mode, send support and copy permission.
                    var allowSend = parameters.Mode == HtmlExportMode.Full && DaldevelSendManager.IsSupported && allowCopyCred;

                    // A vault search string replaces the user name, domain and password rows
                    // entirely.
                    if (!string.IsNullOrEmpty(credInfo.UserVaultCredentialSearchString))
                    {
                        htmlBuilder.Add(new OverviewRow() { ClassName = "UserVaultString", Label = UIResources.gbFindByNameValue, Value = credInfo.UserVaultCredentialSearchString });
                    }
                    else
                    {
                       
                        htmlBuilder.Add(isSubConnection? new OverviewRow() { ClassName = "UserName", Label = UIResources.lblUserName, Value = credInfo.UserName }
                            : new OverviewRowHref() { ClassName = "UserName", Label = UIResources.lblUserName, Value = credInfo.UserName, Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.Username), ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor) });

                        htmlBuilder.Add(isSubConnection? new OverviewRow() { ClassName = "Domain", Label = UIResources.lblDomain, Value = credInfo.Domain }
                            : new OverviewRowHref() { ClassName = "Domain", Label = UIResources.lblDomain, Value = credInfo.Domain, Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyDomain), ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor) });


                        // Revealing is offered only outside Full mode, so a Full export shows no
                        // reveal option even when security allows it. The reveal and copy buttons
                        // both follow allowCopyCred, and the send button follows allowSend.
                        htmlBuilder.Add(new OverviewRowViewPassword(UIResources.lblPassword, credInfo.Password, parameters.Password, parameters.Mode != HtmlExportMode.Full && !connectionEngine.Context.RevealPasswordDisabled && connectionEngine.Security.AllowRevealPassword(connection, false),
                            OverviewRow.CreateRevealItemButton(allowCopyCred, ProtocolHandlerExecuteAction.Password),
                            OverviewRow.CreateSendButton(allowSend, connection),
                            OverviewRow.CreateCopyButton(allowCopyCred, ProtocolHandlerExecuteAction.Password)));
                    }
                }
            }

            // This is checked independently of the credential block, so two rows with the
            // "UserVaultString" class can appear when both search strings are set.
            if (!string.IsNullOrEmpty(connection.CredentialPrivateVaultSearchString))
            {
                htmlBuilder.Add(new  OverviewRow() { ClassName = "UserVaultString", Label = UIResources.gbFindByNameValue, Value = connection.CredentialPrivateVaultSearchString });
            }

            htmlBuilder.Add(new OverviewRow() { ClassName = "EquivalentUrls", Label = UIResources.lblEquivalentURLs, Value = DataEntryConnection.GetEquivalentUrlDescription(connection.Web.EquivalentUrlItems) });
            // Rows from ExportToHtmlCustom land after the equivalent URLs and before the server
            // links.
            htmlBuilder.AddRange(this.ExportToHtmlCustom(connection, parameters));


            // Both server rows are added when either URL is non-blank, so one of them may show an
            // empty or whitespace value.
            if (!string.IsNullOrWhiteSpace(connection.MetaInformation.ServerHomePageUrl) || !string.IsNullOrWhiteSpace(connection.MetaInformation.ServerRemoteManagementUrl))
            {
                htmlBuilder.Add(isSubConnection? new OverviewRow() { ClassName = "ServerHomePageUrl", Label = UIResources.mnuServerHomePage, Value = connection.MetaInformation.ServerHomePageUrl }
                    : new OverviewRowHref() { ClassName = "ServerHomePageUrl", Label = UIResources.mnuServerHomePage, Value = connection.MetaInformation.ServerHomePageUrl, Href = connection.MetaInformation.ServerHomePageUrl, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Home, HtmlExportManager.ActionButtonColor) });
                htmlBuilder.Add(isSubConnection? new OverviewRow() { ClassName = "ServerRemoteManagementUrl", Label = UIResources.mnuServerRemoteManagement, Value = connection.MetaInformation.ServerRemoteManagementUrl }
                    : new OverviewRowHref() { ClassName = "ServerRemoteManagementUrl", Label = UIResources.mnuServerRemoteManagement, Value = connection.MetaInformation.ServerRemoteManagementUrl, Href = connection.MetaInformation.ServerRemoteManagementUrl, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.HomeManagement, HtmlExportManager.ActionButtonColor) } );
            }

            return htmlBuilder.ToArray();
        }

        /// <summary>
        /// The factory receives this descriptor and the embedded flag worked out below.
        /// </summary>
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
                OpenConnectionMode openConnectionMode)
        {
            var openEmbedded = false;

            // Viewer mode always opens non-embedded, overriding both the connection setting and
            // EnforceEmbedded.
            if (openConnectionMode != OpenConnectionMode.Viewer)
            {
                // For example, with OpenEmbedded false and mode EnforceEmbedded, openEmbedded
                // becomes true. With OpenEmbedded true in Viewer mode, it stays false.
                if (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.EnforceEmbedded)
                {
                    openEmbedded = true;
                }
            }

            var connector = connectorFactory.ConnectorForConnectionTypeDescriptor(this.Descriptor, openEmbedded);
            return connector;
        }
    }
}
