/*
 * 1Password integration choices: mode, web endpoint and web host mode; Default is 12 in the mode
 * enum but 0 in the other two.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum OnePasswordModeType
	{
		CredentialRedirection,
		Integrated,
		Web,
		OnePasswordForWeb,
		OPConnect,
		HidePassword,
		Manual,
		LocalCLI,
		IntegratedCLI,
		WebHost,
		Local,
		Database,
		Default,
	}

	public enum OnePasswordWebEndpoint
	{
		Default,
		Global,
		Canada,
		Europe,
		Standard,
	}

	public enum OnePasswordWebHostMode
	{
		Default,
		Custom,
		URL,
		Standard,
		Cloud,
		EntireURL,
		Predefined,
		Manual,
	}
}
