using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Signs in to the online drive with an account (user, server, application password) and lists
    /// the data source files it holds, for the data source editors' file picker. It signs in through
    /// an online drive data source built from the account, as the data source itself does.
    /// </summary>
    public class DaldevelOnlineDriveManager
    {
        private readonly DaldevelOnlineDriveConnectionDataSource dataSource;

        public DaldevelOnlineDriveManager(string userName, string server, bool alwaysAskForPassword, string applicationPassword = null)
        {
            this.UserName = userName;
            this.Server = server;
            this.AlwaysAskForPassword = alwaysAskForPassword;
            this.ApplicationPassword = applicationPassword;

            this.dataSource = new DaldevelOnlineDriveConnectionDataSource
            {
                UserName = userName,
                Server = server,
                AlwaysAskForPassword = alwaysAskForPassword,
                ApplicationPassword = applicationPassword,
            };
        }

        public bool AlwaysAskForPassword { get; }

        public string ApplicationPassword { get; }

        public bool IsLogged => this.dataSource.IsLogged;

        public string Server { get; }

        public string UserName { get; }

        /// <summary>
        /// The account's data source files; null when the sign-in fails or is cancelled (IsLogged
        /// then stays false).
        /// </summary>
        public RDMODriveDataSourceInfo[] GetDriveDataSources()
        {
            try
            {
                this.dataSource.Login();
            }
            catch (UserCancelConnectionException)
            {
                return null;
            }

            return this.dataSource.Client.GetDriveDataSources();
        }
    }
}
