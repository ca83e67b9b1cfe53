/*
 * Lets a host load a connection's image into a fragment, attach a detail dialog and refresh the
 * UI.
 */
using AndroidX.Fragment.App;
using Daldevel.RemoteDesktopManager.Business;


namespace Client
{
    public interface IGeneralFragment
    {
        void LoadImage(Connection connection);
        void SetDetailFragment(DialogFragment fragment);
        void UpdateUI();
    }
}
