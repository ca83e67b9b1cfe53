using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entry's full name with its variables resolved in a given engine (the vault the caller lists it from),
    /// where ConnectionExtensions.GetNameFull resolves them in the entry's own.
    /// </summary>
    public static class ConnectionEngineNameExtensions
    {
        public static string GetNameFull(this Connection connection, ConnectionEngine engine)
        {
            return connection.GetNameFull(c => VariableManager.ReplaceVariables(c.Name, false, true, c, engine));
        }
    }
}
