/*
 * Defines numeric codes for group settings: category, entry action, entry scope, dashboard
 * display, tab selection memory, and the kind of group. Members count up from 0 unless they are
 * given a value.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	public enum GroupCategory
	{
		General = 0,

		Other = 1
	}

	public enum GroupEntryAction
	{
		Default,

		View,

		CopyPassword,

		ViewDashboard,

		Edit,
	}

	public enum GroupEntryScope
	{
		Default,

		Credentials,

		SessionTool,
		IsCredentialOnly,
		IsSessionToolOnly,
		None,
	}

	public enum GroupDashboardDisplayMode
	{
		Default,
		FirstLevel,
		All,
		Auto,
		Group,
		GroupAndAllSubGroup,
		Automatic,
		CurrentConnection,
		Simple,
	}

	public enum GroupTabRememberSelectionType
	{
		Default,
		Remember,
		Legacy,
	}

	/// <summary>
	/// The values are explicit, so new folder kinds need the next unused number, 12.
	/// </summary>
	[ProductFeatureTarget]
	public enum GroupConnectionType
	{
		Folder = 0,

		Site = 1,

		Company = 2,

		Workstation = 3,

		Server = 4,

		Device = 5,

		Identity = 6,

		Customer = 7,

		Database = 8,

		Printer = 9,

		Domain = 10,

        Software = 11,
		/// <summary>
		/// Standard has no value of its own, so it follows Software and is 12. Each later member
		/// adds one, ending with Empty at 37. Default here is 23 rather than 0, so a zero value
		/// means Folder.
		/// </summary>
		Standard,
		GroupFilterADUser,
		Host,
		Normal,
		MacroScriptTools,
		Team,
		Credentials,
		ESXi,
		Hyperv,
		ActiveDirectory,
		VirtualGroup,
		Default,
		Location,
		Contact,
		RemoteDesktopFolder,
		PasswordList,
		KeyStore,
		CompanyGroup,
		FolderGroup,
		MacGroup,
		TeamGroup,
		SiteGroup,
		ActiveDirectoryDomain,
		Computer,
		Firm,
		Empty,
	}
}
