/*
 * Gives read access to the kernel CountryService's sortable country list and its lookup from a
 * country code to a country name.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class CountryManager
    {
        internal static Business.SortableBindingList<Business.CountryInfo> Countries => CountryService.Countries;

        internal static string GetCountryName(string countryCode)
        {
            return CountryService.GetCountryName(countryCode);
        }
    }
}
