namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A request failed while the data source works offline: the caller goes on from the offline cache, and DisablePrompt
    /// keeps it from asking the user first.
    /// </summary>
    public class GoOfflineException : TryGoOfflineException
    {
        public GoOfflineException()
        {
        }

        public GoOfflineException(string message) : base(message)
        {
        }

        public bool DisablePrompt { get; set; }
    }
}
