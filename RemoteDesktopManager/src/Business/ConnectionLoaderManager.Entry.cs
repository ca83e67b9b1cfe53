using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The loader's entry points for an entry's XML text (SerializationManager hands it Connection and Connection[]).</summary>
    public static partial class ConnectionLoaderManager
    {
        /// <summary>The entry the XML holds; null for no text.</summary>
        public static Connection LoadConnection(string xml) => LoadKinds(xml, Load<Connection>(xml), 0);

        /// <summary>The entries the XML holds (ArrayOfConnection); null for no text.</summary>
        public static Connection[] LoadConnections(string xml) => LoadKinds(xml, Load<Connection[]>(xml), 1);

        // Read by the XmlSerializer through LoadObjectFromBytes, which doesn't hand the text back to this loader.
        private static T Load<T>(string xml) where T : class =>
            string.IsNullOrEmpty(xml) ? null : (T)SerializationManager.LoadObjectFromBytes(Encoding.UTF8.GetBytes(xml), typeof(T));

        // The kinds' readers by the element an entry keeps the kind's settings under.
        private static readonly Dictionary<string, Action<XmlReader, Connection>> connectionKindReaders = new Dictionary<string, Action<XmlReader, Connection>>
        {
            { nameof(Connection.Ftp), (reader, connection) => _readFtpConnection(reader, connection.Ftp, nameof(Connection.Ftp)) },
            { nameof(Connection.GoogleCloud), (reader, connection) => _readGoogleCloudConnection(reader, connection.GoogleCloud, nameof(Connection.GoogleCloud)) },
            { nameof(Connection.HpRGS), (reader, connection) => HpRGSConnectionLoader(reader, connection.HpRGS, nameof(Connection.HpRGS)) },
            { nameof(Connection.HyperV), (reader, connection) => HyperVConnectionLoader(reader, connection.HyperV, nameof(Connection.HyperV)) },
            { nameof(Connection.Jump), (reader, connection) => _LoadJumpConnection(reader, connection.Jump, nameof(Connection.Jump)) },
            { nameof(Connection.JumpDesktop), (reader, connection) => _LoadJumpDesktopConnection(reader, connection.JumpDesktop, nameof(Connection.JumpDesktop)) },
            { nameof(Connection.PowerShell), (reader, connection) => LoadPowerShell(reader, connection.PowerShell, nameof(Connection.PowerShell)) },
            { nameof(Connection.ProxyServer), (reader, connection) => LoadProxyServer(reader, connection.ProxyServer, nameof(Connection.ProxyServer)) },
            { nameof(Connection.WindowsAdminCenter), (reader, connection) => LoadWindowsAdminCenterConnection(reader, connection.WindowsAdminCenter, nameof(Connection.WindowsAdminCenter)) },
        };

        // Each Connection element of the text (at the depth the entry point reads them) is read again by _LoadConnection
        // into the entry the serializer made of it, in order.
        private static T LoadKinds<T>(string xml, T loaded, int depth) where T : class
        {
            var connections = loaded as Connection[] ?? (loaded is Connection single ? new[] { single } : null);
            if (connections == null)
            {
                return loaded;
            }

            int index = 0;
            using (var xmlReader = XmlReader.Create(new StringReader(xml)))
            {
                while (index < connections.Length && xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Depth == depth && xmlReader.Name == "Connection")
                    {
                        _LoadConnection(xmlReader, connections[index++]);
                    }
                }
            }

            return loaded;
        }

        /// <summary>
        /// Hands each child of the entry's element that names a kind with a reader to that reader, up to the end tag named
        /// endElement; other children are passed over.
        /// </summary>
        private static void _LoadConnection(XmlReader xmlReader, Connection connection, string endElement = "Connection")
        {
            if (xmlReader.IsEmptyElement)
            {
                return;
            }

            int depth = xmlReader.Depth;
            bool reading = xmlReader.Read();
            while (reading && !(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Depth == depth && xmlReader.Name == endElement))
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Depth == depth + 1 && connectionKindReaders.TryGetValue(xmlReader.Name, out var read))
                {
                    read(xmlReader, connection);
                    reading = xmlReader.Read();
                }
                else if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    xmlReader.Skip();
                    reading = !xmlReader.EOF;
                }
                else
                {
                    reading = xmlReader.Read();
                }
            }
        }
    }
}
