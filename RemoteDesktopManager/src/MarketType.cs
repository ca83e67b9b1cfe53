/*
 * Market sectors numbered 0 to 13; UnKnown is 0, while Unset is a separate member at 13, so the
 * two never compare equal.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum MarketType
	{
		UnKnown,
		Communications,
		Education,
		FinanceAndInsurance,
		GeneralServicesToBusiness,
		Government,
		Health,
		ITServices,
		Manufacturing,
		PublicAdministration,
		Technology,
		Transportation,
		Other,
		Unset,
	}
}
