using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The message boxes ActionManager shows, handed on to the UI service's dialogs.
	/// </summary>
	internal static class MessageBoxService
	{
		public static DialogResult Show(string message)
		{
			Kernel.UIService.ShowMessage(message);
			return DialogResult.OK;
		}

		/// <summary>
		/// With a question the answer is Yes or No; otherwise the message is only shown.
		/// </summary>
		public static DialogResult Show(string message, bool isQuestion)
		{
			return isQuestion ? Kernel.UIService.ShowYesNoQuestionMessage(message) : Show(message);
		}

		public static DialogResult Show(string message, MessageBoxButtons buttons)
		{
			return buttons switch
			{
				MessageBoxButtons.YesNo => Kernel.UIService.ShowYesNoQuestionMessage(message),
				MessageBoxButtons.YesNoCancel => Kernel.UIService.ShowYesNoCancelMessage(message),
				_ => Show(message),
			};
		}

		/// <summary>
		/// A refused save shows why access was denied.
		/// </summary>
		public static DialogResult Show(CanSaveResult result)
		{
			Kernel.UIService.ShowWarningMessage(Kernel.UIService.GetAccessDeniedMessage(result));
			return DialogResult.OK;
		}

		public static DialogResult ShowForProduct(Daldevel.Drawing.Image image, string message, string yesText, string noText, string cancelText)
		{
			return Kernel.UIService.ShowYesNoCancelMessage(image, message, yesText, noText, cancelText);
		}
	}
}
