using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's helpers, reached through BusinessManager.HelperService.
    /// </summary>
    public class BusinessHelperService
    {
        /// <summary>
        /// The address without its ":port" part.
        /// </summary>
        public string TrimPort(string address) => BusinessHelper.TrimPort(address);
    }
}
