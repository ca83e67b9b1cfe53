using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;

namespace Client.ModalWindow
{
    /// <summary>
    /// Questions asked while a modal transfer runs (the file explorers' overwrite prompts).
    /// </summary>
    public static class ModalProgress
    {
        /// <summary>
        /// The message, with its arguments put in, as a Yes/No question.
        /// </summary>
        public static DialogResult ShowYesNoQuestion(string message, params object[] args)
        {
            return Kernel.UIService.ShowYesNoQuestionMessage(string.Format(message, args));
        }
    }
}
