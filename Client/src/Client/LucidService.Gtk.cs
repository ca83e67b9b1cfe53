using Daldevel.IdentityModel;

namespace Client;

/// <summary>
/// The GTK form of LucidService's sign-in window (moved whole from LucidService.cs). The macOS form,
/// built in its place, is 024's src/Client/LucidService.Mac.cs.
/// </summary>
public partial class LucidService
{
	public IDaldevelAuthenticationBrowser GetLucidAuthenticationWindow()
	{
		// A new view is built on every call, so no two callers share one window.
		return new Views.Login.LucidAuthenticationView();
	}
}
