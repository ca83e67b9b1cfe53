/*
 * Describes the RDCommander connection type: the base gets a localized name, the type value and an
 * icon name, then flags allow external and built-in use but turn off embedding, credentials,
 * credential repository and overrides.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RDCommanderConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public RDCommanderConnectionTypeDescriptor()
            : base(Properties.BusinessResources.ConnectionType_RDCommander, ConnectionType.RDCommander, SvgNames.RDCommander)
        {
            this.ConnectionCategory = ConnectionCategory.Monitoring;
            this.SupportExternal = true;
            this.SupportEmbedded = false;
            this.SupportCredentials = false;
            this.SupportCredentialRepository = false;
            this.SupportBuiltIn = true;
            this.SupportConnectionOverrides = false;
        }

        /// <summary>
        /// A new array is built on every read, so a caller changing it does not affect later reads.
        /// </summary>
        public override string[] Keywords => new string[] { "RMM" };
    }
}
