using Daldevel.RemoteDesktopManager.Business;
using Linq = System.Linq.Enumerable;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RootConnectionManager
    {
        public static readonly string DEFAULT_ROOT_NAME = "[Root]";

        /// <summary>
        /// Whether the current data source's engine has its root entry.
        /// </summary>
        public static bool HasRootConnection => EngineCurrencyManager.DataSourceEngine?.HasRootConnection ?? false;

        public static bool CanAddInRoot => EngineCurrencyManager.DataSourceEngine?.Role.CanAddInRoot ?? false;

        public static bool CanEditRoot => EngineCurrencyManager.DataSourceEngine?.Role.CanEditRoot ?? false;

        /// <summary>
        /// Whether the current data source lets shortcut entries be made.
        /// </summary>
        public static bool IsShortcutAllowed => EngineCurrencyManager.DataSourceEngine?.DataSource?.Security?.IsAllowShortcutSupported ?? false;

        /// <summary>
        /// The current data source's root entry, made on demand by its engine when it has none yet (null when the engine
        /// declines to make one).
        /// </summary>
        public static Connection RootConnection => EngineCurrencyManager.DataSourceEngine?.RootConnection;

        /// <summary>
        /// Creates a root whose permissions hold one entry per data-source right, and no right is
        /// overridden.
        /// </summary>
        public static Connection CreateNoneRootConnection()
        {
            var rootDataSource = Connection.CreateRoot();
            // Adding a value to SecurityRoleDataSourceRight adds a matching entry here.
            rootDataSource.Root.Permissions = Linq.ToArray(Linq.Select(Linq.Cast<SecurityRoleDataSourceRight>(System.Enum.GetValues(typeof(SecurityRoleDataSourceRight))), roleRight => new DataSourcePermission { Right = roleRight, Override = SecurityRoleOverride.None }));
            return rootDataSource;
        }
    }
}
