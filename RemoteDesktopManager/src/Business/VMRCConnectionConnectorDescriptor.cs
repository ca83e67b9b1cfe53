/*
 * Defines a descriptor subtype that inherits all behaviour from ConnectionConnectorDescriptor
 * unchanged.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class VMRCConnectionConnectorDescriptor : ConnectionConnectorDescriptor
	{
		public VMRCConnectionConnectorDescriptor()
		{
		}
	}
}
