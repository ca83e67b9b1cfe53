namespace Daldevel.RemoteDesktopManager.Managers
{
	public partial class SessionMenuManager
	{
		/// <summary>
		/// Tells the user why a command did nothing.
		/// </summary>
		private static void ShowInfo(string message)
		{
			Kernel.UIService.ShowMessage(message);
		}

		private static void ShowWarning(string message)
		{
			Kernel.UIService.ShowWarningMessage(message);
		}

		/// <summary>
		/// Why the entries can't be saved.
		/// </summary>
		private static void DisplayCanSaveError(Business.CanSaveResult canSaveResult)
		{
			Kernel.UIService.ShowErrorMessage(Kernel.UIService.GetAccessDeniedMessage(canSaveResult));
		}
	}
}
