/*
 * Describes one SSH key pair on disk for display: its file names and folder, fingerprints, format,
 * type, size and creation dates, plus labels derived from them. Full paths join Path with each
 * file name and are empty when that file is absent. Status is worked out on first read through
 * LocalSSHKeyManager and cached in a field. StatusLabel then combines that status with which key
 * files exist.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SSHKeyInformation
    {
        public enum SSHKeyStatus
        {
            Unknown = 0,
            OK = 1,
            Vulnerable = 2,
            Unsecure = 3,
        }

        /// <summary>
        /// Here Unknown means not yet computed. Status replaces it on first read and never returns
        /// Unknown afterwards.
        /// </summary>
        private SSHKeyStatus status = SSHKeyStatus.Unknown;

        public string Comment { get; set; }

        /// <summary>
        /// Uses the private key date first, then the public key date, and otherwise an empty
        /// string.
        /// </summary>
        public string CreateDateTimeLabel => this.PrivateKeyCreateDateTime != null ? FormatManager.FormatDateTime(this.PrivateKeyCreateDateTime) : (this.PublicKeyCreateDateTime.HasValue ? FormatManager.FormatDateTime(this.PublicKeyCreateDateTime) : string.Empty);

        public string FingerprintMD5 { get; set; }

        public string FingerprintSHA1 { get; set; }

        public string FingerprintSHA256 { get; set; }

        public bool HasPrivateKey => !string.IsNullOrEmpty(this.PrivateKeyFileName);

        public bool HasPublicKey => !string.IsNullOrEmpty(this.PublicKeyFileName);

        public SSHKeyCrypted IsCrypted { get; set; }

        public string IsCryptedLabel
        {
            get
            {
                // A key with no private file gets an empty label, whatever IsCrypted holds.
                if (!HasPrivateKey)
                    return string.Empty;

                string value;
                switch (this.IsCrypted)
                {
                    case SSHKeyCrypted.Yes:
                        value = UIResources.lblYes;
                        break;
                    case SSHKeyCrypted.No:
                        value = UIResources.lblNo;
                        break;
                    // Any IsCrypted value other than Yes or No is shown as unknown.
                    default:
                        value = UIResources.lblUnknown;
                        break;
                }
                return value;
            }
        }

        public SSHKeyFormat KeyFormat { get; set; } = SSHKeyFormat.Unknown;

        public SSHKeyType KeyType { get; set; } = SSHKeyType.Unknown;

        public int KeySize { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public DateTime? PrivateKeyCreateDateTime { get; set; }

        public string PrivateKeyFileName { get; set; }

        /// <summary>
        /// Returns empty when there is no private file name, so a caller never gets Path on its
        /// own.
        /// </summary>
        public string PrivateKeyFullPath => !string.IsNullOrEmpty(this.PrivateKeyFileName) ? FileUtils.Combine(this.Path, this.PrivateKeyFileName) : string.Empty;
        public DateTime? PublicKeyCreateDateTime { get; set; }

        public string PublicKeyFileName { get; set; }

        public string PublicKeyFullPath => !string.IsNullOrEmpty(PublicKeyFileName) ? FileUtils.Combine(Path, PublicKeyFileName) : string.Empty;

        public SSHKeyStatus Status
        {
            get
            {
                // Unsecure is checked before Vulnerable, so a key matching both reports Unsecure.
                // The result stays cached even if the key's properties change later.
                if (status == SSHKeyStatus.Unknown)
                {
                    if (LocalSSHKeyManager.IsUnsecure(this))
                        status = SSHKeyStatus.Unsecure;
                    else if (LocalSSHKeyManager.IsVulnerable(this))
                        status = SSHKeyStatus.Vulnerable;
                    else
                        status = SSHKeyStatus.OK;
                }

                return status;
            }
        }

        public string StatusLabel
        {
            get
            {
                switch (this.Status)
                {
                    case SSHKeyStatus.Vulnerable:
                    case SSHKeyStatus.Unsecure:
                        return UIResources.gbNeedsAttention;

                    default:
                        // A key with OK status is labelled as public-only when only the public
                        // file exists; otherwise it gets the general SSH keys label.
                        return ((this.HasPublicKey && !this.HasPrivateKey) ? UIResources.gbPublicKeysOnly : UIResources.lblSSHKeys);
                }
            }
        }
    }
}
