namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The answer of LocalAuthentication: whether the policy asked about can be evaluated.
	/// </summary>
	public class LocalAuthenticationResult
	{
		public LocalAuthenticationResult(bool hasSucceeded)
		{
			HasSucceeded = hasSucceeded;
		}

		public bool HasSucceeded { get; }
	}
}
