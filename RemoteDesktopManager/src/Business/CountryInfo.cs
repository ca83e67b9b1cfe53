namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A country: its code and its name.
    /// </summary>
    public class CountryInfo
    {
        public CountryInfo(string countryCode, string countryName)
        {
            CountryCode = countryCode;
            CountryName = countryName;
        }

        public string CountryCode { get; }

        public string CountryName { get; }
    }
}
