/*
 * Answers whether a connection type descriptor is supported by passing it to
 * SupportManager.IsSupported and returning that answer unchanged.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal sealed class BusinessSupportService : IBusinessSupportService
    {
        public bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            return SupportManager.IsSupported(descriptor);
        }
    }
}
