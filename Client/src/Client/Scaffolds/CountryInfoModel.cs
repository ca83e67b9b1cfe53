using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// A country offered in a bound list: its code and its name.
	/// </summary>
	public class CountryInfoModel : NSObject
	{
		readonly CountryInfo _countryInfo;

		public CountryInfoModel (IntPtr handle) : base (handle)
		{
		}

		public CountryInfoModel (CountryInfo countryInfo)
		{
			this._countryInfo = countryInfo;
		}

		public CountryInfo CountryInfo => this._countryInfo;

		[Export ("countryCode")]
		public string CountryCode => this._countryInfo?.CountryCode;

		[Export ("countryName")]
		public string CountryName => this._countryInfo?.CountryName;
	}
}
