/*
 * Exception type deriving from UserCancelConnectionException and adding no data.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActionFailedRetryException : UserCancelConnectionException
    {
        public ActionFailedRetryException() : base()
        {
        }
    }
}
