/*
 * Forwards business-layer error messages and yes/no questions to UIManager and returns the user's
 * answer to the question.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    internal sealed class BusinessUIService : BusinessUIServiceBase
    {
        public override void ShowErrorMessage(string message)
        {
            Managers.UIManager.ShowErrorMessage(message);
        }

        public override bool ShowYesNoQuestionMessage(string message)
        {
            return Managers.UIManager.ShowYesNoQuestionMessage(message);
        }
    }
}
