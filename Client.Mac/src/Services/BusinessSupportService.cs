using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Service to manage which protocol are supported on the current OS
    /// This implementation use Daldevel.RemoteDesktopManager.Managers namepsace.
    /// Any change to this class must stay inline with the Windows implementated for of Daldevel.RemoteDesktopManager.Services.ISupportService.
    /// </summary>
    public class BusinessSupportService : IBusinessSupportService
    {
        /// <summary>
        /// Determines whether the specified descriptor is supported.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <returns><c>true</c> if supported; otherwise, <c>false</c>.</returns>
        public bool IsSupported(IConnectionTypeDescriptor descriptor)
        {
            // Support is decided only by the support manager for the current OS; this class adds
            // no rules of its own.
            return SupportManager.IsSupported(descriptor);
        }
    }
}
