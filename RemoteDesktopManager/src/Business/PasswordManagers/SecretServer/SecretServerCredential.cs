/*
 * Holds the sign-in values for Secret Server, with a RADIUS password kept beside the normal
 * password, and a slot for the authentication result. The constructor sets every value except that
 * result. All properties are plain read-write wrappers with no checks, so values can be replaced
 * at any time after construction.
 */
namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public class SecretServerCredential
    {
        string organization;
        string domain;
        string username;
        string password;
        string radiusPassword;
        /// <summary>
        /// Not set by the constructor, so it holds its default value until AuthenticateResult is
        /// assigned.
        /// </summary>
        SecretServerAuthenticateResult authenticateResult;

        /// <summary>
        /// No argument is validated, so null or empty values are stored as given and any checks
        /// must happen where the credential is used.
        /// </summary>
        public SecretServerCredential(string organization, string domain, string username, string password, string radiusPassword)
        {
            this.Organization = organization;
            this.Domain = domain;
            this.UserName = username;
            this.Password = password;
            this.RadiusPassword = radiusPassword;
        }

        public string Domain
        {
            get
            {
                return domain;
            }

            set
            {
                domain = value;
            }
        }

        public string Organization
        {
            get
            {
                return organization;
            }

            set
            {
                organization = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
            }
        }

        /// <summary>
        /// Kept apart from Password and set independently, so either can change without affecting
        /// the other.
        /// </summary>
        public string RadiusPassword
        {
            get
            {
                return radiusPassword;
            }

            set
            {
                radiusPassword = value;
            }
        }

        public SecretServerAuthenticateResult AuthenticateResult
        {
            get
            {
                return authenticateResult;
            }

            set
            {
                authenticateResult = value;
            }
        }

        public string UserName
        {
            get
            {
                return username;
            }

            set
            {
                username = value;
            }
        }
    }
}
