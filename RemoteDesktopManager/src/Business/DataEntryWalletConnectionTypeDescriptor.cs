/*
 * Describes a wallet-type data entry. The constructor registers three clipboard copy actions, one
 * each for the driver license, social security number and membership values. HTML export writes
 * all three values as label rows. XML and CSV export write only the one field that matches the
 * entry's wallet type. An unknown wallet type makes XML export throw, while CSV export falls back
 * to a single empty column and value.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWalletConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryWalletConnectionTypeDescriptor()
            : base(BusinessResources.DataEntryConnectionType_Wallet, DataEntryConnectionType.Wallet, ImageResources.DataEntryWalletSmall, ImageResources.DataEntryWalletLarge)
        {
            // Each action pairs a copy delegate with a visibility predicate. The predicate returns
            // false when Find returns null for this descriptor's ConnectionType and SubType.
            // Otherwise it returns true only if the field is non-empty, so an action for an empty
            // field is never offered.
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.butDriverLicense, ImageResources.DataEntryWalletSmall, ImageResources.DataEntryWalletLarge, (data, connection) => CopyToClipboardCustomData(data, connection, connection.DataEntry.WalletDriverLicense), (data, connection) => { if ((connection.DataEntry.Find(ConnectionType, SubType) == null)) { return false; } return (string.IsNullOrEmpty(connection.DataEntry.WalletDriverLicense) == false); }));
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.butSocialSecurityNumber, ImageResources.DataEntryWalletSmall, ImageResources.DataEntryWalletLarge, (data, connection) => CopyToClipboardCustomData(data, connection, connection.DataEntry.WalletSocialSecurityNumber), (data, connection) => { if ((connection.DataEntry.Find(ConnectionType, SubType) == null)) { return false; } return (string.IsNullOrEmpty(connection.DataEntry.WalletSocialSecurityNumber) == false); }));
            ClipboardCustomActionList.Add(new ConnectionCustomAction(UIResources.butMembership, ImageResources.DataEntryWalletSmall, ImageResources.DataEntryWalletLarge, (data, connection) => CopyToClipboardCustomData(data, connection, connection.DataEntry.WalletMembership), (data, connection) => { if ((connection.DataEntry.Find(ConnectionType, SubType) == null)) { return false; } return (string.IsNullOrEmpty(connection.DataEntry.WalletMembership) == false); }));
        }

        /// <summary>
        /// A new array is built on every read of the property, so callers cannot alter a shared
        /// instance.
        /// </summary>
        public override string[] Keywords { get { return new[] {"License", "Security", "Membership", "Privilege", "Pass"}; } }

        public override string ExportToHtml(Connection connection, HtmlExportParameters parameters)
        {
            // A null parameters object yields an empty string rather than partial HTML. This check
            // matters because GetProtectedBlock below needs the parameters. The connection itself
            // is not checked.
            if (parameters == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();

            // This start call and the WriteItemContentEnd call below must stay paired around the
            // label rows, with sb passed to both.
            Kernel.HtmlExportService.WriteItemContentStart(HtmlStyleName, null, true, sb, false);

            Kernel.HtmlExportService.WriteLabelRow("DriverLicense", UIResources.lblDriverLicense, connection.DataEntry.WalletDriverLicense, sb, true);
            // Only the social security number goes through GetProtectedBlock with the export
            // parameters. The license and membership values are written exactly as stored.
            Kernel.HtmlExportService.WriteLabelRow("SocialSecurityNumber", UIResources.lblSocialSecurityNumber, Kernel.HtmlExportService.GetProtectedBlock(connection.DataEntry.WalletSocialSecurityNumber, parameters), sb, false);
            Kernel.HtmlExportService.WriteLabelRow("Membership", UIResources.lblMembership, connection.DataEntry.WalletMembership, sb, false);

            Kernel.HtmlExportService.WriteItemContentEnd(true, sb);

            return sb.ToString();
        }

        public override string ExportToXml(Connection connection)
        {
            var sb = new StringBuilder();
            sb.AppendLine("<Data>");

            // Exactly one node is written between the Data tags. For example, a Membership entry
            // produces the Data start tag, a Membership node holding WalletMembership, and then
            // the end tag. Any other wallet type throws ArgumentOutOfRangeException before the
            // closing tag is added.
            switch (connection.DataEntry.WalletType)
            {
                case DataEntryWalletType.DriverLicense:
                    sb.AppendLine(Kernel.ImportExportService.GetXmlNode("DriverLicense", connection.DataEntry.WalletDriverLicense));
                    break;
                case DataEntryWalletType.SocialSecurityNumber:
                    sb.AppendLine(Kernel.ImportExportService.GetXmlNode("SocialSecurityNumber", connection.DataEntry.WalletSocialSecurityNumber));
                    break;
                case DataEntryWalletType.Membership:
                    sb.AppendLine(Kernel.ImportExportService.GetXmlNode("Membership", connection.DataEntry.WalletMembership));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            sb.AppendLine("</Data>");
            return sb.ToString();
        }

        public override string[] GetCsvColumnns(Connection connection)
        {
            // This switch must stay in step with the one in GetCsvValues. Both return a
            // one-element array for the same wallet type, so each column name lines up with its
            // value.
            switch (connection.DataEntry.WalletType)
            {
                case DataEntryWalletType.DriverLicense:
                    return new[]
                           {
                               "DriverLicense"
                           };
                case DataEntryWalletType.SocialSecurityNumber:
                    return new[]
                           {
                               "SocialSecurityNumber"
                           };
                case DataEntryWalletType.Membership:
                    return new[]
                           {
                               "Membership"
                           };
                // For an unknown wallet type this returns a single empty column name instead of
                // throwing. That keeps the array length at one, matching the empty value that
                // GetCsvValues returns for the same case.
                default:
                    return new[]
                           {
                               string.Empty
                           };
            }
        }

        public override string[] GetCsvValues(Connection connection)
        {
            var data = connection.DataEntry;

            // Each case returns the field whose name GetCsvColumnns gives for the same wallet
            // type. A null field value is passed through unchanged inside the array.
            switch (connection.DataEntry.WalletType)
            {
                case DataEntryWalletType.DriverLicense:
                    return new[] { data.WalletDriverLicense };
                case DataEntryWalletType.SocialSecurityNumber:
                    return new[] { data.WalletSocialSecurityNumber };
                case DataEntryWalletType.Membership:
                    return new[] { data.WalletMembership };
                default:
                    return new[] { string.Empty };
            }
        }
    }
}
