using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The one-time password an account's login combines with its password.</summary>
    public class PamCredentialOtpSettings
    {
        public int CodeSize { get; set; }

        public OTPCombineMode CombineMode { get; set; }

        public string CombineString { get; set; }

        public OTPHashAlgorithm HashAlgorithm { get; set; }

        public string KeyItem { get; set; }

        public string[] RecoveryCodeItems { get; set; }

        public int TimeStep { get; set; }

        public Guid? VaultConnectionId { get; set; }
    }
}
