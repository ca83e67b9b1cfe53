using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One command sent to a terminal: the text (Macro), the prompt to wait for before sending it
    /// (ExpectedPrompt, empty for none) and how long to wait (Timeout).
    /// </summary>
    [Serializable]
    public class TerminalMacro
    {
        public TerminalMacro()
        {
        }

        public TerminalMacro(string macro, string expectedPrompt, int timeout = 0)
        {
            Macro = macro;
            ExpectedPrompt = expectedPrompt;
            Timeout = timeout;
        }

        public string ExpectedPrompt { get; set; }

        public string Macro { get; set; }

        public int Timeout { get; set; }
    }
}
