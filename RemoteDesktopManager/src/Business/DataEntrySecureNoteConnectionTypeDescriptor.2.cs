/*
 * Exports a secure note as an HTML overview row, an XML node and a single CSV value. The HTML path
 * resolves sensitive values only for unprotected notes and converts RTF to plain text according to
 * the note type. It then returns nothing, a password row or a plain note row. XML and CSV convert
 * the stored RTF to text without looking at the note type or the protection flag.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntrySecureNoteConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntrySecureNoteConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.DataEntryConnectionType_SecureNote,
                DataEntryConnectionType.SecureNote,
                SvgNames.SecureNote)
        {
            this.UniversalCategory = ConnectionUniversalCategory.SecureNote;
        }

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            string note = connection.DataEntry.SecureNoteRtf;

            // Only unprotected notes go through ResolveSensitive; a protected note keeps its
            // stored content.
            if (!connection.DataEntry.SecureNoteIsProtected)
            {
                note = ActionManager.ResolveSensitive(connection.DataEntry.SecureNoteRtf);
            }

            SecureNoteType noteType = connection.DataEntry.SecureNoteType;

            switch (noteType)
            {
                case SecureNoteType.RichEditControl:
                    note = RtfHelper.ToText(note);
                    break;
                // A multiline note may still hold RTF. Plain text is kept in other modes but
                // dropped in Terminal mode, which then yields no rows.
                case SecureNoteType.Multiline:
                    if(StringUtils.IsRtf(note))
                    {
                        note = RtfHelper.ToText(note);
                    }
                    else
                    {
                        note = parameters.Mode == HtmlExportMode.Terminal ? string.Empty : note;
                    }
                    break;
                default:
                    break;
            }

            // Notes that are empty or whitespace after conversion produce no overview rows.
            if (string.IsNullOrWhiteSpace(note))
            {
                return Array.Empty<OverviewRow>();
            }

            // A protected note becomes a password row that shows plain text only outside Terminal
            // mode when the role may view sensitive information. Its reveal button is disabled for
            // sub connections.
            if (connection.DataEntry.SecureNoteIsProtected)
            {
                return new[] { new OverviewRowPassword(Properties.UIResources.lblNote, note, parameters.Password,
                    parameters.Mode != HtmlExportMode.Terminal && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection), new[]
                    {
                        OverviewRow.CreateRevealItemButton(!isSubConnection, ProtocolHandlerExecuteAction.RevealItem)
                    } ) };

            }

            return new[] { new OverviewRow() { ClassName = "Note", Label = Properties.UIResources.lblNote, Value = note } };
        }

        public override string ExportToXml(Connection connection)
        {
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<SecureNote>");
            string text = RtfHelper.ToText(connection.DataEntry.SecureNoteRtf);

            xml.AppendLine(ExportXmlManager.GetXmlNode("Note", text));
            xml.AppendLine("</SecureNote>");
            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[] { "DataEntry.SecureNoteRtf" };
        }

        /// <summary>
        /// rowIndex is not used; the note always yields one value for the one CSV column.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            DataEntryConnection connData = connection.DataEntry;
            return new string[] { RtfHelper.ToText(connData.SecureNoteRtf) };
        }
    }
}
