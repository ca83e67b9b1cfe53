using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Sends business-layer messages on to the Linux UI manager.
    /// </summary>
    internal sealed class BusinessUIService : BusinessUIServiceBase
    {
        public override void ShowErrorMessage(string message)
        {
            UIManager.ShowErrorMessage(message);
        }

        /// <summary>
        /// True when the user answers yes.
        /// </summary>
        public override bool ShowYesNoQuestionMessage(string message)
        {
            return UIManager.ShowYesNoQuestionMessage(message);
        }
    }
}
