/*
 * KeePass option enums, each with Default or NotInstalled as the zero value; in KeePassMethod,
 * NameFilter (1) and NameFiltering (4) are distinct values.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum KeePassListPromptBehavior
	{
		Default,
		LegacyContinue,
		ReturnFalse,
	}

	public enum KeePassMethod
	{
		Default,
		NameFilter,
		AlwaysPrompt,
		Prompt,
		NameFiltering,
		Uuid,
		LastItemOfDatabase,
		Undefined,
		EntryUuid,
		KeePassEntry,
		ServerEntry,
	}

	public enum KeePassNameFilteringMode
	{
		Default,
		Contains,
		ExactMatch,
		Identical,
		Custom,
		Partial,
	}

	public enum KeePassPluginStatus
	{
		NotInstalled,
		Installed,
		OutOfDate,
		Undefined
	}
}
