/*
 * Declares a bindable, sortable country list and lookups between country names and codes in both
 * directions.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ICountryService : IService
    {
        SortableBindingList<CountryInfo> Countries { get; }
        string GetCountryCode(string countryName);
        string GetCountryName(string countryCode);
    }
}
