/*
 * Routes business-layer UI requests to the Mac app: error text goes to GlobalManager.ShowError
 * with no extra arguments and its result is dropped, while yes/no questions go to
 * MainWindowController.AskQuestion.
 */
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Services
{
	class BusinessUIService : BusinessUIServiceBase
	{
		public BusinessUIService()
		{
		}

		public override void ShowErrorMessage(string message)
		{
			bool b = GlobalManager.ShowError(message, null, null);
		}

		public override System.Windows.Forms.DialogResult ShowYesNoQuestionMessage(string message)
		{
			return MainWindowController.AskQuestion(message, false);
		}
	}
}
