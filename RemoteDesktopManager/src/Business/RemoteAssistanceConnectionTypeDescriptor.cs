/*
 * Registers the Remote Assistance connection type by name, type value and icon alone, and flags it
 * as both deprecated and removed.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RemoteAssistanceConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public RemoteAssistanceConnectionTypeDescriptor() :
            base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_RemoteAssistance, ConnectionType.RemoteAssistance, SvgNames.RemoteAssistance)
        {
            this.IsDeprecated = true;
            this.IsRemoved = true;
        }
    }
}
