/*
 * Settings for an Azure Storage explorer session: account, container, local path and display
 * options, with the shared key kept only in encrypted form. SafeAccountSharedKey is the stored,
 * serialized value, and AccountSharedKey is an XmlIgnore view over it that encrypts on set and
 * decrypts on get through EncryptionManager with the value from cryptoKey.
 * SetAzureStorageExplorerConfigurationProperties copies a configuration's values in, so its plain
 * key goes through the same encryption.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AzureStorageConnection:BaseConnection
    {
        #region Constructor

        /// <summary>
        /// Sets the values the DefaultValue attributes declare, so a new instance agrees with what
        /// XmlSerializer assumes for omitted elements.
        /// </summary>
        public AzureStorageConnection()
        {
            this.UseSSL = true;
            this.ShowLocalFiles = true;
            this.LocalPath = string.Empty;
            this.Container = string.Empty;
        }

        #endregion

        #region Properties

        #region Storage
        public string AccountName { get; set; }

        public string SafeAccountSharedKey { get; set; }

        [XmlIgnore]
        public string AccountSharedKey
        {
            get
            {
                // A null or empty stored value reads back as an empty string without calling the
                // decryptor.
                if (String.IsNullOrEmpty(this.SafeAccountSharedKey))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafeAccountSharedKey, this.cryptoKey());
            }
            set
            {
                // Clearing stores an empty string instead of encrypting it, so the getter's empty
                // check returns it as empty.
                if (String.IsNullOrEmpty(value))
                    this.SafeAccountSharedKey = string.Empty; 
                else this.SafeAccountSharedKey = Managers.EncryptionManager.EncryptBasic(value, this.cryptoKey());
            }
        }

        [DefaultValue(false)]
        public bool UseDevelopmentStorage { get; set; }

        [DefaultValue(false)]
        public bool UseXLargeImageForRoot { get; set; }

        [DefaultValue(false)]
        public bool ForceNodeRefresh { get; set; }

        [DefaultValue(false)]
        public bool ShowFilesInTreeView { get; set; }

        [DefaultValue(true)]
        public bool ShowLocalFiles { get; set; }

        [DefaultValue("")]
        public string LocalPath { get; set; }

        [DefaultValue("")]
        public string Container { get; set; }

        [DefaultValue(true)]
        public bool UseSSL { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Returns the same value on every call, so text that the setter encrypts decrypts in the
        /// getter.
        /// </summary>
        private string cryptoKey()
        {
            return "ad8e43c7-c98e-4044-850d-84db145bec6d";
        }

        public AzureStorageConnection Copy()
        {
            // Shallow copy in which the encrypted key string is shared with the original.
            AzureStorageConnection result = MemberwiseClone() as AzureStorageConnection;
            return result;
        }

        public void SetAzureStorageExplorerConfigurationProperties(AzureStorageExplorerConfiguration config)
        {
            // A null configuration leaves every property unchanged.
            if (config == null)
                return;

            this.AccountName = config.AccountName;
            this.Container = config.Container;
            this.LocalPath = config.LocalPath;
            // Takes the plain shared key from the config and encrypts it again with this class's key.
            this.AccountSharedKey = config.AccountSharedKey;
            this.ShowFilesInTreeView = config.ShowFilesInTreeView;
            this.ShowLocalFiles = config.ShowLocalFiles;
            this.UseDevelopmentStorage = config.UseDevelopmentStorage;
            this.UseSSL = config.UseSSL;
            this.UseXLargeImageForRoot = config.UseXLargeImageForRoot;
        }
    }
}
