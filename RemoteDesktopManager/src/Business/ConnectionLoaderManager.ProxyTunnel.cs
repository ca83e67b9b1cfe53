using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// The element names a ProxyTunnelConnectionMac is saved under (its properties), with the kind each is read as.
        /// </summary>
        private static readonly Dictionary<string, ConnectionLoaderPropertyType> c24cbc5fbb1de86b89a41d9bf282f3f8e = new Dictionary<string, ConnectionLoaderPropertyType>
        {
            { nameof(ProxyTunnelConnection.UsedAsProxyWithSSHShell), ConnectionLoaderPropertyType.Bool },
            { nameof(ProxyTunnelConnection.ProxyType), ConnectionLoaderPropertyType.Enum },
            { nameof(ProxyTunnelConnection.LocalPort), ConnectionLoaderPropertyType.Int },
            { nameof(ProxyTunnelConnection.Port), ConnectionLoaderPropertyType.Int },
            { nameof(ProxyTunnelConnection.ProxyPort), ConnectionLoaderPropertyType.Int },
            { nameof(ProxyTunnelConnection.Host), ConnectionLoaderPropertyType.String },
            { nameof(ProxyTunnelConnection.LocalHost), ConnectionLoaderPropertyType.String },
            { nameof(ProxyTunnelConnection.ProxyHost), ConnectionLoaderPropertyType.String },
            { nameof(ProxyTunnelConnection.SafePassword), ConnectionLoaderPropertyType.String },
            { nameof(ProxyTunnelConnection.Username), ConnectionLoaderPropertyType.String },
        };

        /// <summary>
        /// The proxy tunnel section's readers of each kind: each reads its element and sets the property of that name.
        /// </summary>
        private static class XmlHelper
        {
            public static void LoadBool(ProxyTunnelConnectionMac connection, XmlReader reader)
            {
                string name = reader.Name;
                bool value = ToBool(reader.ReadElementContentAsString());
                if (name == nameof(ProxyTunnelConnection.UsedAsProxyWithSSHShell))
                {
                    connection.UsedAsProxyWithSSHShell = value;
                }
            }

            public static void LoadEnum(ProxyTunnelConnectionMac connection, XmlReader reader)
            {
                string name = reader.Name;
                string value = reader.ReadElementContentAsString();
                if (name == nameof(ProxyTunnelConnection.ProxyType))
                {
                    connection.ProxyType = ToEnum<ProxyTunnelType>(value);
                }
            }

            public static void LoadInt(ProxyTunnelConnectionMac connection, XmlReader reader)
            {
                string name = reader.Name;
                int value = ToInt(reader.ReadElementContentAsString());
                switch (name)
                {
                    case nameof(ProxyTunnelConnection.LocalPort): connection.LocalPort = value; break;
                    case nameof(ProxyTunnelConnection.Port): connection.Port = value; break;
                    case nameof(ProxyTunnelConnection.ProxyPort): connection.ProxyPort = value; break;
                }
            }

            public static void LoadString(ProxyTunnelConnectionMac connection, XmlReader reader)
            {
                string name = reader.Name;
                string value = reader.ReadElementContentAsString();
                switch (name)
                {
                    case nameof(ProxyTunnelConnection.Host): connection.Host = value; break;
                    case nameof(ProxyTunnelConnection.LocalHost): connection.LocalHost = value; break;
                    case nameof(ProxyTunnelConnection.ProxyHost): connection.ProxyHost = value; break;
                    case nameof(ProxyTunnelConnection.SafePassword): connection.SafePassword = value; break;
                    case nameof(ProxyTunnelConnection.Username): connection.Username = value; break;
                }
            }
        }
    }
}
