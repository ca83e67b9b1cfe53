/*
 * Turns a KeePass XML export into Connection objects, either Web or Credential ones, and can also
 * turn the file's embedded binaries into AttachmentItem records. Import reads the file and hands
 * the text to ImportContent. ImportContent strips History nodes, deserializes the XML, decodes the
 * Meta binaries into a list, then walks every root group with ProcessGroup. ProcessGroup recurses
 * depth-first, building a backslash path, and calls ProcessEntry for each entry, which picks a
 * converter and links attachments. The two attachment lists are instance state: each ImportContent
 * call resets them, and GetAttachmentItems reads them afterwards, so it must be called after the
 * import and before the next one.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public class KeePassXmlImporter
    {
        /// <summary>
        /// Supplies everything outside the parser: user error messages, silent logging, connection
        /// creation, the base import group and document-type lookup by file name.
        /// </summary>
        private readonly IKeePassXmlImporterExecutionContext context;

        /// <summary>
        /// Filled by AddAttachments during ImportContent and handed out by GetAttachmentItems.
        /// </summary>
        private List<AttachmentItem> attachmentItems = new();
        /// <summary>
        /// Decompressed payloads of the Meta binaries, in the order they were decoded; an entry's
        /// binary Ref value is used as an index into this list.
        /// </summary>
        private List<byte[]> attachments = new();

        public KeePassXmlImporter(IKeePassXmlImporterExecutionContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Copies the items to an array before clearing, so the caller keeps the result. With the
        /// default clear, both lists are emptied and a second call returns an empty array.
        /// </summary>
        public AttachmentItem[] GetAttachmentItems(bool clear = true)
        {
            var attachments = attachmentItems.ToArray();

            if (clear)
            {
                attachmentItems.Clear();
                this.attachments.Clear();
            }

            return attachments;
        }

        public Connection[] Import(string fileName, XmlTransferType xmlTransferType,
            Entities.SyncField[] fieldsToSynchronize, bool importAttachments = false)
        {
            // A missing file is the only failure shown to the user; read or parse failures below
            // are only logged, and both cases return an empty array.
            if (!File.Exists(fileName))
            {
                context.ShowErrorMessage(MsgResources.UnableToFindTheKeePassDatabase);
                return [];
            }

            try
            {
                var xml = FileUtils.ReadAllText(fileName);

                return ImportContent(xml, xmlTransferType, fieldsToSynchronize, importAttachments);
            }
            catch (Exception ex)
            {
                context.LogSilentError(ex);
                return [];
            }
        }

        public Connection[] ImportContent(string xml, XmlTransferType xmlTransferType,
            Entities.SyncField[] fieldsToSynchronize, bool importAttachments)
        {
            try
            {
                // History holds earlier versions of KeePass entries; removing it keeps old
                // versions from being imported as extra connections. A null result is turned into
                // an empty string before deserializing.
                xml = XmlUtils.RemoveNodes(xml, "History") ?? string.Empty;

                var xmlFile = SerializationManager.LoadObjectFromStringNotNull<KeePassFile>(xml);

                var connections = new List<Connection>();

                // New lists replace the old ones on every call, so state from a previous import
                // never mixes into this one.
                attachments = [];
                attachmentItems = [];

                // Binaries are decoded in a full pass over all items before any entry is
                // processed, so every Ref index already exists when entries are converted,
                // whatever the order of Meta and Root in the XML.
                if (importAttachments)
                {
                    foreach (var item in xmlFile.Items!)
                    {
                        if (item is KeePassFileMeta fileMeta && fileMeta.Binaries != null)
                        {
                            foreach (var binary in fileMeta.Binaries)
                            {
                                if (binary.Binary != null)
                                {
                                    // Each payload is base64 text wrapping GZip data; it is
                                    // decoded and then decompressed.
                                    attachments.Add(CompressionUtils.Decompress(Convert.FromBase64String(binary.Binary),
                                        CompressionUtilsMode.DotNetGZipStream));
                                }
                            }
                        }
                    }
                }

                foreach (var item in xmlFile.Items!)
                {
                    if (item is KeePassFileRoot root)
                    {
                        // Top-level groups start from an empty parent, so their path is just their
                        // own name.
                        var parentGroup = string.Empty;

                        foreach (var group in root.Group)
                        {
                            if (group != null)
                            {
                                ProcessGroup(xmlTransferType, group, parentGroup, connections,
                                   fieldsToSynchronize, importAttachments);
                            }
                        }
                    }
                }

                return connections.ToArray();
            }
            catch (Exception ex)
            {
                context.LogSilentError(ex);
                return [];
            }
        }

        /// <summary>
        /// Each entry binary's Ref is parsed to an int and used as a position in attachments. For
        /// example, Ref "2" with three decoded binaries picks attachments[2]; with only two, the
        /// binary is skipped and no item is added.
        /// </summary>
        private void AddAttachments(Connection connection, GroupEntry groupEntry)
        {
            if (groupEntry.Binaries == null)
            {
                return;
            }

            foreach (var binary in groupEntry.Binaries)
            {
                var index = StringUtils.ToInt(binary.Value.Ref);

                if (attachments.Count > index)
                {
                    // Filename keeps the full key while Title keeps only its file-name part;
                    // Dialog is the display mode unless the document lookup below says otherwise.
                    var attachmentItem = new AttachmentItem
                    {
                        ConnectionID = connection.ID,
                        Filename = binary.Key,
                        Title = Path.GetFileName(binary.Key),
                        AttachmentData = attachments[index],
                        DisplayMode = ConnectionDisplayMode.Dialog,
                    };

                    // When the context recognizes the file name, the item gets that document type
                    // and subtype, and a type embedded as markdown switches the display mode to
                    // EmbeddedMarkdown.
                    var documentInfo = context.GetDocumentConnectionTypeBasedOnFilename(binary.Key);

                    if (documentInfo != null)
                    {
                        attachmentItem.Document.DocumentType = documentInfo.Value.documentConnectionType;
                        attachmentItem.Document.ConnectionSubType = documentInfo.Value.connectionSubType;

                        if (documentInfo.Value.isEmbeddedAsMarkdown)
                        {
                            attachmentItem.DisplayMode = ConnectionDisplayMode.EmbeddedMarkdown;
                        }
                    }

                    attachmentItems.Add(attachmentItem);
                }
            }
        }

        /// <summary>
        /// Example: ("", "Root") gives "Root", and ("Root", "Email") gives "Root\Email".
        /// </summary>
        private string ConcatGroup(string parentGroup, string name)
        {
            if (string.IsNullOrEmpty(parentGroup))
            {
                return name;
            }

            return parentGroup + "\\" + name;
        }

        /// <summary>
        /// Returns null when the context cannot create a Credential connection. Otherwise it walks
        /// the entry's String elements and writes each known field only when the matching sync
        /// field is present and enabled.
        /// </summary>
        private Connection? ConvertToCredential(GroupEntry groupEntry, string groupName,
            Entities.SyncField[] fieldsToSynchronize)
        {
            var connection = context.CreateConnectionInstance(ConnectionType.Credential);

            if (connection is null)
            {
                return null;
            }

            foreach (var groupEntryString in groupEntry.String)
            {
                // Only the first Value of a String element is read; a missing or null value
                // becomes an empty string.
                var value = groupEntryString.Value.Length != 0 ? groupEntryString.Value[0].Value : string.Empty;

                if (value == null)
                {
                    value = string.Empty;
                }

                // This check sits outside the switch and matches by case-insensitive containment,
                // so any key containing the text sets the OTP key. Spaces are removed, so "ABCD
                // EFGH" becomes "ABCDEFGH".
                if (groupEntryString.Key.Contains("timeotp-secret", StringComparison.OrdinalIgnoreCase))
                {
                    if (fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.SecurityCode && f.Enabled))
                    {
                        connection.Credentials.OTPKey = value.Replace(" ", string.Empty);
                    }

                }

                // The other keys are matched exactly after lowercasing, so "Title" and "TITLE"
                // both reach the title case.
                switch (groupEntryString.Key.ToLower())
                {
                    case "timeotp-period":
                        if (fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.SecurityCode && f.Enabled))
                        {
                            try
                            {
                                // Non-numeric text, an empty string included, makes
                                // Convert.ToInt32 throw. The error is logged, the time step is
                                // left unchanged and the loop goes on.
                                connection.Credentials.OTPTimeStep = Convert.ToInt32(value);
                            }
                            catch (Exception ex)
                            {
                                context.LogSilentError(ex);
                            }
                        }

                        break;

                    case "timeotp-algorithm":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.SecurityCode && f.Enabled))
                        {
                            // Inside a switch, continue moves on to the next String element of the
                            // foreach. Nothing follows the switch, so it has the same effect as
                            // break.
                            continue;
                        }

                        // SHA1 is the default. The checks are case-sensitive containment, so
                        // "HMAC-SHA-256" gives SHA256 and an unrecognized value keeps SHA1.
                        var algorithm = OTPHashAlgorithm.SHA1;

                        if (value.Contains("SHA-512"))
                        {
                            algorithm = OTPHashAlgorithm.SHA512;
                        }
                        else if (value.Contains("SHA-256"))
                        {
                            algorithm = OTPHashAlgorithm.SHA256;
                        }

                        connection.Credentials.OTPHashAlgorithm = algorithm;

                        break;

                    case "title":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Name && f.Enabled))
                        {
                            continue;
                        }

                        connection.Name = value;
                        break;

                    case "username":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Username && f.Enabled))
                        {
                            continue;
                        }

                        connection.Credentials.UserName = value;
                        break;

                    case "password":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Password && f.Enabled))
                        {
                            continue;
                        }

                        connection.Credentials.Password = value;
                        break;

                    case "notes":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Description && f.Enabled))
                        {
                            continue;
                        }

                        connection.Description = value;
                        break;

                    case "url":
                        // An empty URL is ignored. A non-empty one is also appended to the
                        // description after a newline. The result depends on the order of the
                        // strings: Notes read first gives "notes" + newline + "url", while Notes
                        // read later replaces the whole description.
                        if (fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.URL && f.Enabled) &&
                            !string.IsNullOrEmpty(value))
                        {
                            connection.Url = value;
                            connection.Description = string.IsNullOrEmpty(connection.Description)
                                ? value
                                : connection.Description + Environment.NewLine + value;
                        }

                        break;
                }
            }

            // These are set after all strings are read, whatever fields were synchronized. The
            // group path is then prefixed with the base import group.
            connection.OpenEmbedded = true;
            connection.Group = GetGroup(groupName);

            return connection;
        }

        /// <summary>
        /// Same pattern as ConvertToCredential but for Web connections: the username and password
        /// go to the Web settings, there is no OTP handling, and the URL is stored even when empty.
        /// </summary>
        private Connection? ConvertToWebsite(GroupEntry groupEntry, string groupName,
            Entities.SyncField[] fieldsToSynchronize)
        {
            var connection = context.CreateConnectionInstance(ConnectionType.Web);

            if (connection is null)
            {
                return null;
            }

            foreach (var groupEntryString in groupEntry.String)
            {
                var value = groupEntryString.Value.Length != 0 ? groupEntryString.Value[0].Value : string.Empty;

                if (value == null)
                {
                    value = string.Empty;
                }

                switch (groupEntryString.Key.ToLower())
                {
                    case "title":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Name && f.Enabled))
                        {
                            continue;
                        }

                        connection.Name = value;
                        break;

                    case "username":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Username && f.Enabled))
                        {
                            continue;
                        }

                        connection.Web.UserName = value;
                        break;

                    case "password":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Password && f.Enabled))
                        {
                            continue;
                        }

                        connection.Web.Password = value;
                        break;

                    case "notes":
                        if (!fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.Description && f.Enabled))
                        {
                            continue;
                        }

                        connection.Description = value;
                        break;

                    case "url":
                        if (fieldsToSynchronize.Any(f => f is not null && f.Field == SyncFieldName.URL && f.Enabled))
                        {
                            connection.WebBrowserUrl = value;
                        }

                        break;
                }
            }

            connection.OpenEmbedded = true;
            connection.Group = GetGroup(groupName);

            return connection;
        }

        private string GetGroup(string groupName)
        {
            // Example: an empty base group returns "Root\Email" unchanged; otherwise the base and
            // the entry path are joined with FileUtils.Combine.
            var importGroup = context.GetBaseGroup();

            if (string.IsNullOrEmpty(importGroup))
            {
                return groupName;
            }

            return FileUtils.Combine(importGroup, groupName);
        }

        private void ProcessEntry(XmlTransferType xmlTransferType, GroupEntry groupEntry, string parentGroup,
            List<Connection> connections, Entities.SyncField[] fieldsToSynchronize,
            bool importAttachments)
        {
            // A transfer type other than Website or Credential yields null, so the entry is
            // dropped silently.
            var connection = xmlTransferType switch
            {
                XmlTransferType.Website => ConvertToWebsite(groupEntry, parentGroup, fieldsToSynchronize),
                XmlTransferType.Credential => ConvertToCredential(groupEntry, parentGroup, fieldsToSynchronize),
                _ => default,
            };

            if (connection == null)
            {
                return;
            }

            // The KeePass UUID is kept so the connection can be matched to its source entry.
            connection.SynchronizedItemID = groupEntry.UUID;

            if (importAttachments)
            {
                // Needs the attachments list that ImportContent already filled in the same call.
                AddAttachments(connection, groupEntry);
            }

            connections.Add(connection);
        }

        private void ProcessGroup(XmlTransferType xmlTransferType, Group groupItem, string parentGroup,
            List<Connection> connections, Entities.SyncField[] fieldsToSynchronize, bool importAttachments)
        {
            if (groupItem == null)
            {
                return;
            }

            // The path built here is passed both to the child groups and to this group's own
            // entries.
            var currentParentGroup = ConcatGroup(parentGroup, groupItem.Name);

            // Subgroups are processed before this group's own entries, so deeper entries come
            // earlier in the returned array. For example, the entries of "Root\Email" are added
            // before the entries of "Root".
            if (groupItem.Group1 != null)
            {
                foreach (var group in groupItem.Group1)
                {
                    ProcessGroup(xmlTransferType, group, currentParentGroup, connections, fieldsToSynchronize,
                        importAttachments);
                }
            }

            if (groupItem.Entry != null)
            {
                foreach (var entryItem in groupItem.Entry)
                {
                    ProcessEntry(xmlTransferType, entryItem, currentParentGroup, connections, fieldsToSynchronize,
                        importAttachments);
                }
            }
        }
    }
}
