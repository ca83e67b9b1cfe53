/*
 * Two inventory enums: scan status, whose zero value is Error, and scan type, whose zero value is
 * Deep.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum InventoryScanStatus
	{
		Error,
		Started,
		Completed
	}

	public enum InventoryScanType
	{
		Deep,
		Full,
		OSDetection,
		Ping
	}
}
