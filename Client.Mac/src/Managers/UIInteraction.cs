using System.Threading;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The prompts and main-window calls ActionManager makes, handed on to the UI service and the
	/// main form that GlobalManager holds.
	/// </summary>
	internal static class UIInteraction
	{
		public static IMainFormMac MainForm => GlobalManager.MainForm;

		public static bool AskContinue(string message)
		{
			return Kernel.UIService.ShowYesNoQuestionMessage(message) == DialogResult.Yes;
		}

		/// <summary>
		/// Rights are part of the user information, so it is reloaded along with the entries.
		/// </summary>
		public static void RefreshRights()
		{
			ActionManager.RefreshConnections(false, true);
		}

		public static void ShowCanSaveResult(CanSaveResult result)
		{
			Kernel.UIService.ShowWarningMessage(Kernel.UIService.GetAccessDeniedMessage(result));
		}

		public static void ShowInformation(string message)
		{
			Kernel.UIService.ShowMessage(message);
		}

		public static void ShowWarning(string message)
		{
			Kernel.UIService.ShowWarningMessage(message);
		}

		public static void Wait(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
