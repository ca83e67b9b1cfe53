/*
 * Forwards error messages and yes/no questions to UIManager, turning the boolean answer to a
 * question into a Windows Forms DialogResult.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal sealed class BusinessUIService : BusinessUIServiceBase
    {
        public override void ShowErrorMessage(string message)
        {
            UIManager.ShowErrorMessage(message);
        }

        /// <summary>
        /// Yes when the user answers yes, else No.
        /// </summary>
        public override System.Windows.Forms.DialogResult ShowYesNoQuestionMessage(string message)
        {
            // Only Yes or No can come back, never Cancel or another DialogResult.
            return UIManager.ShowYesNoQuestionMessage(message) ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.No;
        }
    }
}
