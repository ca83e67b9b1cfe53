using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a one-time password is generated from: the shared key, the time step, the hash and the code size, with
    /// the names an authenticator shows. A code that is already known (typed, or read from a vault) is in Code;
    /// NeedsPrompt asks the user for it instead.
    /// </summary>
    [Serializable]
    public class OTPInfo
    {
        [DefaultValue("")]
        public string Key { get; set; } = string.Empty;

        [DefaultValue(30)]
        public int TimeStep { get; set; } = 30;

        public OTPHashAlgorithm HashAlgorithm { get; set; } = OTPHashAlgorithm.Sha1;

        public OTPCodeSize CodeSize { get; set; } = OTPCodeSize.Six;

        [DefaultValue("")]
        public string QRCodeAccountName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string QRCodeApplicationName { get; set; } = string.Empty;

        public RecoveryCodeItem[] RecoveryCodes { get; set; }

        [XmlIgnore]
        public string Code { get; set; }

        [XmlIgnore]
        public bool NeedsPrompt { get; set; }

        /// <summary>True when there is neither a key nor a known code.</summary>
        public bool IsEmpty() => string.IsNullOrEmpty(Key) && string.IsNullOrEmpty(Code);
    }
}
