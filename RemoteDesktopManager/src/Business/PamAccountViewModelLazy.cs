using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A PAM account's view model whose checkouts, rights and enabled commands are fetched the first time they
    /// are read, through the given functions; a failure surfaces at that read.
    /// </summary>
    public class PamAccountViewModelLazy : PamAccountViewModel
    {
        private readonly Connection connection;
        private readonly Func<Connection, PamCheckout[]> getCheckouts;
        private readonly Func<Connection, PamPermissions> getPermissions;
        private readonly Func<Connection, PamScriptCommandType[]> getCommands;
        private PamCheckout[] checkouts;
        private PamPermissions permissions;
        private PamScriptCommandType[] commands;

        public PamAccountViewModelLazy(Connection connection, Func<Connection, PamCheckout[]> getCheckouts, Func<Connection, PamPermissions> getPermissions, Func<Connection, PamScriptCommandType[]> getCommands)
            : base(connection)
        {
            this.connection = connection;
            this.getCheckouts = getCheckouts;
            this.getPermissions = getPermissions;
            this.getCommands = getCommands;
            // The base constructor copied what the entry holds; the functions are the source from now on.
            checkouts = null;
            permissions = null;
            commands = null;
        }

        public override PamCheckout[] Checkouts
        {
            get => checkouts ??= getCheckouts?.Invoke(connection) ?? [];
            set => checkouts = value;
        }

        public override PamPermissions Permissions
        {
            get => permissions ??= getPermissions?.Invoke(connection);
            set => permissions = value;
        }

        public override PamScriptCommandType[] EnabledTemplateCommandType
        {
            get => commands ??= getCommands?.Invoke(connection) ?? [];
            set => commands = value;
        }
    }
}
