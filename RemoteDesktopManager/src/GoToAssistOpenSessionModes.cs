/*
 * Modes for opening a session. After UseSpecificComputer = 2 the other members count on, up to
 * Filtered = 6.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum GoToAssistOpenSessionModes
	{
		NewSession = 0,
		PromptComputerList = 1,
		UseSpecificComputer = 2,
		GoToAssistUnattendedAccess,
		StartSessionWithMachine,
		Classic,
		Filtered,
	}
}
