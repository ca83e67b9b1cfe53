/*
 * Subclass of UserCancelConnectionException that adds nothing beyond a parameterless constructor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class AdalUserCancelConnectionException : UserCancelConnectionException
    {
        public AdalUserCancelConnectionException() { }
	}
}
