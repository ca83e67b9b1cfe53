using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;

using System;
using System.Linq;

using Convert = System.Convert;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base for two-factor methods; by default it supports neither application nor data source mode
    /// and reports failure on configure and validate.
    /// </summary>
    public abstract class BaseTwoFactorDescriptor
    {
        public TwoFactorAuthenticationType AuthenticationType { get; protected set; }

        public bool CanConfigureLater { get; set; }

        public virtual bool IsConfigurable => true;

        public string Name { get; protected set; }

        /// <summary>
        /// Validate if the descriptor can be set at the application level
        /// </summary>
        public virtual bool SupportApplicationMode => false;

        /// <summary>
        /// Validate if the descriptor can be set at the datasource level
        /// </summary>
        public virtual bool SupportDataSourceMode => false;

        /// <summary>
        /// Validate if the descriptor can be set at the server level; every method can, as InitializeServerMode shows
        /// </summary>
        public virtual bool SupportServerMode => true;

        public virtual bool Configure(TwoFactorInfo info)
        {
            return false;
        }

        /// <summary>
        /// Configures the method for a user of a server, through its security manager; by default as Configure(info).
        /// </summary>
        public virtual bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userID)
        {
            return Configure(info);
        }

        public virtual void InitializeDataSourceMode(TwoFactorInfo info) { }

        /// <summary>
        /// Data source mode for the given data source; by default as the one-argument form.
        /// </summary>
        public virtual void InitializeDataSourceMode(DataSources.BaseConnectionDataSource dataSource, TwoFactorInfo info)
        {
            InitializeDataSourceMode(info);
        }

        /// <summary>
        /// In server mode the method can always be configured later.
        /// </summary>
        public virtual void InitializeServerMode(string userInfoID, TwoFactorInfo info)
        {
            this.CanConfigureLater = true;
        }

        /// <summary>
        /// Server mode for a method configured through the server's security manager; by default as the two-argument form.
        /// </summary>
        public virtual void InitializeServerMode(string userName, TwoFactorInfo info, ISecurityManager manager)
        {
            InitializeServerMode(userName, info);
        }

        public virtual bool ValidateApplicationMode()
        {
            return false;
        }

        public virtual bool ValidateDataSourceMode(TwoFactorInfo info)
        {
            return false;
        }

        /// <summary>
        /// Returns null when no user matches or when the ID matches more than one user; the
        /// duplicate case is also logged.
        /// </summary>
        protected static string GetUserName(Guid userID)
        {
            var users = ConnectionManager.DataSource.Context.User.GetUsersList().Where(u => u.ID == userID);

            UserListItem foundUser = null;
            foreach (var user in users)
            {
                if (foundUser == null)
                {
                    foundUser = user;
                }
                else
                {
                    LogManager.LogSilentError("Got multiple users when there should have been one", true);
                    return null;
                }
            }

            if (foundUser == null)
            {
                return null;
            }

            return foundUser.Name;
        }
    }
}
