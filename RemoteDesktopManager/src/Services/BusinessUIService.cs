using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's messages to the user, reached through BusinessManager.UIService: shown
    /// by the front end's UI service.
    /// </summary>
    public class BusinessUIService : BusinessUIServiceBase
    {
        public override void ShowErrorMessage(string message) => Kernel.UIService.ShowErrorMessage(message);

        public override DialogResult ShowYesNoQuestionMessage(string message) => Kernel.UIService.ShowYesNoQuestionMessage(message);
    }
}
