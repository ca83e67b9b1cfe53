using Foundation;

namespace Client
{
    /// <summary>
    /// One command line of a list (macros, scripting), wrapped so that an array controller can edit it through
    /// the "command" key.
    /// </summary>
    public class CommandString : NSObject
    {
        public CommandString(string command)
        {
            Command = command;
        }

        [Export("command")]
        public string Command { get; set; }
    }
}
