namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes PuTTY entries. Their settings stay in connection.Putty, and the sub-mode (PuttyConnectionType) picks
    /// the connector through PuttyConnectionConnectorDescriptor.
    /// </summary>
    public class PuttyConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public PuttyConnectionTypeDescriptor() : base(nameof(ConnectionType.Putty), ConnectionType.Putty, nameof(ConnectionType.Putty))
        {
            SupportEmbedded = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its Putty settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.Putty.Host;

        public override void SetHost(Connection connection, string host) => connection.Putty.Host = host;

        /// <summary>The entry's user name and password are its PuTTY login's.</summary>
        public override string GetHostUserName(Connection connection) => connection?.Putty.LoginName;

        public override void SetHostUserName(Connection connection, string userName) => connection.Putty.LoginName = userName;

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default) => connection?.Putty.Password;

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            connection.Putty.Password = password;
            return true;
        }

        /// <summary>
        /// Types the entry's commands (Putty.Scripting) into the focused terminal, each followed by Enter when the
        /// entry asks so, with the entry's delay between the commands.
        /// </summary>
        public static void SendCommands(Connection connection)
        {
            var putty = connection?.Putty;
            if (putty?.Scripting == null)
            {
                return;
            }

            foreach (var command in putty.Scripting)
            {
                Kernel.SendKeyService.Send(putty.ScriptingEnterAfterCommand ? command + "{ENTER}" : command, 0, putty.ScriptingDelay, connection, false);
            }
        }
    }
}
