/*
 * Script kinds: Commands 0, ScriptFile 1, TypingMacro 2.
 */
namespace Daldevel.Hub.Interoperability.Common
{
    public enum TerminalScriptType
    {
        Commands = 0,
        ScriptFile = 1,
        TypingMacro = 2,
    }
}
