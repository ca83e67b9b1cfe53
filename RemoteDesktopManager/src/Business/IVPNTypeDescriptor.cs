/*
 * Writes a user name, password or domain onto the given connection, one value per call.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public interface IVPNTypeDescriptor
	{
		void SetUserName(Connection connection, string userName);

		void SetPassword(Connection connection, string password);

		void SetDomain(Connection connection, string domain);
	}
}
