/*
 * Marker interface with no members. The service contracts extend it; the result interfaces do not.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IService
	{
	}
}
