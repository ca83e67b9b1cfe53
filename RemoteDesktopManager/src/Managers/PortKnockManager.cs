namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The state of the port knocking sequence that runs before a connection opens; the waiting dialog
    /// polls it.
    /// </summary>
    public static class PortKnockManager
    {
        /// <summary>
        /// Set once the knocking sequence has been sent.
        /// </summary>
        public static bool SequenceCompleted { get; set; }

        /// <summary>
        /// Ends the sequence when the user closes the waiting dialog: the dialog no longer waits on it.
        /// </summary>
        public static void EndSequence() => SequenceCompleted = true;
    }
}
