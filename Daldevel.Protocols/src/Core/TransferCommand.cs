/*
 * Holds a command and an optional input, each encoded as UTF-8 into a WorkBuffer, plus a
 * sensitivity flag and a reply string that starts empty.
 */
namespace Daldevel.Protocols.Core
{
    internal class TransferCommand : Transfer
    {
        public WorkBuffer command;
        public WorkBuffer? input;
        public bool isSensitive;
        public string reply = string.Empty;

        public TransferCommand(string command, string? input, bool isSensitive)
        {
            this.command = new WorkBuffer(100);
            this.command.AppendUtf8(command);

            if (input != null)
            {
                this.input = new WorkBuffer(100);
                this.input.AppendUtf8(input);
                // Only sensitive input gets a trailing carriage return. A null input leaves the
                // input buffer null whatever the flag.
                if (isSensitive)
                {
                    this.input.Append("\r"u8);
                }
            }

            this.isSensitive = isSensitive;
        }
    }
}
