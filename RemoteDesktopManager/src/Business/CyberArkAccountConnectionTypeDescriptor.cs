/*
 * Describes the CyberArk account entry type: listed under Others, with overrides, credentials,
 * repositories, embedded and external modes all turned off. Before connecting, the entry is handed
 * to CyberArkDashboardManager together with the current data source.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkAccountConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CyberArkAccountConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_CyberArkAccount, ConnectionType.CyberArkAccount, SvgNames.CyberArkAccount)
        {
            this.ConnectionCategory = ConnectionCategory.Others;
            this.SupportConnectionOverrides = false;
            this.SupportCredentialRepository = false;
            this.SupportCredentials = false;
            this.SupportEmbedded = false;
            this.SupportExternal = false;
            this.SupportHostRepository = false;
        }

        /// <summary>
        /// No image palette is offered for this type.
        /// </summary>
        public override ImagePaletteType ImagePaletteType => ImagePaletteType.None;

        public override string GetHostUserName(Connection connection)
        {
            return connection?.Name;
        }

        public override Connection TransformBeforeConnect(Connection connection)
        {
            // Connecting works only from a CyberArk data source; with any other active source no
            // connection is produced and null is returned.
            if (ConnectionManager.DataSource is not CyberArkConnectionDataSource cyberArkConnectionDataSource)
            {
                return null;
            }

            return CyberArkDashboardManager.Transform(cyberArkConnectionDataSource, connection);
        }
    }
}
