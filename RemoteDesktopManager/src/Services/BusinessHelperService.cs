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

        /// <summary>
        /// The first and last moments of a date filter (the custom date applies to DateFilter.Custom).
        /// </summary>
        public System.DateTime? GetStartDate(DateFilter dateFilter, System.DateTime? customStartDate) => BusinessHelper.GetStartDate(dateFilter, customStartDate);

        public System.DateTime? GetEndDate(DateFilter dateFilter, System.DateTime? customEndDateTime) => BusinessHelper.GetEndDate(dateFilter, customEndDateTime);
    }
}
