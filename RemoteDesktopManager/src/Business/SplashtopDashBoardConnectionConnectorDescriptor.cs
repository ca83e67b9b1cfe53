/*
 * Splashtop dashboard connector descriptor that adds nothing beyond its base class.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SplashtopDashboardConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public SplashtopDashboardConnectionConnectorDescriptor() : base()
        {

        }
    }
}
