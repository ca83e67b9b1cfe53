/*
 * Registers the Splashtop Dashboard connection type with its display name, type value and icon,
 * and leaves every feature setting at the base class defaults.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class SplashtopDashboardConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public SplashtopDashboardConnectionTypeDescriptor() : base(Properties.BusinessResources.ConnectionType_SplashtopDashboard,
                                                                   ConnectionType.SplashtopDashboard,
                                                                   SvgNames.SplashtopDashboard)
        {
            
        }

    }
}
