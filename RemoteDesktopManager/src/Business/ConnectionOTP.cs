using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry's one-time password settings: where the key comes from (its own, another entry, the private vault,
    /// a prompt, or inherited) and how the code is combined with the password. ResolvedOTPInfo caches what a
    /// resolution found.
    /// </summary>
    [Serializable]
    public class ConnectionOTP : OTPInfo
    {
        public CredentialSourceMode SourceMode { get; set; } = CredentialSourceMode.Inherit;

        public OTPCombineMode CombineMode { get; set; } = OTPCombineMode.Inherit;

        [DefaultValue("")]
        public string CombineString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CredentialDynamicValue { get; set; } = string.Empty;

        [DefaultValue("")]
        public string PrivateVaultSearchString { get; set; } = string.Empty;

        [XmlIgnore]
        public OTPInfo ResolvedOTPInfo { get; set; }

        /// <summary>A copy of the settings; the resolved information is not copied.</summary>
        public ConnectionOTP Clone()
        {
            var clone = (ConnectionOTP)this.MemberwiseClone();
            clone.ResolvedOTPInfo = null;
            return clone;
        }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string SafeKey { get; set; }
    }
}
