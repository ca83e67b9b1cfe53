/*
 * Describes the Web data entry type, which is flagged deprecated and holds web credentials. HTML
 * export gets username, domain and password from GetCredentialInfo and, when that gives a result,
 * adds rows for them and the equivalent URLs; the private vault search string row is added on its
 * own. XML and CSV read the raw Web fields and include the password only when the context allows
 * revealing and either the password is not administrator-only or security allows revealing it. The
 * inline HTML password view repeats that check and also requires a mode other than Generate.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using global::RemoteDesktopManager.AddOn;

    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;

    /// <summary>
    /// Web credential descriptor, flagged deprecated in its constructor.
    /// </summary>
    public class DataEntryWebConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryWebConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_Web, DataEntryConnectionType.Web, SvgNames.Web)
        {
            IsDeprecated = true;
        }

        /// <summary>
        /// Reports support for the external option unconditionally.
        /// </summary>
        public override bool SupportExternal { get { return true; } }

        /// <summary>
        /// Returns an empty array when parameters is null. For example, a null credentialInfo with
        /// a vault string set returns a single row.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var rows = new List<OverviewRow>();

            var data = connection.DataEntry;

            var credentialInfo = GetCredentialInfo(connection, parameters.Mode, connection.DataEntry.WebUserName, connection.DataEntry.WebDomain, connection.DataEntry.WebPassword, DataEntryConnectionType.Web);
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (credentialInfo != null)
            {
                // Reveal here depends on CanCopyPassword; send also needs Generate mode and
                // DaldevelSendManager.IsSupported.
                var allowReveal = engine.Security.CanCopyPassword(connection) && !isSubConnection;
                var allowDaldevelSend = parameters.Mode == HtmlExportMode.Generate && DaldevelSendManager.IsSupported && allowReveal;

                // Only top-level connections get the copy-username link; sub-connections show
                // plain text.
                rows.Add(!isSubConnection
                    ? new OverviewRowHref
                    {
                        ClassName = "UserName",
                        Label = UIResources.lblUserName,
                        Value = credentialInfo.UserName,
                        Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyUsername),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                    }
                    : new OverviewRow
                    {
                        ClassName = "UserName",
                        Label = UIResources.lblUserName,
                        Value = credentialInfo.UserName,
                    });

                rows.Add(new OverviewRow
                {
                    ClassName = "Domain",
                    Label = UIResources.lblDomain,
                    Value = credentialInfo.Domain
                });

                // Inline viewing skips the administrator check when WebPasswordForAdministrator is
                // false; the buttons follow allowReveal and allowDaldevelSend.
                rows.Add(new OverviewRowViewPassword(
                    UIResources.lblPassword,
                    credentialInfo.Password,
                    parameters.Password,
                    parameters.Mode != HtmlExportMode.Generate && !engine.Context.RevealPasswordDisabled && (!data.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection)),
                    new[]
                    {
                        OverviewRow.CreateRevealItemButton(allowReveal, ProtocolHandlerExecuteAction.CopyPasswordShow),
                        OverviewRow.CreateSendButton(allowDaldevelSend, connection),
                        OverviewRow.CreateCopyButton(allowReveal, ProtocolHandlerExecuteAction.CopyConnectionPasswordField)
                    }));

                rows.Add(new OverviewRow { ClassName = "EquivalentUrls", Label = UIResources.lblEquivalentURLs, Value = DataEntryConnection.GetEquivalentUrlDescription(data.EquivalentUrlItems) });
            }

            if (!string.IsNullOrEmpty(connection.DataEntry.PrivateVaultSearchString))
            {
                rows.Add(new OverviewRow { ClassName = "UserVaultString", Label = UIResources.gbFindByNameValue, Value = data.PrivateVaultSearchString });
            }

            return rows.ToArray();
        }

        /// <summary>
        /// UserName is always written, Domain only when non-empty, and Password only when the
        /// reveal checks pass.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var xml = new StringBuilder();
            xml.AppendLine("<Web>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("UserName", connection.DataEntry.WebUserName));
            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            if (!string.IsNullOrEmpty(connection.DataEntry.WebDomain))
            {
                xml.AppendLine(ExportXmlManager.GetXmlNode("Domain", connection.DataEntry.WebDomain));
            }

            if (!engine.Context.RevealPasswordDisabled)
            {
                if (!connection.DataEntry.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection))
                {
                    xml.AppendLine(ExportXmlManager.GetXmlNode("Password", connection.DataEntry.WebPassword));
                }
            }

            xml.AppendLine("</Web>");
            return xml.ToString();
        }

        /// <summary>
        /// Host is paired with dataEntry.Url in GetCsvValues, so the order of the two arrays must
        /// match.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[] { "Host", "DataEntry.WebUserName", "DataEntry.WebDomain", "DataEntry.WebPassword" };
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var dataEntry = connection.DataEntry;

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // The password stays empty when the checks fail, so the row still has four values and
            // the columns stay aligned.
            var password = string.Empty;
            if (!engine.Context.RevealPasswordDisabled)
            {
                if (!connection.DataEntry.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection))
                {
                    password = dataEntry.WebPassword;
                }
            }

            return new string[] { dataEntry.Url, dataEntry.WebUserName, dataEntry.WebDomain, password };
        }
    }
}
