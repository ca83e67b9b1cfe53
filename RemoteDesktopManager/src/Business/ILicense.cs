/*
 * Read-only view of a license: a count, registration and expiration dates, product name and type
 * from ProductLicense, and flags telling its kind and whether it has expired.
 */
using System;
using Daldevel.ResourcesData;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager.Business
{
	public interface ILicense
	{
		int Count { get; }
		DateTime ExpirationDate { get; }

		bool IsCountry { get; }
		bool IsExpired { get; }
		bool IsFree { get; }
		bool IsGlobal { get; }
		bool IsLegacy { get; }
		bool IsRemoteDesktopManager { get; }
		bool IsSite { get; }
		bool IsSubscription { get; }
		ProductLicense.ProductNames ProductName { get; }
		ProductLicense.ProductTypes ProductType { get; }
		DateTime RegistrationDate { get; }

	}
}
