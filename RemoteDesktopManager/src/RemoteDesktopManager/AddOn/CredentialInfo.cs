/*
 * Holds one set of login details: a user name, domain and password plus private key settings,
 * one-time password settings and flags that limit how the password may be used. The password,
 * private key data, override password and passphrase are stored as SecureString and converted
 * through StringUtils on every get and set, so the string properties are views over those stores.
 * IsEmpty decides emptiness from user name, domain and password. IsEquals compares the login and
 * private key fields one by one and returns false at the first difference.
 */
using Daldevel.Utils;
using System.Security;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Login details compared as a whole; secret values are held as SecureString and turned into
    /// strings on access.
    /// </summary>
    public class CredentialInfo
    {
        /// <summary>
        /// Unlike the other secret stores, this one is private and can only be reached through
        /// Password.
        /// </summary>
        private SecureString password;

        public CredentialInfo()
        {
            // UserName and Domain are not set here and stay null, which IsEquals treats as
            // different from an empty string.
            this.Description = string.Empty;
            this.PrivateKeyFileName = string.Empty;
            this.PrivateKeyOverrideUsername = string.Empty;
            this.PrivateKeyOverridePassword = string.Empty;
            this.PrivateKeyData = string.Empty;
            this.PrivateKeyPassPhrase = string.Empty;
            this.PrivateKeyPromptForPassPhrase = true;
            this.PrivateKeyConnectionID = string.Empty;
            this.CanUseInsecure = true;
        }

        public bool CanUseInsecure { get; set; }

        public string Description { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// Only username, domain and password count; private key fields do not affect emptiness.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Password)) return false;
                if (!string.IsNullOrEmpty(this.Domain)) return false;
                return string.IsNullOrEmpty(this.UserName);
            }
        }

        public string Password
        {
            // Each read builds a new plain string from the stored SecureString, and each write
            // replaces the store with a new SecureString made from the value.
            get { return StringUtils.FromSecureString(this.password); }
            set { this.password = StringUtils.ToSecureString(value); }
        }

        public string PrivateKeyConnectionID { get; set; }

        /// <summary>
        /// This public SecureString is the store behind PrivateKeyData, so assigning it directly
        /// changes what PrivateKeyData returns; the same holds for the other two lowercase
        /// SecureString properties.
        /// </summary>
        public SecureString privateKeyData { get; set; }

        public string PrivateKeyData
        {
            get { return StringUtils.FromSecureString(this.privateKeyData); }
            set { this.privateKeyData = StringUtils.ToSecureString(value); }
        }

        public string PrivateKeyFileName { get; set; }

        public SecureString privateKeyOverridePassword { get; set; }

        public string PrivateKeyOverridePassword
        {
            get { return StringUtils.FromSecureString(this.privateKeyOverridePassword); }
            set { this.privateKeyOverridePassword = StringUtils.ToSecureString(value); }
        }

        public string PrivateKeyOverrideUsername { get; set; }

        public SecureString privateKeyPassPhrase { get; set; }

        public string PrivateKeyPassPhrase
        {
            get { return StringUtils.FromSecureString(this.privateKeyPassPhrase); }
            set { this.privateKeyPassPhrase = StringUtils.ToSecureString(value); }
        }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public int PrivateKeyType { get; set; }

        public string UserName { get; set; }

        public string AssociatedEmail { get; set; }

        public string UPN { get; set; }

        /// <summary>What the user may do with the password; all allowed unless the source restricts it.</summary>
        public bool CanCopyPassword { get; set; } = true;

        public bool CanUsePassword { get; set; } = true;

        public bool CanViewPassword { get; set; } = true;

        public bool IsCertificate { get; set; }

        public string PrivateKeyOverrideDomain { get; set; }

        public string UserVaultCredentialSearchString { get; set; }

        /// <summary>The one-time password settings: key, period in seconds, digits and hash name.</summary>
        public string OTPKey { get; set; }

        /// <summary>
        /// No defaults are set for the OTP values, so the step and code size start at 0 until a
        /// caller sets them.
        /// </summary>
        public int OTPTimeStep { get; set; }

        public int OTPCodeSize { get; set; }

        public string OTPHashAlgorithm { get; set; }

        public string OTPAccountName { get; set; }

        public string OTPApplicationName { get; set; }

        public string OTPCode { get; set; }

        public Daldevel.RemoteDesktopManager.Business.RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

        /// <summary>
        /// Only the key counts, so an instance with a code or account name but no key still reads
        /// as empty.
        /// </summary>
        public bool IsOTPEmpty => string.IsNullOrEmpty(OTPKey);
        
        /// <summary>
        /// A null argument counts as equal only when this instance is empty.
        /// </summary>
        public bool IsEquals(CredentialInfo credentialInfo)
        {
            if(credentialInfo == null) return this.IsEmpty;

            // Plain string comparison is used, so "admin" against null, or null against "", ends
            // the check with false.
            if(this.UserName != credentialInfo.UserName) return false;
            if(this.Domain != credentialInfo.Domain) return false;
            // Comparing passwords turns both SecureStrings into plain strings.
            if(this.Password != credentialInfo.Password) return false;
            
            // Description, CanUseInsecure, the OTP settings and the permission flags are not
            // compared, so they never affect the result.
            if(this.PrivateKeyOverrideUsername != credentialInfo.PrivateKeyOverrideUsername) return false;
            if(this.PrivateKeyOverridePassword != credentialInfo.PrivateKeyOverridePassword) return false;
            if(this.PrivateKeyConnectionID != credentialInfo.PrivateKeyConnectionID) return false;
            if(this.PrivateKeyType != credentialInfo.PrivateKeyType) return false;
            if(this.PrivateKeyData != credentialInfo.PrivateKeyData) return false;
            if(this.PrivateKeyFileName != credentialInfo.PrivateKeyFileName) return false;
            if(this.PrivateKeyPromptForPassPhrase != credentialInfo.PrivateKeyPromptForPassPhrase) return false;
            if(this.PrivateKeyPassPhrase != credentialInfo.PrivateKeyPassPhrase) return false;
            
            return true;
        }
    }
}
