/*
 * Finds an add-on descriptor by sub-type through ConnectionTypeManager, searching AddOn types
 * under EngineCurrencyManager.E17132; any result that is not an IAddOnDescriptor becomes null.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    sealed internal class BusinessAddOnService : BusinessAddOnServiceBase
    {
        public override IAddOnDescriptor Find(string subConnectionType)
        {
            return ConnectionTypeManager.Find(EngineCurrencyManager.E17132, ConnectionType.AddOn, subConnectionType) as IAddOnDescriptor;
        }
    }
}
