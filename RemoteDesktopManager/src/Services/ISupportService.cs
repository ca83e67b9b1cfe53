/*
 * Answers whether a connection type descriptor is supported, whether it can be added, and whether
 * a sub type string is supported.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISupportService : IService
    {
        bool IsAddSupport(IConnectionTypeDescriptor descriptor);

        bool IsSubTypeSupported(string subType);

        bool IsSupported(IConnectionTypeDescriptor descriptor);
    }
}
