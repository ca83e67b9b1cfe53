/*
 * Describes the secure note data entry type and renders its note for HTML overview, XML and CSV
 * export. The HTML path resolves sensitive values in unprotected notes, converts RTF to plain text
 * according to the note type and then emits either a masked password row or a plain note row. XML
 * and CSV convert the stored RTF to text directly and produce a single value.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntrySecureNoteConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntrySecureNoteConnectionTypeDescriptor() : base(BusinessResources.DataEntryConnectionType_SecureNote, DataEntryConnectionType.SecureNote, SvgNames.SecureNote)
        {
            // Marks this type as belonging to no universal category.
            UniversalCategory = ConnectionUniversalCategory.None;
        }

        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            if (parameters == null)
            {
                return System.Array.Empty<OverviewRow>();
            }
            var content = connection.DataEntry.SecureNoteRtf;

            // Only unprotected notes go through ResolveSensitive; protected content is passed on
            // as stored.
            if (!connection.DataEntry.SecureNoteIsProtected)
            {
                content = ActionManager.ResolveSensitive(connection.DataEntry.SecureNoteRtf);
            }

            // Rtf notes are always converted to text. RtfBase64 notes are converted only when the
            // content is RTF; otherwise they are blanked in Export mode and kept as is in other
            // modes. Other note types are left untouched.
            switch (connection.DataEntry.SecureNoteType)
            {
                case SecureNoteType.Rtf:
                    content = RtfHelper.ToText(content);
                    break;
                case SecureNoteType.RtfBase64:
                    if (StringUtils.IsRtf(content))
                    {
                        content = RtfHelper.ToText(content);
                    }
                    else
                    {
                        content = parameters.Mode == HtmlExportMode.Export ? String.Empty : content;
                    }
                    break;
            }

            // An empty or whitespace result, including a note blanked above, produces no rows.
            if (String.IsNullOrWhiteSpace(content))
            {
                return System.Array.Empty<OverviewRow>();
            }

            if (connection.DataEntry.SecureNoteIsProtected)
            {
                // The protected note appears in clear only outside Export mode and when the role
                // may view sensitive information; its reveal button is enabled unless the entry is
                // a sub-connection.
                return new OverviewRow[]
                {
                    new OverviewRowPassword(UIResources.lblNote, content, parameters.Password, parameters.Mode != HtmlExportMode.Export && EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewSensitiveInformation(connection),  new ActionButton[]{ OverviewRow.CreateRevealItemButton(!isSubConnection, ProtocolHandlerExecuteAction.ExecuteAction15) })
                };
            }
            else
            {
                return new OverviewRow[]
                {
                    new OverviewRow()
                    {
                        ClassName = "Note",
                        Label = UIResources.lblNote,
                        Value = content
                    }
                };
            }
        }

        public override string ExportToXml(Connection connection)
        {
            var xml = new StringBuilder();
            xml.AppendLine("<SecureNote>");
            var content = RtfHelper.ToText(connection.DataEntry.SecureNoteRtf);

            xml.AppendLine(ExportXmlManager.GetXmlNode("Note", content));
            xml.AppendLine("</SecureNote>");

            return xml.ToString();
        }

        public override string[] GetCsvColumns(Connection connection)
        {
            return new string[]{
               "DataEntry.SecureNoteRtf",
            };
        }

        /// <summary>
        /// Returns one value matching the single CSV column; rowIndex is not used, so every index
        /// returns the same note.
        /// </summary>
        public override string[] GetCsvValues(Connection connection, int rowIndex)
        {
            var entry = connection.DataEntry;

            return new string[]
            {
                RtfHelper.ToText(entry.SecureNoteRtf)
            };
        }
    }
}
