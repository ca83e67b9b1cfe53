/*
 * Describes the vehicle data entry type and turns a connection's vehicle fields into three export
 * forms: labelled HTML overview rows, an XML fragment, and CSV columns with matching values. All
 * three read the same DataEntry vehicle properties. The CSV header array and value array hold ten
 * entries each and must stay in the same order, since each value lines up with its column by
 * position.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryVehicleConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryVehicleConnectionTypeDescriptor() :
            base(BusinessResources.DataEntryConnectionType_Vehicle, DataEntryConnectionType.Vehicle,
                SvgNames.Vehicle)
        {

        }

        public override DataEntryCategory Category => DataEntryCategory.Miscellaneous;

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters,
            bool isSubConnection = false)
        {
            // Only parameters is checked here; when it is null the method returns an empty row
            // array.
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            DataEntryConnection entry = connection.DataEntry;

            List<OverviewRow> res = new();

            string model = entry.VehicleModel;

            // The year is added only when it is positive and the model is non-empty, so model M
            // with year Y becomes "M (Y)". A year of 0 or an empty model leaves the model
            // unchanged, so a year is never shown on its own.
            if (entry.VehicleYear > 0 && !string.IsNullOrEmpty(model))
            {
                model += $" ({entry.VehicleYear})";
            }

            // Brand, model and color rows are always added, even when their values are empty.
            res.Add(new() { ClassName = "VehicleBrand", Label = UIResources.lblBrand, Value = entry.VehicleBrand });
            res.Add(new() { ClassName = "VehicleModel", Label = UIResources.lblModel, Value = model});
            res.Add(new() { ClassName = "VehicleColor", Label = UIResources.lblColor, Value = entry.VehicleColor});

            // VehicleType.None leaves out the type row; any other value is shown through its
            // localized enum text.
            if (entry.VehicleType != VehicleType.None)
            {
                res.Add(new() { ClassName = "VehicleType", Label = UIResources.lblVehicleType, Value = LocalizationManager.GetEnumText(entry.VehicleType)});
            }

            // A linked owner ID takes precedence and is formatted as a contact name; otherwise the
            // free-text custom owner is used. Both branches use the same class name and label, so
            // exactly one owner row appears.
            if (!string.IsNullOrEmpty(connection.DataEntry.VehicleOwnerLinkID))
            {
                res.Add(new() { ClassName = "VehicleOwnerLinkID", Label = UIResources.lblOwner, Value = ContactTypeManager.FormatContactName(connection.DataEntry.VehicleOwnerLinkID)});
            }
            else
            {
                res.Add(new() { ClassName = "VehicleOwnerLinkID", Label = UIResources.lblOwner, Value = connection.DataEntry.VehicleOwnerCustom });
            }

            return res.ToArray();
        }

        /// <summary>
        /// Writes one node per vehicle property inside a Vehicle element. Unlike the HTML rows, it
        /// includes both owner fields and the VIN, license plate and insurance numbers. Year and
        /// type go through ToString, so a year of 0 is written as "0" and the type as its enum
        /// member name.
        /// </summary>
        public override string ExportToXml(Connection connection)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("<Vehicle>");
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleBrand", connection.DataEntry.VehicleBrand));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleModel", connection.DataEntry.VehicleModel));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleYear", connection.DataEntry.VehicleYear.ToString()));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleColor", connection.DataEntry.VehicleColor));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleType", connection.DataEntry.VehicleType.ToString()));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleOwnerLinkID",
                connection.DataEntry.VehicleOwnerLinkID));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleOwnerCustom",
                connection.DataEntry.VehicleOwnerCustom));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleVINNumber", connection.DataEntry.VehicleVINNumber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleLicensePlateNumber",
                connection.DataEntry.VehicleLicensePlateNumber));
            sb.AppendLine(ExportXmlManager.GetXmlNode("VehicleInsuranceNumber",
                connection.DataEntry.VehicleInsuranceNumber));
            sb.AppendLine("</Vehicle>");
            return sb.ToString();
        }

        /// <summary>
        /// Names follow the DataEntry property paths; the connection argument is not read, so the
        /// header is the same for every connection.
        /// </summary>
        public override string[] GetCsvColumns(Connection connection)
        {
            return new[]
            {
                "DataEntry.VehicleBrand",
                "DataEntry.VehicleModel", "DataEntry.VehicleYear", "DataEntry.VehicleColor", "DataEntry.VehicleType",
                "DataEntry.VehicleOwnerLinkID", "DataEntry.VehicleOwnerCustom",
                "DataEntry.VehicleVINNumber", "DataEntry.VehicleLicensePlateNumber", "DataEntry.VehicleInsuranceNumber"
            };
        }

        /// <summary>
        /// rowIndex is not read. Values come directly from the properties in the same order as
        /// GetCsvColumns, with year and type converted by ToString as in the XML export.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            return new[]
            {
                connection.DataEntry.VehicleBrand,
                connection.DataEntry.VehicleModel, connection.DataEntry.VehicleYear.ToString(),
                connection.DataEntry.VehicleColor,
                connection.DataEntry.VehicleType.ToString(), connection.DataEntry.VehicleOwnerLinkID,
                connection.DataEntry.VehicleOwnerCustom,
                connection.DataEntry.VehicleVINNumber, connection.DataEntry.VehicleLicensePlateNumber,
                connection.DataEntry.VehicleInsuranceNumber
            };
        }
    }
}
