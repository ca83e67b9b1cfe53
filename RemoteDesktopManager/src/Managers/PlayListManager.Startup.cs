using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The play list chosen as "default at start up" in the play list manager, run once the main window is up.
    /// </summary>
    internal static class PlayListManagerStartup
    {
        extension(PlayListManager)
        {
            /// <summary>
            /// Runs the default play list; with PlayListConfirmationAtStartup the user first ticks its entries to open.
            /// The "no default" choice opens nothing, and so does the empty "last opened connections" choice: this
            /// version keeps no list of the sessions open at the last close.
            /// </summary>
            internal static void OpenPlayListOnStartup()
            {
                var name = OptionManager.Options.DefaultPlayList;
                if (string.IsNullOrEmpty(name) || name.StartsWith(UIResources.lblNoDefault, StringComparison.Ordinal))
                    return;

                var playList = PlayListManager.GetPlayLists()?.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (playList == null)
                    return;

                if (OptionManager.Options.PlayListConfirmationAtStartup)
                {
                    var connections = playList.List.Select(i => ConnectionManager.FindConnectionByID(i.ConnectionID)).Where(c => c != null).ToArray();
                    var selected = Kernel.UIService.ShowLastOpenPlayList(connections);
                    if (selected == null)
                        return;

                    selected.WaitTime = playList.WaitTime;
                    playList = selected;
                }

                PlayListManager.ExecutePlayList(playList, false);
            }
        }
    }
}
