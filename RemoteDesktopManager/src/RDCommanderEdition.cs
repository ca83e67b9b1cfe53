/*
 * Three editions: Default (0), Suite (1) and Lite (2).
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum RDCommanderEdition
	{
		Default,
		Suite,
		Lite
	}
}
