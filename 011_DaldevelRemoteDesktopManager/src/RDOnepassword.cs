namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// CredentialRedirection is 0. Web is 2.
	/// </summary>
	public enum OnePasswordModeType
	{
		CredentialRedirection,
		Integrated,
		Web
	}

	/// <summary>
	/// Default is 0, separate from the three named endpoints.
	/// </summary>
	public enum OnePasswordWebEndpoint
	{
		Default,
		Global,
		Canada,
		Europe
	}

	/// <summary>
	/// Default is 0. Custom is 1.
	/// </summary>
	public enum OnePasswordWebHostMode
	{
		Default,
		Custom
	}
}
