/*
 * Three descriptors, for web, custom and bank data entries, turn a connection's data entry into
 * HTML overview rows, an XML fragment and CSV columns and values. Each export method first
 * resolves the connection's engine through EngineCurrencyManager.EngineOrDefault and uses its
 * context and security checks to decide whether a password, PIN or protected custom value is
 * written out or left empty. Within each descriptor, GetCsvColumns and GetCsvValues depend on each
 * other by position, so both arrays must keep the same length and order. The bank descriptor also
 * adds an action that copies the account number to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;

#nullable enable

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWebConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        /// <summary>
        /// Registers the web type with its resource label, connection type and icon, and marks it
        /// deprecated through the base class's IsDeprecated flag.
        /// </summary>
        public DataEntryWebConnectionTypeDescriptor() : base(
            BusinessResources.DataEntryConnectionType_Web,
            DataEntryConnectionType.Web,
            SvgNames.Web)
        {
            IsDeprecated = true;
        }

        public override bool SupportExternal => true;

        /// <summary>
        /// A null parameters object yields an empty row array, not null. Otherwise the credential
        /// rows and the equivalent-URL row appear only when GetCredentialInfo returns a value, so
        /// an entry whose credentials do not resolve can still show just the private vault search
        /// string row.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters? parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            List<OverviewRow> rows = new List<OverviewRow>();

            var dataEntry = connection.DataEntry;
            // The web-specific user name, domain and password fields are passed so the credential
            // lookup works from this entry's own fields under the current export mode.
            var credentialInfo = GetCredentialInfo(
                connection,
                parameters.Mode,
                connection.DataEntry.WebUserName,
                connection.DataEntry.WebDomain,
                connection.DataEntry.WebPassword,
                DataEntryConnectionType.Web);

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (credentialInfo != null)
            {
                // Reveal and copy stay off for a sub-connection even when the engine allows
                // copying the password, and sending additionally needs interactive mode and a
                // platform where the send manager reports support.
                bool allowReveal = engine.Security.CanCopyPassword(connection) && !isSubConnection;
                bool allowDaldevelSend = parameters.Mode == HtmlExportMode.Interactive && DaldevelSendManager.IsSupported && allowReveal;

                // Inside a sub-connection the user name is a plain row; at top level it becomes a
                // link row whose href runs the connection-copy action and shows a copy icon.
                rows.Add(isSubConnection
                    ? new OverviewRow
                    {
                        ClassName = "UserName",
                        Label = UIResources.lblUserName,
                        Value = credentialInfo.UserName,
                    }
                    : new OverviewRowHref
                    {
                        ClassName = "UserName",
                        Label = UIResources.lblUserName,
                        Value = credentialInfo.UserName,
                        Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.ConnectionCopy),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor),
                    });

                rows.Add(new OverviewRow
                {
                    ClassName = "Domain",
                    Label = UIResources.lblDomain,
                    Value = credentialInfo.Domain,
                });

                // The fourth argument is true only outside interactive mode, when password reveal
                // is not disabled in the engine context, and when the password is not restricted
                // to administrators or the security check still allows reveal; the three buttons
                // all follow the allowReveal and allowDaldevelSend flags computed above.
                rows.Add(new OverviewRowViewPassword(UIResources.lblPassword, credentialInfo.Password, parameters.Password, parameters.Mode != HtmlExportMode.Interactive && !engine.Context.RevealPasswordDisabled && (!dataEntry.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection, false)),
                    OverviewRow.CreateRevealItemButton(allowReveal, ProtocolHandlerExecuteAction.PasswordReveal),
                    OverviewRow.CreateSendButton(allowDaldevelSend, connection),
                    OverviewRow.CreateCopyButton(allowReveal, ProtocolHandlerExecuteAction.PasswordCopy)
                ));

                rows.Add(new OverviewRow
                {
                    ClassName = "EquivalentUrls",
                    Label = UIResources.lblEquivalentURLs,
                    Value = DataEntryConnection.GetEquivalentUrlDescription(dataEntry.EquivalentUrlItems),
                });
            }

            // Checked separately from the credential block, so this row is added whenever the
            // search string is non-empty, even if no credential info was found.
            if (!String.IsNullOrEmpty(connection.DataEntry.PrivateVaultSearchString))
            {
                rows.Add(new OverviewRow
                {
                    ClassName = "UserVaultString",
                    Label = UIResources.gbFindByNameValue,
                    Value = dataEntry.PrivateVaultSearchString,
                });
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Writes a Web element holding UserName always, Domain only when non-empty, and Password
        /// only when reveal is not disabled and either the password is not administrator-only or
        /// reveal is allowed; a blocked password is left out as a node, not written empty.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            // Inject extra data values
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.AppendLine("<Web>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("UserName", connection.DataEntry.WebUserName));

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (!String.IsNullOrEmpty(connection.DataEntry.WebDomain))
                xml.AppendLine(ExportXmlManager.GetXmlNode("Domain", connection.DataEntry.WebDomain));

            if (!engine.Context.RevealPasswordDisabled)
            {
                if (!connection.DataEntry.WebPasswordForAdministrator || engine.Security.AllowRevealPassword(connection, false))
                    xml.AppendLine(ExportXmlManager.GetXmlNode("Password", connection.DataEntry.WebPassword));
            }

            xml.AppendLine("</Web>");

            return xml.ToString();
        }

        /// <summary>
        /// The four names line up by position with the four values built in GetCsvValues; the first
        /// column, labelled Host, is filled from the entry's Url.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return
            [
                "Host",
                "DataEntry.WebUserName", 
                "DataEntry.WebDomain", 
                "DataEntry.WebPassword"
            ];
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {         
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            var dataEntry = connection.DataEntry;
            // Starts empty so a blocked password still fills its column with an empty string and
            // the row keeps its four values.
            string password = string.Empty;

            if (!engine.Context.RevealPasswordDisabled)
            {
                // Same reveal rule as the XML export: reveal must not be disabled, and an
                // administrator-only password also needs the security check to pass.
                if (!connection.DataEntry.WebPasswordForAdministrator ||  engine.Security.AllowRevealPassword(connection, false))
                    password = dataEntry.WebPassword;
            }

            return
            [
               dataEntry.Url,
               dataEntry.WebUserName,
               dataEntry.WebDomain,
               password
           ];
        }
    }

    public class DataEntryOtherConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        /// <summary>
        /// The custom type reuses DataEntryConnectionType.Other with the custom resource label and
        /// falls in the Other category.
        /// </summary>
        public DataEntryOtherConnectionTypeDescriptor() : base(
            BusinessResources.DataEntryConnectionType_Custom,
            DataEntryConnectionType.Other,
            SvgNames.Other) { }

        public override DataEntryCategory Category => DataEntryCategory.Other;

        /// <summary>
        /// Returns a single table row whose rows come from the entry's custom values, one table
        /// line per value with name, value and action buttons.
        /// </summary>
        public override OverviewRow[]? ExportToHtml(Connection connection, HtmlExportParameters? parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Sensitive information is treated as viewable only for a top-level connection whose
            // role allows it; both the reveal and send flags build on this.
            bool canViewSensitiveInformation = engine.Role.CanViewSensitiveInformation(connection) && !isSubConnection;
            // Protected values may be revealed in the table only outside interactive mode, the
            // opposite of the interactive-only action buttons added below.
            bool allowReveal = parameters.Mode != HtmlExportMode.Interactive && canViewSensitiveInformation;
            bool allowDaldevelSend = ConnectionManager.DataSourceSettings.EnableDaldevelSend &&
                                        canViewSensitiveInformation;

            var otherValues = connection.DataEntry.GetDataEntryOtherValues();

            //We need to know if we have otherValues or not. If we send an empty string as value, it won't be a custom DE suported and we will lose the custom title
            return
           [
               new OverviewTable
               {
                   Headers =
                   [
                       UIResources.lblName,
                       UIResources.lblValue,
                       string.Empty
                   ],
                   Rows = otherValues.Select(x =>
                   {
                       List<ActionButton> actionButtons = new List<ActionButton>();

                       // The position of the value in the list is sent as text with the reveal and
                       // send buttons so the action can find the matching custom value.
                       string otherIndex = otherValues.IndexOf(x).ToString();

                       // Buttons are added only in interactive mode; in other modes the third cell
                       // gets an empty button array.
                       if (parameters.Mode == HtmlExportMode.Interactive)
                       {
                           actionButtons.Add(OverviewRow.CreateRevealItemButton(engine.Security.CanEdit(connection).Result && !isSubConnection, ProtocolHandlerExecuteAction.DataEntryReveal, otherIndex));
                           actionButtons.Add(OverviewRow.CreateSendButton(allowDaldevelSend, connection, string.Empty, otherIndex, string.Empty));
                       }

                       // A protected value uses the entry constructor that also takes the export
                       // password and the reveal flag, while an unprotected value is passed as
                       // plain text.
                       return new OverviewTable.Entry[]
                       {
                           new(x.Name),
                           x.IsProtected
                               ? new(x.Value, parameters.Password, allowReveal)
                               : new(x.Value),
                           new(actionButtons.ToArray()),
                       };
                   }).ToArray(),
                   Value = otherValues.Length != 0 ? "Table" : string.Empty,
               }
           ];
        }

        /// <summary>
        /// When no type info is found for the connection the base class export is used instead of
        /// the Other element built below.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            // Not Supported with DataEntryOtherConnectionTypeDescriptor
            if (GetDataEntryConnectionTypeInfo(connection) == null)
                return base.ExportToXml(connection);

            var others = connection.DataEntry.GetDataEntryOtherValues();

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Inject extra data values
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.AppendLine("<Other>");
            xml.AppendLine("<Items>");
            // The null-conditional call writes an empty Items element when there are no custom
            // values.
            others?.ToList().ForEach(dataEntryOtherValue =>
            {
                xml.AppendLine("<Item>");
                xml.AppendLine(ExportXmlManager.GetXmlNode("OtherName", dataEntryOtherValue.Name));
                // An unprotected value is always written; a protected value is written only when
                // reveal is not disabled and the security check allows reveal, otherwise the Item
                // holds only its name.
                if (!dataEntryOtherValue.IsProtected || (!engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false)))
                    xml.AppendLine(ExportXmlManager.GetXmlNode("OtherValue", dataEntryOtherValue.Value));
                xml.AppendLine("</Item>");
            });

            xml.AppendLine("</Items>");
            xml.AppendLine("</Other>");

            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            return
            [
                "DataEntry.OtherName",
                "DataEntry.OtherValue"
            ];
        }

        /// <summary>
        /// One CSV row per stored custom value, with zero rows when the array is null.
        /// </summary>
        public override int GetCsvRowCount(Connection connection)
        {
            return connection.DataEntry.Others?.Length ?? 0;
        }

        /// <summary>
        /// Each row holds the name and value of the custom value at rowIndex; an index past the end
        /// or a null array yields an empty array instead of throwing.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var list = new List<string>();

            if (connection.DataEntry.Others != null && rowIndex < connection.DataEntry.Others.Length)
            {
                var others = connection.DataEntry.Others[rowIndex];
                list.AddRange(
                [
                    others.Name,
                    others.Value
                ]);
            }


            return list.ToArray();
        }
    }

    public class DataEntryBankConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        /// <summary>
        /// Besides the base registration, this constructor adds a clipboard action that copies the
        /// bank account number, with its own execute and enabled handlers.
        /// </summary>
        public DataEntryBankConnectionTypeDescriptor() : base(
            BusinessResources.DataEntryConnectionType_BankInfo,
            DataEntryConnectionType.Bank,
            SvgNames.Bank)
        {
            this.ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.butBankAccountNumber, SvgNames.Bank, OnClipboardBankAccountNumberExecute, OnClipboadBankAccountNumberIsEnabled));
        }

        public override DataEntryCategory Category => DataEntryCategory.Bank;

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters? parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            // The view-password check is reused as the gate for the reveal, copy and send buttons,
            // and it is forced off for a sub-connection.
            bool allowReveal = engine.Security.CanViewPassword(connection, false, true) && !isSubConnection;
            bool allowDaldevelSend = parameters.Mode == HtmlExportMode.Interactive &&
                                        engine.DataSourceSettings.EnableDaldevelSend &&
                                        allowReveal;

            // Define the list of overview rows and populate.
            const int maxCount = 11;
            // The list is created with capacity for the eleven rows and its count set to eleven,
            // so the span below can be filled by index; entries start as null until assigned.
            List<OverviewRow> rows = new List<OverviewRow>(maxCount);
            // Adding a row means raising maxCount too, since writing past index 10 of the span
            // would throw, and assigning fewer rows would leave null entries in the returned
            // array.
            CollectionsMarshal.SetCount(rows, maxCount);

            Span<OverviewRow> rowsSpan = CollectionsMarshal.AsSpan(rows);

            int rowIndex = 0;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankName",
                Label = UIResources.lblBankName,
                Value = connection.DataEntry.BankName,
            };

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankBranch",
                Label = UIResources.lblBankBranch,
                Value = connection.DataEntry.BankBranch,
            };

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankAccountType",
                Label = UIResources.lblAccountType,
                Value = connection.DataEntry.BankAccountType,
            };

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankAccountOwner",
                Label = UIResources.lblAccountOwner,
                Value = connection.DataEntry.BankAccountOwner,
            };

            rowIndex++;
            // At top level the account number becomes a link row whose href runs a data-entry copy
            // action; a sub-connection gets a plain row.
            rowsSpan[rowIndex] = isSubConnection
                    ? new OverviewRow
                    {
                        ClassName = "BankAccountNumber",
                        Label = UIResources.lblAccountNumber,
                        Value = connection.DataEntry.BankAccountNumber,
                    }
                    : new OverviewRowHref
                    {
                        ClassName = "BankAccountNumber",
                        Label = UIResources.lblAccountNumber,
                        Value = connection.DataEntry.BankAccountNumber,
                        Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.DataEntryCopy8),
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor),
                    };

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankRoutingNumber",
                Label = UIResources.lblRoutingNumber,
                Value = connection.DataEntry.BankRoutingNumber,
            };

            rowIndex++;
            // The PIN row passes true for its fourth argument only outside interactive mode with
            // reveal allowed, and its reveal and send buttons name the DataEntry.BankPin field so
            // the action targets the PIN.
            rowsSpan[rowIndex] = new OverviewRowPassword(UIResources.lblPIN, connection.DataEntry.BankPin, parameters.Password,
                parameters.Mode != HtmlExportMode.Interactive && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false),
                OverviewRow.CreateRevealItemButton(allowReveal, ProtocolHandlerExecuteAction.DataEntryReveal, "DataEntry.BankPin"),
                OverviewRow.CreateSendButton(allowDaldevelSend, connection, "DataEntry.BankPin"),
                OverviewRow.CreateCopyButton(allowReveal, ProtocolHandlerExecuteAction.PasswordCopy));

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankSWIFT",
                Label = UIResources.lblSWIFT,
                Value = connection.DataEntry.BankSWIFT,
            };

            rowIndex++;
            // At top level the phone row links to a tel: URI built from the phone value, for
            // example 555-0100 gives tel:555-0100; a sub-connection shows plain text.
            rowsSpan[rowIndex] = isSubConnection
                    ? new OverviewRow
                    {
                        ClassName = "BankPhone",
                        Label = UIResources.lblPhone,
                        Value = connection.DataEntry.BankPhone,
                    }
                    : new OverviewRowHref
                    {
                        ClassName = "BankPhone",
                        Label = UIResources.lblPhone,
                        Value = connection.DataEntry.BankPhone,
                        Href = $"tel:{connection.DataEntry.BankPhone}",
                        ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Telephone, HtmlExportManager.ActionButtonColor),
                    };

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankAccountAddress",
                Label = UIResources.lblAddress,
                Value = connection.DataEntry.BankAccountAddress,
            };

            rowIndex++;
            rowsSpan[rowIndex] = new OverviewRow
            {
                ClassName = "BankContact",
                Label = UIResources.lblContact,
                Value = connection.DataEntry.BankContact,
            };

            return rows.ToArray();
        }

        /// <summary>
        /// Writes every bank field as a node in a fixed order, except BankPin, which is left out
        /// entirely unless reveal is not disabled and the security check allows it.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            // Inject extra data values
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.AppendLine("<Bank>");
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankName", connection.DataEntry.BankName));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankBranch", connection.DataEntry.BankBranch));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountType", connection.DataEntry.BankAccountType));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountOwner", connection.DataEntry.BankAccountOwner));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountNumber", connection.DataEntry.BankAccountNumber));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankRoutingNumber", connection.DataEntry.BankRoutingNumber));

            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (!engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false))
                xml.AppendLine(ExportXmlManager.GetXmlNode("BankPin", connection.DataEntry.BankPin));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankSWIFT", connection.DataEntry.BankSWIFT));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankPhone", connection.DataEntry.BankPhone));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankAccountAddress", connection.DataEntry.BankAccountAddress));
            xml.AppendLine(ExportXmlManager.GetXmlNode("BankContact", connection.DataEntry.BankContact));
            xml.AppendLine("</Bank>");

            return xml.ToString();
        }

        /// <summary>
        /// Eleven column names matching, position by position, the eleven values returned by
        /// GetCsvValues, with the PIN seventh.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return
            [
                "DataEntry.BankName", 
                "DataEntry.BankBranch", 
                "DataEntry.BankAccountType",
                "DataEntry.BankAccountOwner",
                "DataEntry.BankAccountNumber", 
                "DataEntry.BankRoutingNumber", 
                "DataEntry.BankPin", 
                "DataEntry.BankSWIFT",
                "DataEntry.BankPhone",
                "DataEntry.BankAccountAddress",
                "DataEntry.BankContact", 
            ];
        }

        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            var dataEntry = connection.DataEntry;
            // Starts empty so a blocked PIN still takes its column and the row keeps eleven
            // values.
            string pin = string.Empty;

            if (!engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false))
                pin = dataEntry.BankPin;

            return
            [
                dataEntry.BankName,
                dataEntry.BankBranch,
                dataEntry.BankAccountType,
                dataEntry.BankAccountOwner,
                dataEntry.BankAccountNumber,
                dataEntry.BankRoutingNumber,
                pin,
                dataEntry.BankSWIFT,
                dataEntry.BankPhone,
                dataEntry.BankAccountAddress,
                dataEntry.BankContact,
            ];
        }

        /// <summary>
        /// Copies the account number through the shared base helper and returns its result.
        /// </summary>
        private static bool OnClipboardBankAccountNumberExecute(object? sender, Connection connection)
        {
            return CopyToClipboardCustomData(sender, connection, connection.DataEntry.BankAccountNumber, false);
        }

        /// <summary>
        /// The action is disabled when the entry has no matching bank info for this descriptor's
        /// type and subtype, and otherwise enabled only when an account number is present.
        /// </summary>
        private bool OnClipboadBankAccountNumberIsEnabled(object? sender, Connection connection)
        {
            var bankInfo = connection.DataEntry.Find(this.ConnectionType, this.SubType);

            if (bankInfo == null)
                return false;

            return !string.IsNullOrEmpty(connection.DataEntry.BankAccountNumber);
        }
    }
}
