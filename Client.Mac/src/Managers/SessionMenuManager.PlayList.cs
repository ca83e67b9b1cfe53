using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager
    {
        /// <summary>
        /// Adds the selected entries to a play list the user picks, and saves that play list. A
        /// cancelled pick adds nothing.
        /// </summary>
        private void AddToPlayList()
        {
            var playListSelectorViewController = new PlayListSelectorViewController();
            if (DialogHelper.RunSheetForController(playListSelectorViewController) != DialogResult.OK)
            {
                return;
            }

            var playList = playListSelectorViewController.SelectedPlayList?.ConnectionPlayList;
            if (playList == null)
            {
                return;
            }

            playList.AddItemRange(Source.CurrentConnections.Select(c => new ConnectionPlayListItem(c.DataSourceID, c.ID, c.GroupMain)).ToArray());
            PlayListManager.SavePlayList(playList);
        }
    }
}
