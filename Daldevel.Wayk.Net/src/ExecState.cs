namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Declaration order is not numeric order: Cancelling is 9 though listed before Cancelled (4),
    /// and Error is 8. Compare states by name rather than by numeric range, and keep every value
    /// explicit when adding members.
    /// </summary>
    public enum ExecState : uint
    {
        /*
         * Initial state
         * This is the first state every Execution must be at.
         */
        Initial = 0,

        /*
         * Created state
         * This state indicates the Execution has been properly initialized.
         */
        Created = 1,

        /*
         * Active state
         * This state indicates the Execution is now actively consuming resources.
         */
        Active = 2,

        /*
         * Suspended state
         * This state indicates the Execution is suspended (a temporary state/recoverable)
         */
        Suspended = 3,

        /*
         * Cancelling state
         * This state indicates Execution is being cancelled.
         */
        Cancelling = 9,

        /*
         * Cancelled state
         * This state indicates Execution has been cancelled by the user.
         */
        Cancelled = 4,

        /*
         * Completed state
         * This state indicates the Execution is finished
         */
        Completed = 5,

        /*
         * Aborted state
         * This state indicates the Execution has been terminated due to exceeding the maximum amount of resources
         */
        Aborted = 6,

        /*
         * Final state
         * This state indicates the Execution has reached its end (either through successful completion or via error) and is pending deletion
         */
        Final = 7,

        /*
         * Error state
         * This state indicates that an error has occurred with the Execution
         */
        Error = 8,
    }
}
