/*
 * Connector descriptor that exposes its Descriptor typed as a script dashboard descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ScriptDashboardConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public ScriptDashboardConnectionTypeDescriptor ScriptDashboardDescriptor
        {
            get
            {
                // Null when Descriptor is of another type.
                return Descriptor as ScriptDashboardConnectionTypeDescriptor;
            }
        }

    }
    
}
