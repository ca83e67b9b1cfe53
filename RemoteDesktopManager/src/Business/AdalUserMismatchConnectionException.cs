/*
 * Cancellation exception, derived from AdalUserCancelConnectionException, that exposes
 * RequestedUser and ReturnedUser.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class AdalUserMismatchConnectionException : AdalUserCancelConnectionException
    {
        /// <summary>
        /// Both setters are private, and the only constructor assigns neither property, so each
        /// reads null on a new instance.
        /// </summary>
        public string RequestedUser { get; private set; }

        public string ReturnedUser { get; private set; }
        public AdalUserMismatchConnectionException() { }
    }
}
