using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Properties
{
    public partial class UIResources
    {
        /// <summary>
        /// Shows a failure message in an alert, as the other copies of its callers do through
        /// UIManager.ShowErrorMessage.
        /// </summary>
        public static void AlertMessage(string message)
        {
            UIManager.ShowErrorMessage(message);
        }
    }
}
