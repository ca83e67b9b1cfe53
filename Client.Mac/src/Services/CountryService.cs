using System;
using System.Globalization;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The country service Kernel hands out: the countries the system's cultures name (two-letter ISO code and
    /// display name), sorted by name. It calls CountryManager nowhere (CountryManager hands on to it).
    /// </summary>
    public class CountryService : ICountryService
    {
        private readonly Lazy<CountryInfo[]> countries = new Lazy<CountryInfo[]>(() => CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(culture => new RegionInfo(culture.Name))
            .GroupBy(region => region.TwoLetterISORegionName)
            .Select(group => new CountryInfo(group.Key, group.First().DisplayName))
            .OrderBy(country => country.CountryName, StringComparer.CurrentCulture)
            .ToArray());

        public string ServiceName => "CountryService";

        /// <summary>
        /// A new list each time, which the caller may sort or change.
        /// </summary>
        public SortableBindingList<CountryInfo> Countries => new SortableBindingList<CountryInfo>(countries.Value);

        public string GetCountryCode(string countryName)
        {
            return countries.Value.FirstOrDefault(c => string.Equals(c.CountryName, countryName, StringComparison.CurrentCultureIgnoreCase))?.CountryCode;
        }

        public string GetCountryName(string countryCode)
        {
            return countries.Value.FirstOrDefault(c => string.Equals(c.CountryCode, countryCode, StringComparison.OrdinalIgnoreCase))?.CountryName;
        }
    }
}
