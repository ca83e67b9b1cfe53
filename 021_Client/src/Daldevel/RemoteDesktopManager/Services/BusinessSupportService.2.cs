using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Linux support service; the checks are done by SupportManager.
    /// </summary>
    internal sealed class BusinessSupportService : BusinessSupportServiceBase
    {
        /// <summary>
        /// Tells whether the given entry type is supported on this platform.
        /// </summary>
        public override bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            return SupportManager.IsSupported(descriptor);
        }
    }
}
