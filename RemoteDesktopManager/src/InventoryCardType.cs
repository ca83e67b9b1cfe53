/*
 * Names two inventory card kinds: sppci_ethernet is 0 and spdisplays_gpu is 1.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum InventoryCardType
	{
		sppci_ethernet,
		spdisplays_gpu
	}
}
