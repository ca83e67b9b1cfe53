/*
 * Describes the deprecated Wayk Den connection kind. It supports embedded use and, depending on
 * HostTypeManager, the host repository.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WaykDenConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public WaykDenConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_WaykDen, ConnectionType.WaykDen, SvgNames.WaykDen)
        {
            SupportEmbedded = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            
            IsDeprecated = true;
        }
    }
}
