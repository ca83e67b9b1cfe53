using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>An account's one-time password settings as the server sends them.</summary>
    public class BrarovanPamCredentialOtpSettings
    {
        public int CodeSize { get; set; }

        public Daldevel.RemoteDesktopManager.OTPCombineMode CombineMode { get; set; }

        public string CombineString { get; set; }

        public Daldevel.RemoteDesktopManager.OTPHashAlgorithm HashAlgorithm { get; set; }

        public string KeyItem { get; set; }

        public string[] RecoveryCodeItems { get; set; }

        public int TimeStep { get; set; }

        public Guid? VaultConnectionId { get; set; }
    }
}
