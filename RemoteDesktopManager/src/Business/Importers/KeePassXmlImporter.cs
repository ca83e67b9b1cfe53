/*
 * Reads a KeePass XML export, strips its History nodes, deserializes the text into a KeePassFile
 * and walks each root's group tree, turning every entry into a Connection whose kind is picked by
 * the transfer type. Import resets two static lists. When attachments are requested, it first
 * decodes every meta binary into an indexed list, and AddAttachments later resolves each entry's
 * binary references against that list into AttachmentItem objects. Callers then collect those
 * items with GetAttachmentItems, which by default empties both lists. Because the lists are
 * static, every import shares them until they are replaced or cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers.KeePass;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using CompressionUtils = Daldevel.Utils.CompressionUtils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public static class KeePassXmlImporter
    {
        /// <summary>
        /// Attachment items built during the latest import. AddAttachments fills this list and
        /// GetAttachmentItems hands it out.
        /// </summary>
        private static List<AttachmentItem> attachmentItems = new List<AttachmentItem>();
        /// <summary>
        /// Decompressed meta binaries in document order. An entry's binary Ref is used as an index
        /// into this list.
        /// </summary>
        private static List<byte[]> attachments = new List<byte[]>();

        /// <summary>
        /// Returns a snapshot array of the items. With clear true (the default), both static lists
        /// are emptied, so a second call returns an empty array. With false, the items stay for a
        /// later call.
        /// </summary>
        public static AttachmentItem[] GetAttachmentItems(bool clear = true)
        {
            var attachs = attachmentItems.ToArray();
            if (clear)
            {
                attachmentItems.Clear();
                attachments.Clear();
            }

            return attachs;
        }

        public static Connection[] Import(string fileName, XmlTransferType xmlTransferType, SyncField[] fieldsToSynchronize, bool importAttachments = false, bool ignoreCurrentGroup = false)
        {
            // A missing file shows an error and returns an empty array, while a failure inside the
            // try below returns null, so callers must handle both results.
            if (!File.Exists(fileName))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindTheKeePassDatabase);
                return Array.Empty<Connection>();
            }

            try
            {
                string xmlContent = FileUtils.ReadAllText(fileName);
                // History nodes are removed from the raw XML text before it reaches the
                // serializer, so they are not part of the loaded KeePassFile.
                xmlContent = XmlUtils.RemoveNodes(xmlContent, "History");

                KeePassFile keePassFile = SerializationManager.LoadObjectFromString<KeePassFile>(xmlContent, true);

                List<Connection> connections = new List<Connection>();
                // New lists replace the statics here, dropping anything left over from an earlier
                // import that was never cleared.
                attachments = new List<byte[]>();
                attachmentItems = new List<AttachmentItem>();

                // The binaries are loaded in a separate pass before any group is processed,
                // because AddAttachments looks them up by index while the entries are converted.
                if (importAttachments)
                {
                    foreach (var item in keePassFile.Items)
                    {
                        var fileMeta = item as KeePassFileMeta;
                        if (fileMeta == null) continue;

                        foreach (var b in fileMeta.Binaries)
                        {
                            // Each binary is base64-decoded and then GZip-decompressed. Its
                            // position in the list becomes the index that entry Refs point at.
                            if(b.Binary != null)
                                attachments.Add( CompressionUtils.Decompress(Convert.FromBase64String(b.Binary), CompressionUtilsMode.DotNetGZipStream));
                        }
                    }
                }

                foreach (var item in keePassFile.Items)
                {
                    var root = item as KeePassFileRoot;

                    if (root == null)
                        continue;
                    // Root groups start with an empty parent path, so ConcatGroup yields just the
                    // group's own name, for example "Root".
                    String rootGroupName = String.Empty;

                    foreach (Group group in root.Group)
                    {
                        if (group == null) continue;

                        ProcessGroup(xmlTransferType, group, rootGroupName, connections, fieldsToSynchronize, importAttachments, ignoreCurrentGroup);
                    }
                }

                return connections.ToArray();
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return null;
            }
        }

        /// <summary>
        /// Links the entry's referenced binaries to the connection. Each Ref is converted with
        /// RoyalTSV3Importer.ToInt and used only when it is below the attachment count. With 3
        /// attachments, a Ref of "2" is taken and a Ref of "3" is skipped. The key serves as the
        /// Filename, and its file-name part serves as the Title.
        /// </summary>
        private static void AddAttachments(Connection connection, GroupEntry groupEntry)
        {
            if (groupEntry.Binaries == null) return;

            foreach (var a in groupEntry.Binaries)
            {
                if (attachments.Count > RoyalTSV3Importer.ToInt(a.Value.Ref))
                {
                    var attachmentItem = new AttachmentItem
                    {
                        ConnectionID = connection.ID,
                        Filename = a.Key,
                        Title = Path.GetFileName(a.Key),
                        AttachmentData = attachments[RoyalTSV3Importer.ToInt(a.Value.Ref)],
                        DisplayMode = ConnectionDisplayMode.External,
                    };

                    // The document type is looked up from the attachment's key. When it is found,
                    // its type and subtype are copied, and the display mode switches to Embedded
                    // if the type supports it. Otherwise the item keeps External.
                    var dtd = DocumentTypeManager.Find(a.Key);

                    if (dtd != null)
                    {
                        attachmentItem.Document.DocumentType = dtd.ConnectionType;

                        attachmentItem.Document.ConnectionSubType = dtd.SubType;

                        if (dtd.SupportEmbedded)
                        {
                            attachmentItem.DisplayMode = ConnectionDisplayMode.Embedded;
                        }
                    }
                    
                    attachmentItems.Add(attachmentItem);
                }
            }
        }

        /// <summary>
        /// Builds a backslash-separated group path. For example, ("Root", "Servers") gives
        /// "Root\Servers", and a null or empty parent gives just the name.
        /// </summary>
        private static string ConcatGroup(string parentGroup, string name)
        {
            if (string.IsNullOrEmpty(parentGroup))
            {
                return name;
            }
            else
            {
                return parentGroup + "\\" + name;
            }
        }

        /// <summary>
        /// Creates a DataEntry connection typed as Account. Each entry string is matched on its
        /// lowercased key, and a value is copied only when fieldsToSynchronize holds an enabled
        /// SyncField of the matching kind; null items in that array are passed over by the ?.
        /// check. Unknown keys are ignored, and a repeated key overwrites the earlier value.
        /// </summary>
        private static Connection ConvertToAccountDataEntry(GroupEntry groupEntry, string groupName, SyncField[] fieldsToSynchronize, bool ignoreCurrentGroup = false)
        {
            Connection newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry, false);
            newConnection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Account, string.Empty));

            foreach (GroupEntryString groupEntryString in groupEntry.String)
            {
                // Only the first value of a string is used. Having no values, or a null value,
                // gives an empty string.
                string value = groupEntryString.Value.Length > 0 ? groupEntryString.Value[0].Value : string.Empty;
                value ??= string.Empty;
                switch (groupEntryString.Key.ToLower())
                {
                    case "title":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Name && f.Enabled))
                        {
                            newConnection.Name = value;
                        }
                        break;
                    case "username":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Username && f.Enabled))
                        {
                            newConnection.DataEntry.UserName = value;
                        }
                        break;
                    case "password":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Password && f.Enabled))
                        {
                            newConnection.DataEntry.Password = value;
                        }
                        break;
                    case "notes":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Description && f.Enabled))
                        {
                            newConnection.Description = value;
                        }
                        break;
                    case "url":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Url && f.Enabled))
                        {
                            newConnection.DataEntry.Url = value;
                        }
                        break;
                }
            }
            newConnection.OpenEmbedded = true;
            // With ignoreCurrentGroup set, the KeePass path is used as is. Otherwise GetGroup
            // nests it under the main window's current group.
            newConnection.Group = ignoreCurrentGroup ? groupName : GetGroup(groupName);

            return newConnection;
        }

        /// <summary>
        /// Same key mapping as the account conversion, but it fills the credential's fields. Notes
        /// and URL are also merged into Description, and a URL is applied only when it is
        /// non-empty.
        /// </summary>
        private static Connection ConvertToCredential(GroupEntry groupEntry, string groupName, SyncField[] fieldsToSynchronize, bool ignoreCurrentGroup = false)
        {
            Connection newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.CredentialEntry, false);

            foreach (GroupEntryString groupEntryString in groupEntry.String)
            {
                string value = groupEntryString.Value.Length > 0 ? groupEntryString.Value[0].Value : string.Empty;
                value ??= string.Empty;
                switch (groupEntryString.Key.ToLower())
                {
                    case "title":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Name && f.Enabled))
                        {
                            newConnection.Name = value;
                        }
                        break;
                    case "username":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Username && f.Enabled))
                        {
                            newConnection.Credentials.UserName = value;
                        }
                        break;
                    case "password":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Password && f.Enabled))
                        {
                            newConnection.Credentials.Password = value;
                        }
                        break;
                    case "notes":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Description && f.Enabled))
                        {
                            // Notes are placed before any text already in Description. If URL "u"
                            // was processed first, Description is "u", and Notes "n" then makes it
                            // "n" + newline + "u". An empty Notes value leaves the existing
                            // Description unchanged.
                            newConnection.Description = string.IsNullOrEmpty(newConnection.Description) ? value : string.IsNullOrEmpty(value) ? newConnection.Description : value + Environment.NewLine + newConnection.Description;
                        }
                        break;
                    case "url":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Url && f.Enabled) && !string.IsNullOrEmpty(value))
                        {
                            newConnection.Url = value;
                            // The URL is appended after any existing Description. With Notes "n"
                            // processed first, the result is again "n" + newline + "u", so notes
                            // come first in either key order.
                            newConnection.Description = string.IsNullOrEmpty(newConnection.Description) ? value : newConnection.Description + Environment.NewLine + value;
                        }
                        break;
                }
            }
            newConnection.OpenEmbedded = true;
            newConnection.Group = ignoreCurrentGroup ? groupName : GetGroup(groupName);

            return newConnection;
        }

        /// <summary>
        /// Creates a web browser connection. The username and password go into its Web settings and
        /// the URL into WebBrowserUrl, each gated by the same enabled-field check.
        /// </summary>
        private static Connection ConvertToWebDataEntry(GroupEntry groupEntry, string groupName, SyncField[] fieldsToSynchronize, bool ignoreCurrentGroup = false)
        {
            Connection newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.WebBrowser, false);

            foreach (GroupEntryString groupEntryString in groupEntry.String)
            {
                string value = groupEntryString.Value.Length > 0 ? groupEntryString.Value[0].Value : string.Empty;
                value ??= string.Empty;
                switch (groupEntryString.Key.ToLower())
                {
                    case "title":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Name && f.Enabled))
                        {
                            newConnection.Name = value;
                        }
                        break;
                    case "username":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Username && f.Enabled))
                        {
                            newConnection.Web.UserName = value;
                        }
                        break;
                    case "password":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Password && f.Enabled))
                        {
                            newConnection.Web.Password = value;
                        }
                        break;
                    case "notes":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Description && f.Enabled))
                        {
                            newConnection.Description = value;
                        }
                        break;
                    case "url":
                        if (fieldsToSynchronize.Any(f => f?.Field == SyncFieldName.Url && f.Enabled))
                        {
                            newConnection.WebBrowserUrl = value;
                        }
                        break;
                }

            }
            newConnection.OpenEmbedded = true;
            newConnection.Group = ignoreCurrentGroup ? groupName : GetGroup(groupName);

            return newConnection;
        }

        /// <summary>
        /// Reads UIManager.FrmMain.CurrentGroup, so it needs the main window to exist. When that
        /// group is null or empty the path is returned unchanged; otherwise the two are joined with
        /// FileUtils.Combine.
        /// </summary>
        private static string GetGroup(string groupName)
        {
            if (string.IsNullOrEmpty(UIManager.FrmMain.CurrentGroup))
            {
                return groupName;
            }
            else
            {
                return FileUtils.Combine(UIManager.FrmMain.CurrentGroup, groupName);
            }
        }

        private static void ProcessEntry(XmlTransferType xmlTransferType, GroupEntry groupEntry, string parentGroup, List<Connection> connections, SyncField[] fieldsToSynchronize, bool importAttachments, bool ignoreCurrentGroup = false)
        {
            // Transfer types outside the three handled here produce null, and the entry is then
            // skipped without adding anything.
            Connection newConnection = xmlTransferType switch
            {
                XmlTransferType.DataEntry => ConvertToAccountDataEntry(groupEntry, parentGroup, fieldsToSynchronize, ignoreCurrentGroup),
                XmlTransferType.WebBrowser => ConvertToWebDataEntry(groupEntry, parentGroup, fieldsToSynchronize, ignoreCurrentGroup),
                XmlTransferType.CredentialSync => ConvertToCredential(groupEntry, parentGroup, fieldsToSynchronize, ignoreCurrentGroup),
                _ => null
            };
            if (newConnection == null)
            {
                return;
            }
            // Stores the KeePass entry UUID on the connection as its SynchronizedItemID.
            newConnection.SynchronizedItemID = groupEntry.UUID;
            
            // Attachments are linked only when the importAttachments flag matches the one that
            // made Import decode the binaries; otherwise the index list is empty.
            if (importAttachments)
            {
                AddAttachments(newConnection, groupEntry);
            }
                
            connections.Add(newConnection);
        }

        /// <summary>
        /// Extends the path with this group's name before recursing. Child groups are processed
        /// before this group's own entries. For a group A that holds child B and entry e1, where B
        /// holds e2, the connections come out as e2, then e1.
        /// </summary>
        private static void ProcessGroup(XmlTransferType xmlTransferType, Group groupItem, string parentGroup, List<Connection> connections, SyncField[] fieldsToSynchronize, bool importAttachments, bool ignoreCurrentGroup = false)
        {
            if (groupItem == null) return;

            parentGroup = ConcatGroup(parentGroup, groupItem.Name);

            if (groupItem.Group1 != null)
            {
                foreach (Group childGroupItem in groupItem.Group1)
                {
                    ProcessGroup(xmlTransferType, childGroupItem, parentGroup, connections, fieldsToSynchronize, importAttachments, ignoreCurrentGroup);
                }
            }

            if (groupItem.Entry != null)
            {
                foreach (GroupEntry entryItem in groupItem.Entry)
                {
                    ProcessEntry(xmlTransferType, entryItem, parentGroup, connections, fieldsToSynchronize, importAttachments, ignoreCurrentGroup);
                }
            }
        }
    }
}
