/*
 * Override enums: credential source, the answer to an override prompt and the override mode, all
 * numbered implicitly from 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum OverrideCredential
	{
		Custom,
		Existing,
		Embedded,
		Personal,
		Private
	}

	public enum OverrideMessageAction
	{
		Cancel,
		Ignore,
		/// <summary>
		/// Yes (2), YesToAll (4), YesAll (12) and YesForAll (16) are separate values, so a check
		/// must name the exact member.
		/// </summary>
		Yes,
		No,
		YesToAll,
		NoToAll,
		AlwaysOverride,
		AlwaysDoNotOverride,
		None,
		All,
		SkipAll,
		Skip,
		YesAll,
		OverrideAll,
		AskForAction,
		NoAll,
		YesForAll,
		TerminateThis,
		TerminateAll,
		CancelAll,
		TerminateNext,
		SelectAndRemember,
		TakeAll,
		KeepAll,
		Keep,
		Unknown,
		YesToAllImport,
		NoToAllImport,
		Override,
	}

	public enum OverrideMode
	{
		/// <summary>
		/// User is 0, so an unset OverrideMode reads as User rather than None, which is 30.
		/// </summary>
		User,
		Local,
		SearchMode,
		Credentials,
		OnlyInMemory,
		Connection,
		OfflineOverride,
		UserOverride,
		Auto,
		Hierarchical,
		ForGetPasswords,
		Launch,
		True,
		OpenSSH,
		Jump,
		Lookup,
		HostnameAlternate,
		All,
		UserSpecificSettings,
		LocalOverride,
		Credential,
		ClearAndApplyIfNotEmpty,
		DoNotApplyInheritanceSwitches,
		Enabled,
		Tab,
		ConnectionOnly,
		OverrideVPN,
		Tunnel,
		OverrideDefault,
		LocalEndPointSpecificSettings,
		None,
		CentralDb,
		Shared,
		GatewayOverride,
	}
}
