using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Credentials and client details sent when logging in to a data source; the class is also
    /// marked with the login-parameters attribute.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Data.Business.RDMOLoginParameters]    
    public class RDMOLoginParameters : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RDMOLoginParameters"/> class.
        /// </summary>
        public RDMOLoginParameters()
        {
            // Every string is made empty to match its empty-string DefaultValue, except
            // LocalMachineName, LocalUserName, Platform, PublicIPAddress and TwoFactorID, which
            // stay null.
            Client = string.Empty;
            Version = string.Empty;
            SafePassword = string.Empty;
            Twofactor = string.Empty;
            UserName = string.Empty;
            Password = string.Empty; 
            DataSourceID = string.Empty;
            SafeSessionKey = string.Empty;
            RepositoryID = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RDMOLoginParameters"/> class.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="dataSourceID">The data source ID.</param>
        public RDMOLoginParameters(string userName, string password, string dataSourceID, string localMachineName, string localUserName)
        {
            // This constructor does not call the parameterless one, so Client, Version,
            // RepositoryID and the other strings not passed in remain null.
            DataSourceID = dataSourceID;
            Password = password;
            UserName = userName;
            LocalMachineName = localMachineName;
            LocalUserName = localUserName;
        }

        #endregion
               

        #region Properties

        /// <summary>
        /// Client sending this information.
        /// </summary>
        [DefaultValue("")]
        public string Client { get; set; }

        /// <summary>
        /// Data source ID to connect to
        /// </summary>
        [DefaultValue("")]
        public string DataSourceID { get; set; }

        /// <summary>
        /// Gets or sets the name of the local machine.
        /// </summary>
        /// <value>
        /// The name of the local machine.
        /// </value>
        [DefaultValue("")]
        public string LocalMachineName { get; set; }

        /// <summary>
        /// Gets or sets the name of the local user.
        /// </summary>
        /// <value>
        /// The name of the local user.
        /// </value>
        [DefaultValue("")]
        public string LocalUserName { get; set; }

        /// <summary>
        /// The password
        /// </summary>
        [DefaultValue("")]
        public string Password { get; set; }

        /// <summary>
        /// Platform on which we are connecting from
        /// </summary>
        [DefaultValue("")]
        public string Platform { get; set; }

        /// <summary>
        /// IP Address of the user
        /// </summary>
        [DefaultValue("")]
        public string PublicIPAddress { get; set; }

        /// <summary>
        /// Repository ID to connect to
        /// </summary>
        [DefaultValue("")]
        public string RepositoryID { get; set; }

        /// <summary>
        /// Unsafe password used to generate the session key if Safe mode is disabled
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        /// <summary>
        /// Session key used for the remote call.
        /// </summary>
        [DefaultValue("")]
        public string SafeSessionKey { get; set; }

        /// <summary>
        /// Two factor authentication data
        /// </summary>
        [DefaultValue("")]
        public string Twofactor { get; set; }

        /// <summary>
        /// Gets or sets the two factor ID.
        /// </summary>
        /// <value>
        /// The two factor ID.
        /// </value>
        [DefaultValue("")]
        public string TwoFactorID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use azure AD authentication].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use azure AD authentication]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool UseAzureADAuthentication { get; set; }

        /// <summary>
        /// The user name
        /// </summary>
        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use windows authentication].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use windows authentication]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool UseWindowsAuthentication { get; set; }

        /// <summary>
        /// Version of the client sent
        /// </summary>
        [DefaultValue("")]
        public string Version { get; set; }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Shallow copy: strings are immutable, so the copy can be changed independently of the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Copies version, client and platform onto the given object; a null argument is ignored.
        /// </summary>
        public void LoadClientApplicationInfo(ClientApplicationInfo clientApplicationInfo)
        {
            if (clientApplicationInfo == null)
                return;

            clientApplicationInfo.Version = Version;
            // An unknown or empty client name falls back to ApplicationSource.Default instead of
            // throwing.
            clientApplicationInfo.ApplicationSource = ToApplicationSource(Client);
            clientApplicationInfo.ApplicationPlatform = ToApplicationPlatform(Platform);
        }
        /// <summary>
        /// Enum.Parse is case-sensitive here, so "windows" fails when the member is spelled
        /// differently, and any failure returns Default.
        /// </summary>
        private static ApplicationPlatform ToApplicationPlatform(string platform)
        {
            if (string.IsNullOrEmpty(platform))
                return ApplicationPlatform.Default;

            try
            {
                // A numeric string parses even if no member has that value, so out-of-range
                // numbers pass through as a cast value.
                return (ApplicationPlatform)Enum.Parse(typeof(ApplicationPlatform), platform);
            }
            catch
            {
                return ApplicationPlatform.Default;
            }
        }

        /// <summary>
        /// Same mapping rules as ToApplicationPlatform: empty and unparseable input both give
        /// Default.
        /// </summary>
        private static ApplicationSource ToApplicationSource(string client)
        {
            if (string.IsNullOrEmpty(client))
                return ApplicationSource.Default;

            try
            {
                // Case-sensitive parse; any exception is swallowed and Default returned.
                return (ApplicationSource)Enum.Parse(typeof(ApplicationSource), client);
            }
            catch
            {
                return ApplicationSource.Default;
            }
        }
    }
}
