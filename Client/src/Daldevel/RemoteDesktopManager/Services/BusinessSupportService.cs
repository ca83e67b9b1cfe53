/*
 * Answers whether a connection type is supported by passing the descriptor to SupportManager.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal sealed class BusinessSupportService : BusinessSupportServiceBase
    {
        public override bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            return SupportManager.IsSupported(descriptor);
        }
    }
}
