using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager
    {
        /// <summary>
        /// The delete prompt for the current selection: the selected group, the one entry, or the
        /// whole selection, followed by what it contains (GetConnectionsContain) when it holds more.
        /// </summary>
        private string GetExtendedConfirmationMessage()
        {
            string message;
            string containsLabel;
            string contains;

            if (Source.IsGroupSelected)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, Source.CurrentGroup);
                containsLabel = MsgResources.ThisGroupContains;
                contains = GetConnectionsContain(true);
            }
            else if (Source.CurrentConnections.Length == 1)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteX, Source.CurrentConnection.GetNameExpanded());
                containsLabel = MsgResources.ThisSessionContains;
                contains = GetConnectionsContain(false);
            }
            else
            {
                message = MsgResources.DoYouReallyWantToDeleteAll_TheSelectedSessionsAndGroups;
                containsLabel = MsgResources.YourSelectionContains;
                contains = GetConnectionsContain(false);
            }

            if (!string.IsNullOrEmpty(contains))
            {
                message += Environment.NewLine + Environment.NewLine + containsLabel + contains;
            }

            return message;
        }
    }
}
