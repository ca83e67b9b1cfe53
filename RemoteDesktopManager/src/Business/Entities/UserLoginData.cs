using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserLoginData
    {
        public UserLoginData()
        {
            // ServerUserType starts as None. The other members keep their CLR defaults, and the
            // strings stay null.
            this.ServerUserType = ServerUserType.None;
        }

        /// <summary>
        /// UserEntity password format.
        /// </summary>
        /// <value>The user entity password format.</value>
        public UserEntityPasswordFormat PasswordFormat { get; set; }
        
        /// <summary>
        /// Gets or sets the password hash.
        /// </summary>
        /// <value>The password hash.</value>
        public string PasswordHash { get; set; }

        /// <summary>
        /// Gets or sets the salt.
        /// </summary>
        /// <value>The salt.</value>
        public string Salt { get; set; }

        /// <summary>
        /// Gets or sets the ServerUserType.
        /// </summary>
        /// <value>The user roles for this repository service</value>
        public ServerUserType ServerUserType { get; set; }

        /// <summary>
        /// Gets or sets the UserID.
        /// </summary>
        /// <value>The unique ID for this user.</value>
        public Guid UserID { get; set; }
    }
}
