namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The free-edition message opens the registration dialog through the UI service; the macOS
	/// UIService holds it, so this hands on to it (false, nothing shown, when the service is
	/// another one).
	/// </summary>
	public static class UIServiceRegistration
	{
		extension(Services.IUIService service)
		{
			public bool ShowRegistrationOption(out bool hasChanges)
			{
				hasChanges = false;

				return (service as Services.UIService)?.ShowRegistrationOption(out hasChanges) ?? false;
			}
		}
	}
}
