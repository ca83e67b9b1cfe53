/*
 * Decides whether an RDP connection opens embedded and then asks the factory for that connector.
 * The checks run in order and later ones override earlier ones, so the final rule beats every
 * reason to embed.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business
{

    public class RDPConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection,
            OpenConnectionMode openConnectionMode)
        {
            bool embed = false;

            // A named RDP file or data file marks the connection as file-based, and that disables
            // embedding below.
            var isRDPFile = !String.IsNullOrEmpty(connection.RDPFileName) || !String.IsNullOrEmpty(connection.DataFileName);

            if (connection.RDP.RDPType == RDPType.MicrosoftRemoteDesktopApp)
            {
                embed = true;
            }
            if (openConnectionMode == OpenConnectionMode.EmbeddedTab && !isRDPFile)
            {
                embed = true;
            }
            if (connection.OpenEmbedded)
            {
                embed = true;
            }
            // For example, OpenEmbedded true with an RDP file set still ends with embedding off
            // here.
            if (openConnectionMode == OpenConnectionMode.ExternalApplication || isRDPFile)
            {
                embed = false;
            }

            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, embed);
        }
    }
}
