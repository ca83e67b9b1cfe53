/*
 * Describes the firearm kind of data entry for the export paths. It gives the base descriptor a
 * display name, a type and an icon, and files the entry under a miscellaneous category. It then
 * turns the eighteen firearm fields of a connection's DataEntry into HTML overview rows, an XML
 * fragment, and CSV columns with matching values. All three export methods read the same fields in
 * the same order, so a field added to one format usually needs adding to the others as well. No
 * state is kept between calls, and each method works only on the connection it is given.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryFireArmConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        /// <summary>
        /// Passes the localized firearm label, the FireArm enum value and the Firearm icon name to
        /// the base constructor; nothing else is set up here.
        /// </summary>
        public DataEntryFireArmConnectionTypeDescriptor()
            : base(Properties.BusinessResources.DataEntryConnectionType_Firearm, DataEntryConnectionType.FireArm, SvgNames.Firearm) {}

        /// <summary>
        /// Places the entry in the miscellaneous group rather than a category of its own.
        /// </summary>
        public override DataEntryCategory Category => DataEntryCategory.Miscellaneous;

        /// <summary>
        /// Builds one row per field, eighteen in total, in the same field order as the XML and CSV
        /// exports; isSubConnection is accepted but not read here.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Without export parameters nothing is rendered, and an empty array comes back rather
            // than rows with blank values.
            if (parameters == null)
            {
                return [];
            }

            // CAPACITY must equal the number of rows assigned below. One assignment more than the
            // count throws IndexOutOfRangeException on the span, and one fewer leaves a null row
            // at the end of the returned array.
            const int CAPACITY = 18;
            List<OverviewRow> rows = new(CAPACITY);
            // SetCount makes the list report eighteen default (null) entries, so the span below
            // covers all of them; writing through the span then fills the list in place without
            // any Add calls.
            CollectionsMarshal.SetCount(rows, CAPACITY);
            // The span views the list's backing array, so the list must not be resized while the
            // span is in use, or writes would land in a stale array.
            Span<OverviewRow> span = CollectionsMarshal.AsSpan(rows);

            // index walks the span from 0 to 17; after the last row it has reached 18, the same as
            // CAPACITY.
            int index = 0;

            span[index] = new OverviewRow { ClassName = "FireArmManufacturer", Label = Properties.UIResources.lblManufacturer, Value = connection.DataEntry.FireArmManufacturerName };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmDescription", Label = Properties.UIResources.lblDescription, Value = connection.DataEntry.FireArmDescription };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmFinish", Label = Properties.UIResources.lblFinish, Value = connection.DataEntry.FireArmFinish };
            ++index;

            // The nullable purchase date goes through the export manager's date formatter instead
            // of being passed raw like the text fields.
            span[index] = new OverviewRow { ClassName = "FireArmPurchaseDate", Label = Properties.UIResources.lblPurchaseDate, Value = HtmlExportManager.GetRowValueDate(connection.DataEntry.FireArmPurchaseDate) };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmModelNumber", Label = Properties.UIResources.lblModelNumber, Value = connection.DataEntry.FireArmModelNumber };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmSerialNumber", Label = Properties.UIResources.lblSerialNumber, Value = connection.DataEntry.FireArmSerialNumber };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmCost", Label = Properties.UIResources.lblCost, Value = connection.DataEntry.FireArmCost };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmCaliber", Label = Properties.UIResources.lblCaliber, Value = connection.DataEntry.FireArmCaliber };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmMagazineCapacity", Label = Properties.UIResources.lblMagazineCapacity, Value = connection.DataEntry.FireArmMagazineCapacity };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmAmmoHomeDefense", Label = Properties.UIResources.lblAmmoHomeDefense, Value = connection.DataEntry.FireArmAmmoHomeDefense };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmAmmoRange", Label = Properties.UIResources.lblAmmoRange, Value = connection.DataEntry.FireArmAmmoRange };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmPhoneNumber", Label = Properties.UIResources.lblPhone, Value = connection.DataEntry.FireArmPhoneNumber };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmEmail", Label = Properties.UIResources.lblEmail, Value = connection.DataEntry.FireArmEmail };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmWebsite", Label = Properties.UIResources.lblWebsite, Value = connection.DataEntry.FireArmWebsite };
            ++index;

            // The four FFL rows build their label from the FFL group caption joined by " - " to
            // the shared field label. This keeps them distinct from the owner's phone, email and
            // website rows above, which use the same field labels.
            span[index] = new OverviewRow { ClassName = "FireArmFFLDealer", Label = Properties.UIResources.gbFFL + " - " + Properties.UIResources.lblDealer, Value = connection.DataEntry.FireArmFFLDealer };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmFFLPhone", Label = Properties.UIResources.gbFFL + " - " + Properties.UIResources.lblPhone, Value = connection.DataEntry.FireArmFFLPhoneNumber };
            ++index;

            span[index] = new OverviewRow { ClassName = "ForeArmFFLEmail", Label = Properties.UIResources.gbFFL + " - " + Properties.UIResources.lblEmail, Value = connection.DataEntry.FireArmFFLEmail };
            ++index;

            span[index] = new OverviewRow { ClassName = "FireArmFFLWebsite", Label = Properties.UIResources.gbFFL + " - " + Properties.UIResources.lblWebsite, Value = connection.DataEntry.FireArmFFLWebsite };
            ++index;

            // ToArray copies the eighteen filled entries into a new array, so callers don't share
            // the list's storage.
            return rows.ToArray();
        }

        /// <summary>
        /// Wraps one node per field inside a FireArm element, each appended on its own line. The
        /// node names are fixed strings that anything reading this export must match exactly.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            var sb = new StringBuilder();
            sb.AppendLine("<FireArm>");

            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmManufacturer", connection.DataEntry.FireArmManufacturerName));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmDescription", connection.DataEntry.FireArmDescription));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmFinish", connection.DataEntry.FireArmFinish));

            // The purchase date node is written only when a date is set, so an entry with no date
            // yields seventeen child nodes rather than an empty eighteenth.
            if (connection.DataEntry.FireArmPurchaseDate.HasValue)
            {
                // ToString on the set nullable uses the DateTime's default formatting, which
                // depends on the current culture, so the same date can read differently on
                // different machines.
                sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmPurchaseDate", connection.DataEntry.FireArmPurchaseDate.ToString()));
            } 
            
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmModelNumber", connection.DataEntry.FireArmModelNumber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmSerialNumber", connection.DataEntry.FireArmSerialNumber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmCost", connection.DataEntry.FireArmCost));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmCaliber", connection.DataEntry.FireArmCaliber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmMagazineCapacity", connection.DataEntry.FireArmMagazineCapacity));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmAmmoHomeDefense", connection.DataEntry.FireArmAmmoHomeDefense));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmAmmoRange", connection.DataEntry.FireArmAmmoRange));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmPhoneNumber", connection.DataEntry.FireArmPhoneNumber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmEmail", connection.DataEntry.FireArmEmail));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmWebsite", connection.DataEntry.FireArmWebsite));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmFFLDealer", connection.DataEntry.FireArmFFLDealer));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmFFLPhone", connection.DataEntry.FireArmFFLPhoneNumber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmFFLEmail", connection.DataEntry.FireArmFFLEmail));
            sb.AppendLine(ExportXmlManager.GetXmlNode("FireArmFFLWebsite", connection.DataEntry.FireArmFFLWebsite));
        
            sb.AppendLine("</FireArm>");
            return sb.ToString();
        }

        /// <summary>
        /// Each header names the DataEntry property behind its value. The order must match
        /// GetCsvValues position by position, with eighteen entries in each, or values land under
        /// the wrong headers.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new[] {
                "DataEntry.FireArmManufacturerName",
                "DataEntry.FireArmDescription",
                "DataEntry.FireArmFinish",
                "DataEntry.FireArmPurchaseDate",
                "DataEntry.FireArmModelNumber",
                "DataEntry.FireArmSerialNumber",
                "DataEntry.FireArmCost",
                "DataEntry.FireArmCaliber",
                "DataEntry.FireArmMagazineCapacity",
                "DataEntry.FireArmAmmoHomeDefense",
                "DataEntry.FireArmAmmoRange",
                "DataEntry.FireArmPhoneNumber",
                "DataEntry.FireArmEmail",
                "DataEntry.FireArmWebsite",
                "DataEntry.FireArmFFLDealer",
                "DataEntry.FireArmFFLPhoneNumber",
                "DataEntry.FireArmFFLEmail",
                "DataEntry.FireArmFFLWebsite"

            };
        }

        /// <summary>
        /// rowIndex isn't used; all values come from connection.DataEntry, in the same order as
        /// GetCsvColumns.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var dataEntry = connection.DataEntry;
            // Unlike in the XML export, the purchase date column is always present. ToString on an
            // unset nullable yields an empty string, so the row keeps eighteen cells and stays
            // aligned with the headers.
            return new[] {
                dataEntry.FireArmManufacturerName,
                dataEntry.FireArmDescription,
                dataEntry.FireArmFinish,
                dataEntry.FireArmPurchaseDate.ToString(),
                dataEntry.FireArmModelNumber,
                dataEntry.FireArmSerialNumber,
                dataEntry.FireArmCost,
                dataEntry.FireArmCaliber,
                dataEntry.FireArmMagazineCapacity,
                dataEntry.FireArmAmmoHomeDefense,
                dataEntry.FireArmAmmoRange,
                dataEntry.FireArmPhoneNumber,
                dataEntry.FireArmEmail,
                dataEntry.FireArmWebsite,
                dataEntry.FireArmFFLDealer,
                dataEntry.FireArmFFLPhoneNumber,
                dataEntry.FireArmFFLEmail,
                dataEntry.FireArmFFLWebsite
            };
        }


    }
}
