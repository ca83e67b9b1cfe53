using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// The comment for revealing the entry's password (GetMessagePasswordRevealed); false when
        /// the user cancels its prompt, and the password stays hidden.
        /// </summary>
        public static bool TryGetMessagePasswordRevealed(ConnectionEngine engine, Connection connection, out OpenSessionComment comment)
        {
            try
            {
                comment = GetMessagePasswordRevealed(connection);
                return true;
            }
            catch (UserCancelConnectionException)
            {
                comment = null;
                return false;
            }
        }
    }
}
