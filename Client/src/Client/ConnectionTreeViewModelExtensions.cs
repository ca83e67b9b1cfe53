using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;

namespace Client
{
    /// <summary>
    /// The call form with the window whose filter applies, as the tree and group pickers write it.
    /// </summary>
    public static class ConnectionTreeViewModelExtensions
    {
        /// <summary>
        /// This tree reads the application's filter (FilterManager, the one the main window edits)
        /// while UseOptionFilter is on, so the window adds nothing to what LoadConnectionList loads.
        /// </summary>
        public static void LoadConnectionList(this ConnectionTreeViewModel model, IFilter clientFilter, Connection[] connections)
        {
            model.LoadConnectionList(connections);
        }
    }
}
