using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The yes/no question with a "do not ask again" choice, asked through the UI service as the macOS
	/// message box asks it.
	/// </summary>
	public static class UIServiceQuestions
	{
		extension(Services.IUIService service)
		{
			public DialogResult ShowYesNoQuestionMessage(string message, bool doNotAskAgain) => global::Client.MessageBox.ShowYesNoQuestionMessage(message, doNotAskAgain);
		}
	}
}
