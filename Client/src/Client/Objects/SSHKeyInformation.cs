/*
 * Holds what is known about one SSH key found on disk. It groups a shared name and folder, the
 * private and public file names with their creation times, and details read from the key contents.
 * The full-path properties combine the folder with a file name only when that name is set.
 * IsCryptedLabel turns the encryption state into a localized yes, no or unknown label.
 */
using System;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Objects
{
    public class SSHKeyInformation
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public string PrivateKeyFileName { get; set; }

        public DateTime? PrivateKeyCreateDateTime { get; set; }

        public string PublicKeyFileName { get; set; }

        public DateTime? PublicKeyCreateDateTime { get; set; }

        public SSHKeyFormat KeyFormat { get; set; } = SSHKeyFormat.None;

        public SSHKeyType KeyType { get; set; } = SSHKeyType.Unknown;

        public int KeySize { get; set; } = 0;

        public string Comment { get; set; }

        public string FingerprintMD5 { get; set; }

        public string FingerprintSHA1 { get; set; }

        public SSHKeyCrypted IsCrypted { get; set; }

        public bool HasPrivateKey => !string.IsNullOrEmpty(PrivateKeyFileName);
        
        public bool HasPublicKey => !string.IsNullOrEmpty(PublicKeyFileName);

        /// <summary>
        /// Returns an empty string rather than the bare folder when no private file is recorded, so
        /// callers can test the result for emptiness.
        /// </summary>
        public string PrivateKeyFullPath => !string.IsNullOrEmpty(PrivateKeyFileName) ? FileUtils.Combine(Path, PrivateKeyFileName) : string.Empty;
        
        public string PublicKeyFullPath => !string.IsNullOrEmpty(PublicKeyFileName) ? FileUtils.Combine(Path, PublicKeyFileName) : string.Empty;

        public string IsCryptedLabel
        {
            get
            {
                switch (IsCrypted)
                {
                    case SSHKeyCrypted.Yes: return UIResources.lblYes;
                    case SSHKeyCrypted.No: return UIResources.lblNo;
                    // Covers SSHKeyCrypted.Unknown and any other value.
                    default: return UIResources.lblUnknown;
                }
            }
        }
    }
}
