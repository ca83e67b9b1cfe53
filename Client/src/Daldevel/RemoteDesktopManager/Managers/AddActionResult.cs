namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What ActionManager.AddConnection came to: whether the entry was added, and whether the user asked to create
    /// another one after it (the batch add keeps its dialog's loop going then).
    /// </summary>
    public class AddActionResult
    {
        public AddActionResult(bool result)
        {
            Result = result;
        }

        public bool Result { get; }

        public bool CreateAnother { get; }
    }
}
