/*
 * Holds the settings of a file-browsing entry built on BaseConnection. The plain password is never
 * stored; Password encrypts into and decrypts from SafePassword with a key fixed in this class,
 * and only SafePassword is serialized. InitFromWindowsExplorerConfiguration overwrites most fields
 * from a WindowsExplorerConfiguration, and Clone gives a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// File browsing entry; the password is stored only encrypted, in SafePassword.
    /// </summary>
    [Serializable]
    public class FileExplorerConnection : BaseConnection
    {
        /// <summary>
        /// Text fields start empty to match their DefaultValue("") attributes, so a fresh entry
        /// holds no nulls and XmlSerializer leaves these unchanged fields out.
        /// </summary>
        public FileExplorerConnection()
        {
            this.Domain = string.Empty;
            this.Folder = string.Empty;
            this.Host = string.Empty;
            this.SafePassword = string.Empty;
            this.UserName = string.Empty;
        }

        [DefaultValue(false)]
        public bool CloseSessionIfCannotNavigate { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Folder { get; set; }

        [DefaultValue(false)]
        public bool HideNavigationPane { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [XmlIgnore]
        public string Password
        {
            // An empty SafePassword reads as empty without calling Decrypt.
            get { return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, EncryptionKey); }
            // Null or empty stores an empty SafePassword instead of encrypting it, so the getter
            // then returns empty without decrypting.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                    return;
                }
                this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, EncryptionKey);
            }
        }
        
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(false)]
        public bool RunAsAdmin { get; set; }

        [DefaultValue(false)]
        public bool ShowHiddenFiles { get; set; }
       
        [DefaultValue(false)]
        public bool UseRemote { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(FileViewStyle.LargeIcons)]
        public FileViewStyle ViewStyle { get; set; }

        /// <summary>
        /// MemberwiseClone copies each field; every field declared here is a string, bool or enum,
        /// so changing one on the clone does not change the source.
        /// </summary>
        public FileExplorerConnection Clone()
        {
            FileExplorerConnection clone = this.MemberwiseClone() as FileExplorerConnection;
            return clone;
        }

        /// <summary>
        /// Null leaves the entry unchanged. SafePassword is copied as it is, so it reads back
        /// correctly only if the source encrypted it with this same key.
        /// </summary>
        public void InitFromWindowsExplorerConfiguration(WindowsExplorerConfiguration conf)
        {
            if (conf == null) return;
            // RunAsAdmin is not among the copied fields, so it keeps its current value.
            CloseSessionIfCannotNavigate = conf.CloseSessionIfCannotNavigate;
            Domain = conf.Domain;
            Folder = conf.Folder;
            HideNavigationPane = conf.HideNavigationPane;
            Host = conf.Host;
            // Assigned directly rather than through Password, so no decrypt and re-encrypt
            // happens.
            SafePassword = conf.SafePassword;
            UserName = conf.UserName;
            UseRemote = conf.UseRemote;
            ViewStyle = conf.ViewStyle;
            ShowHiddenFiles = conf.ShowHiddenFiles;
        }
        /// <summary>
        /// Changing this key makes stored passwords unreadable.
        /// </summary>
        private static string EncryptionKey
        {
            get { return @"d9a7a16f-1ea9-4ac9-9ae4-11f9ba2954a6"; }
        }
    }
}
