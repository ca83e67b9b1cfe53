/*
 * Holds the mutable result of an authentication attempt: a success flag and a refresh token.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IGoogleDriveAuthenticationResult
	{
		string RefreshToken { get; set; }
		bool Success { get; set; }
	}
}
