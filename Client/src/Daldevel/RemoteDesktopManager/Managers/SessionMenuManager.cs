/*
 * Declares two fields on SessionMenuManager: a connection source and a string.
 */
using Client.Menus;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        IConnectionSource source;

        string dynamicSessionToolStamp;
    }
}
