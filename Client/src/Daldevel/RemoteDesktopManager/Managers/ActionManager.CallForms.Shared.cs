// Members of ActionManager moved whole from ActionManager.CallForms.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// A check-in the user asks for, not an automatic one.
        /// </summary>
        public static void CheckIn(Connection connection) => CheckIn(connection, false);
    }
}
