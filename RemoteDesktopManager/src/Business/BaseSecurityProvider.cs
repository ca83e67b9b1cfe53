using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class BaseSecurityProvider : ISecurityProvider
    {
        /// <summary>
        /// Provider description
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Provider name
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The provider name in the user's language, as the security provider lists show it.
        /// </summary>
        public virtual string TranslatedName => LocalizationManager.Source.GetTranslation(Name);

        protected BaseSecurityProvider()
        {

        }
        /// <summary>
        /// Indicates if the security provider support encrypted data
        /// </summary>
        public virtual bool SupportEncryptedData
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Inidcates if the security provider need configuration before it can be used to encrypt / decrypt data.
        /// Some security provider are not initialized at the program startup like the BouncyCastle ones which need a user password as part of the secret used to encrypt / decrypt data
        /// </summary>
        public virtual bool NeedConfiguration
        {
            get
            {
                return false;
            }
        }

        public ISecurityProvider Clone()
        {
            return MemberwiseClone() as ISecurityProvider;
        }

        /// <summary>
        /// Configure the security provider. This method will be called only when NeedConfiguration property is true.
        /// Subclass can override this method to implement there own UI when they need configuration before using their security provider
        /// </summary>
        /// <param name="dataSource">Current data source</param>
        /// <returns>CancelOpenDataSource is true if the user required the process to be aborted. If result is null the default configuration UI will be use if any</returns>
        public virtual SecurityProviderConfigurationResult Configure(Business.DataSources.IConnectionDataSource dataSource)
        {
            return new SecurityProviderConfigurationResult(dataSource, true, null);
        }

        /// <summary>
        /// Decrypt the value using the configuration set from DataSource.SecurityProviderConfiguration or the default configuration of the plugin
        /// </summary>
        /// <param name="value">Encrypted value</param>
        public virtual string Decrypt(Business.DataSources.IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (IsDecrypted(value))
            {
                return value;
            }

            try
            {
                // DecryptBasic answers empty for a value neither key encrypted (such as a plain entry's XML),
                // which is then returned as it is.
                var ret = BusinessManager.EncryptionService.DecryptBasic(value, DefaultKey());
                if (string.IsNullOrEmpty(ret))
                {
                    ret = BusinessManager.EncryptionService.DecryptBasic(value, KeyOld());
                }

                return string.IsNullOrEmpty(ret) ? value : ret;
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Encrypt the value using the configuration set from DataSource.SecurityProviderConfiguration or the default configuration of the plugin
        /// </summary>
        /// <param name="connection">Connection to serialize</param>
        public virtual string Encrypt(Business.DataSources.IConnectionDataSource dataSource, Connection connection)
        {
            return SerializationManager.SaveObjectToString(connection);
        }

        /// <summary>
        /// Initialize the security provider using the configuration results. 
        /// If the configuration result contains a new configuration, it will be stored in DataSource.SecurityProviderConfituration
        /// </summary>
        /// <param name="configurationResult">Configuration result, null is the same as NeedConfiguration = false</param>
        /// <returns>True if the security plugin can be used</returns>
        public virtual bool Initialize(Business.DataSources.IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            if (configurationResult == null)
            {
                return true;
            }

            return Initialize(dataSource, configurationResult.Configuration);
        }

        /// <summary>
        /// Initialize the security provider using the configuration results. 
        /// If the configuration result contains a new configuration, the new configuration will be stored in DataSource.SecurityProviderConfiguration
        /// </summary>
        /// <returns>True if the security plugin can be used</returns>
        public virtual bool Initialize(Business.DataSources.IConnectionDataSource dataSource, string configuration)
        {
            return true;
        }

        /// <summary>
        /// Check if the given value is already decrypted or not
        /// </summary>
        /// <param name="value">Value to verify</param>
        /// <returns>True if the value is decrypted</returns>
        public virtual bool IsDecrypted(string value)
        {
            value = SerializationManager.RemoveBOM(value);

            if (!string.IsNullOrEmpty(value))
            {
                return value.StartsWith("<Connection ");
            }

            return false;
        }

        protected static string DefaultKey()
        {
            return "uCS4Cn%rd03%55I";
        }

        protected static string KeyOld()
        {
            return "y0MooJDf3gFLB3yhLZH71A";
        }
    }

}
