/*
 * Embedded terminal preset that starts the pwsh command instead of a default shell.
 */
namespace Client.Views.Controls.Terminals;

public class EmbeddedPowerShellTerminal : EmbeddedTerminal
{
	private const string Command = "pwsh";

	public EmbeddedPowerShellTerminal() : base(Command)
	{
	}
}
