/*
 * Exposes the static LucidManager through the ILucidService interface, so code that holds the
 * interface can store, read and remove a refresh token per username and get the device key.
 */
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client.Views.Login;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;

namespace Client;

/// <summary>
/// Holds no state; every token and device-key call goes unchanged to LucidManager.
/// </summary>
public partial class LucidService : ILucidService
{
	public string ServiceName => "LucidService";

	public void AddRefreshToken(string username, string refreshToken)
	{
		LucidManager.AddRefreshToken(username, refreshToken);
	}

	public string GetRefreshToken(string username)
	{
		return LucidManager.GetRefreshToken(username);
	}
	
	public void RemoveRefreshToken(string username)
	{
		LucidManager.RemoveRefreshToken(username);
	}
	
	public LucidDeviceKey GetDeviceKey()
	{
		return LucidManager.GetDeviceKey();
	}
	
	/// <summary>
	/// Differs from GetDeviceKey only in which LucidManager method it calls; what happens when no
	/// key exists is decided there.
	/// </summary>
	public LucidDeviceKey GetOrSetDeviceKey()
	{
		return LucidManager.GetOrSetDeviceKey();
	}
}
