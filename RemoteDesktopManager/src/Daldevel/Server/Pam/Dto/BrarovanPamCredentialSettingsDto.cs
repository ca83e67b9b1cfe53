using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>The server's just-in-time elevation settings of a checkout or an account.</summary>
    public class BrarovanPamCredentialSettingsDto
    {
        public Daldevel.Server.Managers.Pam.Enums.PamCredentialType? CredentialType { get; set; }
    }
}
