using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Services
{
    //
    // Summary:
    //     Service to handle add on.
    public class BusinessAddOnService : IBusinessAddOnService
    {
        //
        // Summary:
        //     Find the add on description
        //
        // Parameters:
        //   subConnectionType:
        //     Addon name avec .net Type FullName space
        //
        // Returns:
        //     Return null if addon not fin
        public IAddOnDescriptor Find(string subConnectionType)
        {
            // Add-ons are registered as connection descriptors of the Addon type; the cast gives
            // null both when no descriptor is found and when the one found is not an add-on
            // descriptor.
            return ConnectionTypeManager.Find(ConnectionType.AddOn, subConnectionType) as IAddOnDescriptor;
        }

        /// <summary>
        /// Virtual so a derived service can supply a different display name for an add-on.
        /// </summary>
        public virtual string AddOnName(string subConnectionType)
        {
            return AddOnManager.AddOnName(subConnectionType);
        }
    }
}
