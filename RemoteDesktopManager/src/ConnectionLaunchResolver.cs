using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    [ProductFeatureTarget(Includes = new int[] { 0 })]
    public enum DomainType
    {
        ActiveDirectory = 0,

        AzureAD
    }

    public enum DomainUsernameFormatType
    {
        UPN,
        NetBios,
        Username
    }

    public enum DomainOverrideType
    {
        Default,
        MachineName,
        CustomDomain,
        UpnUsername,
        UseGroupDomain,
    }

    public enum DomainAuthenticationResult
    {
        Default,
        Success,
        Failure,
		CredentialsSuccessButUserNotInDomain,
    }

    /// <summary>
    /// Each value equals its number of days, so it can be cast straight to an int count. For
    /// example, Thirty gives 30.
    /// </summary>
    public enum ExpiresInDays
    {
        Five = 5,
        Fifteen = 15,
        Thirty = 30,
    }

	/// <summary>
	/// The numbers do not follow the declaration order, for example Today = 1 after LastWeek = 0.
	/// Match on names, never on position.
	/// </summary>
	[ProductFeatureTarget]
	public enum DateFilter
	{
		LastWeek = 0,

		Today = 1,

		Yesterday = 2,

		Custom = 3,

		LastMonth = 4,

		CurrentMonth = 5,

		Last7Days = 6,

		Last30Days = 7,

		Last31Days = 8,

		Last60Days = 9,

		Last90Days = 10,

		Last3Days = 11,

		Last24Hours = 12,

		Last30to60Days = 13,

		Last60to90Days = 14,

		Last90Plus = 15,

		PrevMonth = LastMonth,

		CurrMonth = CurrentMonth,

		// A range between BeginDate and EndDate.
		Between = Custom,

		CustomDate = Custom,
		// The filter whose dates the user picks.
		Date = Custom,
		// The GTK log list's name for it: no preset range, the dates picked.
		None = Custom,
		// The macOS local log viewer's name for it: the dates picked.
		Personalized = Custom,

		// No date criterion.
		All = 16,
	}

	public enum DateRangeSelectionType
	{
		Before,
		Between,
		After,
		Today,
		AllLogs,
		Custom,
		On,
	}
}
