namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager
    {
        /// <summary>
        /// The session tools are listed in the tools group, so they need refreshing only while that
        /// group is shown.
        /// </summary>
        private bool ToolsShown => MnuToolsGroup.Visible;
    }
}
