/*
 * Describes where a connection gets its credentials: a CredentialSource mode plus, depending on
 * it, a stored user name, domain and password, a reference to another connection by ID or group,
 * or a dynamic value. The password is kept encrypted in SafePassword; Password is an XmlIgnore
 * view that encrypts on set and decrypts on get with the key from DeviceOnlyPassword.
 * ClearCredential resets the source-related fields, IsEmpty decides whether any credential is
 * configured, and Clone gives a shallow copy.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    public class CredentialModeInfo
    {
        public CredentialModeInfo()
        {
            CredentialSource = CredentialSourceMode.None;
            AllowCredentialsToToolsAddOn = false;
            PromptForCredentials = false;
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
            CredentialDynamicValue = string.Empty;
            CredentialConnectionID = string.Empty;
            CredentialDynamicDescription = string.Empty;
            CredentialConnectionGroup = string.Empty;
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool AllowCredentialsToToolsAddOn { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string CredentialConnectionGroup { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string CredentialConnectionID { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string CredentialDynamicDescription { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string CredentialDynamicValue { get; set; }

        [System.ComponentModel.DefaultValue(CredentialSourceMode.None)]
        public CredentialSourceMode CredentialSource { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Domain { get; set; }

        /// <summary>
        /// Not set by the constructor or by ClearCredential, so a new object holds null here, not
        /// empty.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string PrivateVaultSearchString { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                // Null or empty SafePassword returns empty without decrypting.
                if (string.IsNullOrEmpty(SafePassword)) return string.Empty;
                return Managers.EncryptionManager.DecryptBasic(SafePassword, DeviceOnlyPassword());
            }
            set
            {
                // Null and empty both store an empty SafePassword, matching its DefaultValue,
                // instead of an encrypted value.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                    return;
                }

                SafePassword = Managers.EncryptionManager.EncryptBasic(value, DeviceOnlyPassword());
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        public bool PromptForCredentials { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Resets the source to None and empties the credential strings;
        /// AllowCredentialsToToolsAddOn, PromptForCredentials and PrivateVaultSearchString keep
        /// their values. Password is cleared through its setter, which empties SafePassword.
        /// </summary>
        public void ClearCredential()
        {
            CredentialSource = CredentialSourceMode.None;
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
            CredentialDynamicValue = string.Empty;
            CredentialDynamicDescription = string.Empty;
            CredentialConnectionID = string.Empty;
            CredentialConnectionGroup = string.Empty;
        }

        /// <summary>
        /// Shallow copy; every field here is a string, bool or enum, so setting a property on the
        /// clone does not change the source.
        /// </summary>
        public CredentialModeInfo Clone()
        {
            var clone = MemberwiseClone() as CredentialModeInfo;
            return clone;
        }

        /// <summary>
        /// None is empty at once. The five modes listed in the switch count as configured by the
        /// mode alone, whatever the fields hold. Any other mode is empty only when user name,
        /// domain, password and connection ID are all empty and PromptForCredentials is false; for
        /// example such a mode with only Domain set returns false. Dynamic value, description and
        /// group are not checked.
        /// </summary>
        public bool IsEmpty()
        {
            if (CredentialSource == CredentialSourceMode.None) return true;

            switch (CredentialSource)
            {
                case CredentialSourceMode.Inherited:
                case CredentialSourceMode.MyDefault:
                case CredentialSourceMode.Prompt:
                case CredentialSourceMode.CurrentSession:
                case CredentialSourceMode.SameAsManagement:
                    return false;
                default:
                    return string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Domain) && string.IsNullOrEmpty(Password) && !PromptForCredentials && string.IsNullOrEmpty(CredentialConnectionID);
            }
        }

        /// <summary>
        /// Key used for both encrypting and decrypting SafePassword; the two must match for a
        /// stored value to be read back.
        /// </summary>
        private static string DeviceOnlyPassword()
        {
            return "DEVICE_ONLY_PASSWORD_PLACEHOLDER";
        }
    }
}
