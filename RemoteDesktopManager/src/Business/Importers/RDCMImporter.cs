using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Reads a remote desktop manager file (.rdg, version 2.7) and makes one entry per server, through
    /// RDCMV27Importer, with the parents from the file down to the server's group.
    /// </summary>
    public static class RDCMImporter
    {
        public static Connection[] Import(ConnectionEngine engine, string fileName)
        {
            return Import(fileName);
        }

        public static Connection[] Import(string fileName)
        {
            if (!File.Exists(fileName))
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheFileX, fileName), false);
                return Array.Empty<Connection>();
            }

            RemoteDesktopConnectionManager.RDCManFile file;
            using (var reader = XmlReader.Create(fileName))
            {
                // The file's content is the "file" element under the RDCMan root.
                if (!reader.ReadToFollowing("file"))
                {
                    return Array.Empty<Connection>();
                }

                var serializer = new XmlSerializer(typeof(RemoteDesktopConnectionManager.RDCManFile), new XmlRootAttribute("file"));
                file = (RemoteDesktopConnectionManager.RDCManFile)serializer.Deserialize(reader.ReadSubtree());
            }

            var result = new List<Connection>();
            var parents = new List<object> { file };
            foreach (var server in file.server ?? Array.Empty<RemoteDesktopConnectionManager.groupServer>())
            {
                RDCMV27Importer.CreateConnection(server, parents, result);
            }

            foreach (var group in file.group ?? Array.Empty<RemoteDesktopConnectionManager.group>())
            {
                ImportGroup(group, parents, result);
            }

            return result.ToArray();
        }

        private static void ImportGroup(RemoteDesktopConnectionManager.group group, List<object> parents, List<Connection> result)
        {
            var groupParents = new List<object>(parents) { group };
            foreach (var server in group.server ?? Array.Empty<RemoteDesktopConnectionManager.groupServer>())
            {
                RDCMV27Importer.CreateConnection(server, groupParents, result);
            }

            foreach (var subGroup in group.subGroup ?? Array.Empty<RemoteDesktopConnectionManager.group>())
            {
                ImportGroup(subGroup, groupParents, result);
            }
        }
    }
}
