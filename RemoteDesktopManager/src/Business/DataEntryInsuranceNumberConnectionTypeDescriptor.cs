/*
 * Describes an insurance-number data entry and turns its fields into rows for an HTML overview, an
 * XML fragment, and CSV columns with matching values. Every method reads its values from
 * connection.DataEntry. The HTML rows and the CSV columns both come in the same nine-field order,
 * from insurance type to coverage amount. GetCsvColumns and GetCsvValues return parallel arrays,
 * so the nth name labels the nth value, and a field added to one must be added to the other at the
 * same position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business;

public class DataEntryInsuranceNumberConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
{
    /// <summary>
    /// Passes the localized display name, the enum value and the icon name to the base descriptor.
    /// </summary>
    public DataEntryInsuranceNumberConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_InsuranceNumber, Daldevel.RemoteDesktopManager.DataEntryConnectionType.InsuranceNumber, SvgNames.InsuranceNumber)
    {
    }

    /// <summary>
    /// Files this entry type under the Misc category.
    /// </summary>
    public override DataEntryCategory Category => DataEntryCategory.Misc;

    /// <summary>
    /// Returns an empty array when parameters is null. Otherwise it returns nine rows in a fixed
    /// order: four written by index, then five appended.
    /// </summary>
    public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters,
        bool isSubConnection = false)
    {
        if (parameters == null)
        {
            return Array.Empty<OverviewRow>();
        }

        var rows = new List<OverviewRow>(4);
        // SetCount raises Count to 4 so that the span from AsSpan covers four slots. Without it
        // the span would be empty and the indexed writes below would throw.
        CollectionsMarshal.SetCount(rows, 4);
        // The span points into the list's current backing array and stays valid only until the
        // list grows. All span writes therefore happen before the first Add.
        var rowsSpan = CollectionsMarshal.AsSpan(rows);
        // Tracks the next slot; after the four writes it reaches 4, equal to the list's count.
        var i = 0;

        // nameof on a member access gives only the final identifier, so ClassName here is
        // "InsuranceType" and not "DataEntry.InsuranceType".
        rowsSpan[i] = new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsuranceType),
            Label = UIResources.lblType,
            Value = LocalizationManager.GetEnumText(connection.DataEntry.InsuranceType)
        };
        i++;

        rowsSpan[i] = new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsuranceNumberValue),
            Label = UIResources.lblInsuranceNumber,
            Value = connection.DataEntry.InsuranceNumberValue
        };
        i++;

        rowsSpan[i] = new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsurancePolicyHolderName),
            Label = UIResources.lblPolicyHolderName,
            Value = connection.DataEntry.InsurancePolicyHolderName
        };
        i++;

        rowsSpan[i] = new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsuranceNameValue),
            Label = UIResources.lblInsuranceName,
            Value = connection.DataEntry.InsuranceNameValue
        };
        i++;

        // Refers to the same list, so each Add below appends after the four indexed rows and grows
        // it past its initial capacity of 4.
        var rowList = rows;
        // When a linked contact ID is set, the row shows the contact name formatted from that ID;
        // otherwise it shows the free-text InsuranceCompanyOwner. Each branch adds exactly one
        // row, which keeps the total at nine.
        if (!string.IsNullOrEmpty(connection.DataEntry.InsuranceCompanyOwnerLinkID))
        {
            rowList.Add(new OverviewRow
            {
                ClassName = nameof(connection.DataEntry.InsuranceCompanyOwner),
                Label = UIResources.lblCompany,
                Value = ContactTypeManager.FormatContactName(connection.DataEntry.InsuranceCompanyOwnerLinkID)
            });
        }
        else
        {
            rowList.Add(new OverviewRow
            {
                ClassName = nameof(connection.DataEntry.InsuranceCompanyOwner),
                Label = UIResources.lblCompany,
                Value = connection.DataEntry.InsuranceCompanyOwner
            });
        }

        // Both dates go through HtmlExportManager.GetRowValueDate, which receives the nullable
        // value directly.
        rowList.Add(new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsuranceDeliveryDate),
            Label = UIResources.lblDeliveryDate,
            Value = HtmlExportManager.GetRowValueDate(connection.DataEntry.InsuranceDeliveryDate, false)
        });

        rowList.Add(new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsuranceEndDate),
            Label = UIResources.lblEndDate,
            Value = HtmlExportManager.GetRowValueDate(connection.DataEntry.InsuranceEndDate, false)
        });

        // Makes the same linked-contact-or-text choice as the company row, this time for the
        // agent.
        if (!string.IsNullOrEmpty(connection.DataEntry.InsuranceAgentNameOwnerLinkID))
        {
            rowList.Add(new OverviewRow
            {
                ClassName = nameof(connection.DataEntry.InsuranceAgentNameOwner),
                Label = UIResources.lblInsuranceAgentName,
                Value = ContactTypeManager.FormatContactName(connection.DataEntry.InsuranceAgentNameOwnerLinkID)
            });
        }
        else
        {
            rowList.Add(new OverviewRow
            {
                ClassName = nameof(connection.DataEntry.InsuranceAgentNameOwner),
                Label = UIResources.lblInsuranceAgentName,
                Value = connection.DataEntry.InsuranceAgentNameOwner
            });
        }

        rowList.Add(new OverviewRow
        {
            ClassName = nameof(connection.DataEntry.InsuranceCoverageAmount),
            Label = UIResources.lblCoverageAmount,
            Value = connection.DataEntry.InsuranceCoverageAmount
        });

        // Copies the nine rows into a new array.
        return rowList.ToArray();
    }

    /// <summary>
    /// Unlike the HTML export, the company and agent nodes here always use the raw text fields and
    /// never the linked contact names.
    /// </summary>
    public override string ExportToXml(Connection connection)
    {
        var xml = new StringBuilder();
        xml.AppendLine("<InsuranceNumber>");
        xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceType", LocalizationManager.GetEnumText(connection.DataEntry.InsuranceType)));
        xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceNumberValue", connection.DataEntry.InsuranceNumberValue));
        xml.AppendLine(ExportXmlManager.GetXmlNode("InsurancePolicyHolderName", connection.DataEntry.InsurancePolicyHolderName));
        xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceNameValue", connection.DataEntry.InsuranceNameValue));
        xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceCompanyOwner", connection.DataEntry.InsuranceCompanyOwner));
        // Date nodes are written only when a value is present, so the fragment has seven to nine
        // child nodes.
        if (connection.DataEntry.InsuranceDeliveryDate.HasValue)
        {
            // ToString on a nullable that has a value formats the underlying DateTime using the
            // current culture.
            xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceDeliveryDate", connection.DataEntry.InsuranceDeliveryDate.ToString()));
        }

        if (connection.DataEntry.InsuranceEndDate.HasValue)
        {
            xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceEndDate", connection.DataEntry.InsuranceEndDate.ToString()));
        }

        xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceAgentNameOwner", connection.DataEntry.InsuranceAgentNameOwner));
        xml.AppendLine(ExportXmlManager.GetXmlNode("InsuranceCoverageAmount", connection.DataEntry.InsuranceCoverageAmount));

        xml.AppendLine("</InsuranceNumber>");
        
        return xml.ToString();
    }

    /// <summary>
    /// Each name is prefixed with "DataEntry.", for example "DataEntry.InsuranceNumberValue".
    /// </summary>
    public override string[] GetCsvColumns(Connection connection)
    {
        return
        [
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceType),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceNumberValue),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsurancePolicyHolderName),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceNameValue),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceCompanyOwner),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceDeliveryDate),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceEndDate),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceAgentNameOwner),
            nameof(connection.DataEntry) + "." + nameof(connection.DataEntry.InsuranceCoverageAmount)
        ];
    }

    /// <summary>
    /// Dates go through Nullable.ToString, which yields an empty string when no value is set, so a
    /// missing date becomes an empty cell and the array length stays nine.
    /// </summary>
    public override string[] GetCsvValues(Connection connection, int rowIndex)
    {
        return
        [
            LocalizationManager.GetEnumText(connection.DataEntry.InsuranceType),
            connection.DataEntry.InsuranceNumberValue,
            connection.DataEntry.InsurancePolicyHolderName,
            connection.DataEntry.InsuranceNameValue,
            connection.DataEntry.InsuranceCompanyOwner,
            connection.DataEntry.InsuranceDeliveryDate.ToString(),
            connection.DataEntry.InsuranceEndDate.ToString(),
            connection.DataEntry.InsuranceAgentNameOwner,
            connection.DataEntry.InsuranceCoverageAmount
        ];
    }
}
