namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Values are implicit: Initial 0 through Final 7, the same numbers ExecState gives the shared
    /// names. There are no Cancelling or Error members here. Inserting a member shifts every later
    /// value, so append new ones at the end.
    /// </summary>
    public enum FileTransferState
    {
        /*
         * Initial state
         * This is the first state every FileTransfer must be at.
         */
        Initial = 0,

        /*
         * Created state
         * This state indicates the FileTransfer has been properly initialized. It has been created and is WAITING for approval from the other peer/user
         */
        Created,

        /*
         * Active state
         * This state determines whenever the FileTransfer is actively transfering files
         */
        Active,

        /*
         * Suspended state
         * This state indicates the FileTransfer has been temporarily paused by the user
         */
        Suspended,

        /*
         * Cancelled state
         * This state indicates the FileTransfer has been cancelled by the user (either himself or the sender) before the completion of all files
         */
        Cancelled,

        /*
         * Completed state
         * This state indicates the FileTransfer is finished and the transfer was successful for all files
         */
        Completed,

        /*
         * Aborted state
         * This state indicates the FileTransfer has been aborted during transfer due to a critical error
         * Such error includes, but is not limited to, not enough space on disk, network error, etc..
         */
        Aborted,

        /*
         * Final state
         * This state indicates the FileTransfer has reached its end (either through successful completion or via error) and is pending deletion
         */
        Final
    }
}
