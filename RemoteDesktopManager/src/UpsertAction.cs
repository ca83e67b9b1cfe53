namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Why a licence is saved: added from the list, edited, or entered by hand.
    /// </summary>
    public enum UpsertAction
    {
        Insert,
        Update,
        Manual,
    }
}
