namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An environment variable the SSH terminal sets in the remote session: its name and value.
    /// </summary>
    public class SSHTerminalEnvironmentVariable
    {
        public SSHTerminalEnvironmentVariable(string variable, string value)
        {
            Variable = variable;
            Value = value;
        }

        public string Variable { get; set; }

        public string Value { get; set; }
    }
}
