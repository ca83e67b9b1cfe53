using Daldevel.IdentityModel;

namespace Client;

/// <summary>
/// The macOS form of LucidService's sign-in window: the AppKit LucidAuthenticationViewController, where
/// the GTK form (021's LucidService.Gtk.cs) builds the GTK LucidAuthenticationView.
/// </summary>
public partial class LucidService
{
	public IDaldevelAuthenticationBrowser GetLucidAuthenticationWindow()
	{
		// A new controller is built on every call, so no two callers share one window.
		return new LucidAuthenticationViewController();
	}
}
