namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class DuoManager
    {
        /// <summary>
        /// What SetSettings made of the settings: Ok (also read as Success) when all three values were given and
        /// the Duo client was set up, InvalidSettings when one was missing and nothing changed.
        /// </summary>
        public enum InitResult
        {
            Ok,
            Success = Ok,
            InvalidSettings
        }
    }
}
