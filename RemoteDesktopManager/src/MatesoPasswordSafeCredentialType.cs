/*
 * Nine credential kinds numbered 0 to 8, with ADUser as the zero value.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum MatesoPasswordSafeCredentialType
	{
		ADUser,
		Database,
		Email,
		Password,
		PeripheralDevices,
		Provider,
		SAP,
		Website,
		WIFI
	}
}
